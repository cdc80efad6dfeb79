/*
 * Divides a bound double by the number given as the converter parameter, parsed with the invariant
 * culture, so a parameter of "2" turns 300 into 150. A parameter that does not parse raises
 * ArgumentException, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Tekla.Reviewer.UserInterface.Converters
{
    class DivideByConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double input = (double)value;
            double divisor = 1.0;

            if (double.TryParse((string)parameter, NumberStyles.Any, CultureInfo.InvariantCulture, out divisor))
                return input / divisor;

            throw new ArgumentException("parameter");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
