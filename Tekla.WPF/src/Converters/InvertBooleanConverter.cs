/*
 * Negates a bool value for bindings; any non-bool value yields DependencyProperty.UnsetValue
 * through the base class.
 */
namespace Tekla.WPF.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBooleanConverter : ValueConverter<bool, bool>
    {
        public override bool Convert(bool value, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
