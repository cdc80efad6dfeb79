/*
 * Returns true while a left position plus a width, rounded to two decimals, stays below a total
 * width. The three inputs are the first three bound values; null or NaN in any of them gives
 * false.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows.Data;

  [Export(typeof(ScrollbarOnFarRightConverter))]
  [ValueConversion(typeof(double), typeof(bool))]
  public class ScrollbarOnFarRightConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (values == null)
      {
        return false;
      }

      if (values[0] == null
          || values[1] == null
          || values[2] == null)
      {
        return false;
      }

      // Double.Equals, unlike ==, treats NaN as equal to NaN, so these checks catch boxed NaN
      // values.
      if (values[0].Equals(double.NaN)
        || values[1].Equals(double.NaN)
        || values[2].Equals(double.NaN))
      {
        return false;
      }

      double leftPosition;
      double.TryParse(values[0].ToString(), out leftPosition);

      double width;
      double.TryParse(values[1].ToString(), out width);

      double totalWidth;
      double.TryParse(values[2].ToString(), out totalWidth);

      // Rounding hides tiny gaps. For example, 100.004 plus 300 rounds to 400.00, and so does a
      // total of 400.001, so the result is false.
      return Math.Round(leftPosition + (width), 2) < Math.Round(totalWidth, 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
