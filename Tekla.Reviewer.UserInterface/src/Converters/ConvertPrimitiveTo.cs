namespace Tekla.Reviewer.UserInterface.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// One-way converter of a primitive (or any item) to a <typeparamref name="T"/>; code calls
    /// <see cref="Convert(object)"/> directly.
    /// </summary>
    public abstract class ConvertPrimitiveTo<T> : IValueConverter
    {
        public abstract T Convert(object value);

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
