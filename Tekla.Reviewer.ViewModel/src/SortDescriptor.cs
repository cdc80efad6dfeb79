/*
 * Describes one sort choice over model parts: ToString yields the display name, and the two
 * selectors give each part's sort key and shown value.
 */
using System;

namespace Tekla.Reviewer.ViewModel
{
    public class SortDescriptor
    {
        public SortDescriptor()
        {
            Static = false;
        }
        public string DisplayName { get; set; }
        public string ValueName { get; set; }
        public bool Static { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
        public Func<ModelPart, object> KeySelector { get; set; }
        public Func<ModelPart, string> ValueSelector { get; set; }
    }
}
