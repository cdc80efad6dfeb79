/*
 * Returns true once the bound double is above zero, and false at zero or below or for null.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows.Data;

  [Export(typeof(ScrollbarOnFarLeftConverter))]
  [ValueConversion(typeof(double), typeof(bool))]
  public class ScrollbarOnFarLeftConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
      {
        return false;
      }
      
      // The unboxing cast throws if the value is not a boxed double.
      return (double)value > 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
