/*
 * Gives a fixed, unlocalized abbreviation for a unit type, such as Millimeter to mm, for one-way
 * bindings only.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows.Data;

  [ValueConversion(typeof(UnitType), typeof(string))]
  [Export(typeof(ConvertUnitTypeToString))]
  public class ConvertUnitTypeToString : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // This is an unboxing cast, so the value must be a boxed UnitType. Null throws a
      // NullReferenceException and any other type throws an InvalidCastException.
      var unitType = (UnitType)value;
      var converted = string.Empty;

      switch (unitType)
      {
        case UnitType.Centimeter:
          converted = "cm";
          break;
        case UnitType.Foot:
          converted = "f";
          break;
        case UnitType.Inch:
          converted = "inch";
          break;
        case UnitType.Meter:
          converted = "m";
          break;
        case UnitType.Millimeter:
          converted = "mm";
          break;
        // Any other unit type leaves the result as an empty string.
        default:
          break;
      }

      return converted;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
