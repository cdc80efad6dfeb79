namespace Tekla.Reviewer.UserInterface.Providers
{
    using System;
    using Tekla.Reviewer.Primitives;
    using System.ComponentModel.Composition;
    using Tekla.Reviewer.UserInterface.Contracts;
    using System.Windows.Media.Imaging;    
    using Tekla.WPF.Shell;

    /// <summary>
    /// The SnapshotInfoProvider class provides an item name and image for the given model object.
    /// </summary>
    [Export(typeof(IImageProvider))]
    [Export(typeof(IPrimitiveInfoProvider))]
    internal class SnapshotInfoProvider : IPrimitiveInfoProvider, IImageProvider
    {
        #region Static Fields

        /// <summary>
        /// Loaded once and shared by all instances; returned whenever no preview image is
        /// available.
        /// </summary>
        private static readonly BitmapSource Icon = new BitmapImage(new Uri("pack://application:,,,/Reviewer.UserInterface;component/Images/snapshotIcon.png"));

        #endregion

        #region IImageProvider Members

        /// <summary>
        /// Determines whether this instance can provide image for the specified item.
        /// </summary>
        /// <param name="item">
        /// The instance to test.
        /// </param>
        /// <returns>
        /// True if the instance can provide an image, otherwise false.
        /// </returns>
        public bool CanProvideImage(object item)
        {
            // Image support depends on PreviewablePrimitive, while name support depends on
            // SnapshotBase.
            return (item is PreviewablePrimitive);
        }

        /// <summary>
        /// Gets the image for the specified item.
        /// </summary>
        /// <param name="item">
        /// The instance for which to get the image.
        /// </param>
        /// <returns>
        /// The image for the instance.
        /// </returns>
        /// <remarks>
        /// Only call this method if CanProvideImage returns true.
        /// </remarks>
        public BitmapSource GetImage(object item)
        {
            // Unlike GetName, this accepts any item: a non-previewable item or one without a
            // preview gets the standard icon.
            PreviewablePrimitive snapshot = item as PreviewablePrimitive;
            if (snapshot != null)
            {
                if (snapshot.PreviewImage == null)
                {
                    return Icon;
                }
                // The stored preview is converted on every call; nothing here caches the result.
                return snapshot.PreviewImage.ToBitmapSource();
            }
            return Icon;
        }

        #endregion

        #region IPrimitiveInfoProvider Members

        /// <summary>
        /// Determines whether this instance provides item info for the specified model object.
        /// </summary>
        /// <param name="item">
        /// The item to test.
        /// </param>
        /// <returns>
        /// True if the instance can provide item info, otherwise false.
        /// </returns>
        public bool CanProvideInfo(object item)
        {
            return (item is SnapshotBase);
        }

        public System.DateTime GetModified(object item)
        {
            return ((Primitive)item).Timestamp.ToLocalTime();
        }

        /// <summary>
        /// Gets item info for the specified model object.
        /// </summary>
        /// <param name="item">
        /// The model object for which to get the item name.
        /// </param>
        /// <returns>
        /// The item name for the model object.
        /// </returns>
        /// <remarks>
        /// Only call this method if CanProvideInfo returns true.
        /// </remarks>
        public string GetName(object item)
        {
            // The direct cast throws for a null or non-SnapshotBase item, so check CanProvideInfo
            // first.
            return ((SnapshotBase)item).Name;
        }

        #endregion
    }
}
