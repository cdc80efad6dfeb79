/*
 * Gives typed converters a shared base that XAML can use inline, either as a single-value or a
 * multi-value converter, and routes both to one typed Convert after checking types.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Tekla.WPF.Converters
{
    [Localizability(LocalizationCategory.Ignore, Readability = Readability.Unreadable, Modifiability = Modifiability.Unmodifiable)]
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public abstract class ValueConverter<TSource, TTarget> : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Returning itself lets XAML write the converter inline as a markup extension, with no
        /// resource declaration.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        
        public virtual TTarget Convert(TSource value, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null value, a value of another type, or a target type that cannot accept TTarget
        /// yields UnsetValue. For example, InvertBooleanConverter converts for a bool target but
        /// returns UnsetValue for a Visibility target.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TSource && targetType.IsAssignableFrom(typeof(TTarget)))
            {
                return Convert((TSource)value, parameter, culture);
            }
                
            return DependencyProperty.UnsetValue;
        }

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is checked and converted; the rest are ignored.
            if (values[0] is TSource && targetType.IsAssignableFrom(typeof(TTarget)))
            {
                return Convert((TSource)values[0], parameter, culture);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Conversion is one-way, since both ConvertBack methods throw.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
