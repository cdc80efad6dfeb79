/*
 * Describes a grouping of model parts: KeySelector maps a part to a key, ValueSelector maps the
 * key further, ToString returns DisplayName, and Static starts false.
 */
using System;

namespace Tekla.Reviewer.ViewModel
{
  public class GroupDescriptor
  {
    public GroupDescriptor()
    {
      this.Static = false;
    }

    public override string ToString()
    {
      return this.DisplayName;
    }

    public string DisplayName { get; set; }

    public string ValueName { get; set; }

    public bool Static { get; set; }

    public Func<ModelPart, object> KeySelector { get; set; }

    public Func<object, object> ValueSelector { get; set; }
  }
}
