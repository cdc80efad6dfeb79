/*
 * Produces a bitmap for a value. Among the image providers supplied through composition, it takes
 * the first one the sequence yields that reports it can make an image for that value.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.Converters
{
    /// <summary>
    /// Converts <see cref="Project"/> instance to <see cref="BitmapSource"/> instance.
    /// </summary>
    [Export(typeof(ConvertProjectToBitmap))]
    class ConvertProjectToBitmap : ConvertPrimitiveTo<BitmapSource>
    {
        /// <summary>
        /// Set of image providers.
        /// </summary>
        [ImportMany(typeof(IImageProvider))]
        public IEnumerable<IImageProvider> ImageProviders { get; set; }

        /// <excludecomment />
        public override BitmapSource Convert(object value)
        {
            IImageProvider provider = ImageProviders.FirstOrDefault(i => i.CanProvideImage(value));
            // If no provider accepts the value, the result is null instead of an exception.
            return provider == null ? null : provider.GetImage(value);
        }
    }
}
