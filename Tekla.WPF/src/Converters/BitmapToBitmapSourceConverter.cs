namespace Tekla.WPF.Converters
{
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using Shell;

    /// <summary>
    ///   Converts Bitmap to BitmapSource
    /// </summary>
    [ValueConversion(typeof(Bitmap), typeof(BitmapSource))]
    public sealed class BitmapToBitmapSourceConverter : ValueConverter<Bitmap, BitmapSource>
    {
        /// <summary>
        ///   Converts a bitmap to a bitmapsource
        /// </summary>
        /// <param name = "value">bitmap value.</param>
        /// <param name = "parameter">The converter parameter to use.</param>
        /// <param name = "culture">The culture to use in the converter.</param>
        /// <returns>A bitmap source based on the bitmap</returns>
        public override BitmapSource Convert(Bitmap value, object parameter, CultureInfo culture)
        {
            // A null bitmap maps to null rather than an empty image.
            if (value != null)
                return value.ToBitmapSource();
            return null;
        }
    }
}
