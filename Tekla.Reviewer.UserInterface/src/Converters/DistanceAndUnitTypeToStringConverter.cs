/*
 * Formats a distance with two decimals in a chosen unit. It reads the distance and the UnitType
 * from the first two bound values and gives an empty string for missing or bad input, since any
 * exception is caught.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;

  [Export(typeof(DistanceAndUnitTypeToStringConverter))]
  internal class DistanceAndUnitTypeToStringConverter : IMultiValueConverter
  {
    private const string DecimalFormat = "0.00";

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (values != null && values.Count() >= 2)
      {
        try
        {
          double distance = (double)values[0];
          UnitType unit = (UnitType)values[1];

          // UseUnitsInDecimalString is static and shared by all Distance formatting. It is cleared
          // only around this call and restored in finally, even if ToString throws.
          var oldVal = Distance.UseUnitsInDecimalString;
          try
          {
            Distance.UseUnitsInDecimalString = false;
            return new Distance(distance).ToString(DecimalFormat, culture, unit);
          }
          finally
          {
            Distance.UseUnitsInDecimalString = oldVal;
          }
        }
        catch (Exception)
        {
        }
      }

      return string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
