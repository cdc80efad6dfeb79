/*
 * Turns a bound collection into one comma-separated text of part names, gathering parts from
 * identifier strings, reference objects and model parts alike.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.Collections;
  using System.Linq;

  using Tekla.ModelSharingFoundation.Data;

  public partial class ConvertEntitiesToNamesString
  {
    /// <summary>
    /// Joins the names of the entities (identifiers, reference objects or model parts) with commas.
    /// </summary>
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      var entities = value as IEnumerable;
      if (entities == null)
        return string.Empty;

      var parts = entities.OfType<string>().SelectMany(id => ModelParts.GetParts(id))
        .Concat(entities.OfType<ReferenceObject>().Select(o => ModelParts.GetPart(o)))
        .Concat(entities.OfType<ModelPart>());
      // Lookups that find no part are dropped as nulls, and a name shared by several parts appears
      // once, so parts A, null, A give "A".
      return string.Join(", ", parts.Where(p => p != null).Select(p => p.Name).Distinct());
    }
  }
}
