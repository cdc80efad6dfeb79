using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Data;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(BoolToOppositeBoolConverter))]
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a bool or bool? target passes; any other target throws. A null or non-bool
            // value fails the cast.
            if (targetType != typeof(bool) && targetType != typeof(bool?))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
