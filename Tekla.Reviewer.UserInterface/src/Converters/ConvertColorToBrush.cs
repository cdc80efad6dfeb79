/*
 * Converts System.Drawing colours to frozen WPF brushes, caching one brush per colour in a static
 * dictionary shared by all converter instances. A frozen brush cannot change, so one cached brush
 * can be shared by many bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Tekla.WPF.Converters;
using Drawing = System.Drawing;
using Media = System.Windows.Media;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [ValueConversion(typeof(Drawing.Color), typeof(SolidColorBrush))]
    public sealed class ConvertColorToBrush : ValueConverter<Drawing.Color, SolidColorBrush>
    {
        /// <summary>
        /// Keys use System.Drawing.Color equality, which also compares how the colour was named. As
        /// a result, Color.Red and Color.FromArgb(255, 0, 0) get separate entries.
        /// </summary>
        private static readonly Dictionary<Drawing.Color, SolidColorBrush> Converted = new Dictionary<Drawing.Color, SolidColorBrush>();

        public override SolidColorBrush Convert(Drawing.Color value, object parameter, CultureInfo culture)
        {
            return Converted.GetOrAdd(value, CreateBrush);
        }

        private static SolidColorBrush CreateBrush(Drawing.Color color)
        {
            var result = new SolidColorBrush(Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            result.Freeze();

            return result;
        }
    }
}
