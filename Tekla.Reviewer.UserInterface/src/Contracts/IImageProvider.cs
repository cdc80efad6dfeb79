namespace Tekla.Reviewer.UserInterface.Contracts
{
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Providers are asked with CanProvideImage first; GetImage is meant for items that passed.
    /// </summary>
    public interface IImageProvider
    {
        /// <summary>
        /// Determines, if this image provider can provide an image for the given item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// True, if this image provider can provide an image for this item, false otherwise.
        /// </returns>
        bool CanProvideImage(object item);

        /// <summary>
        /// Gets the image for the item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The image for the given item.
        /// </returns>
        BitmapSource GetImage(object item);
    }
}
