namespace Tekla.Reviewer.UserInterface.Notes
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Media.Imaging;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;

    /// <summary>
    /// Provides visual information about comments and notes.
    /// </summary>
    [Export(typeof(IPrimitiveInfoProvider))]
    [Export(typeof(IImageProvider))]
    public class CommentInfoProvider : IPrimitiveInfoProvider, IImageProvider
    {
        /// <summary>
        /// Icon for a comment.
        /// </summary>
        private static readonly BitmapSource IconComment = new BitmapImage(new Uri("pack://application:,,,/Reviewer.UserInterface;component/Images/commentIcon.png"));

        /// <summary>
        /// Icon for a note.
        /// </summary>
        private static readonly BitmapSource IconNote = new BitmapImage(new Uri("pack://application:,,,/Reviewer.UserInterface;component/Images/noteIcon.png"));

        /// <summary>
        /// Determines whether this provider can provide information for type of item specified.
        /// </summary>
        /// <param name="item">Comment or note to check</param>
        /// <returns>Indication whether information can be provided.</returns>
        public bool CanProvideInfo(object item)
        {
            // Note is handled as a Comment here, so every Comment, notes included, is accepted.
            return item is Comment;
        }
        
        public System.DateTime GetModified(object item)
        {
            return ((Primitive)item).Timestamp.ToLocalTime();
        }

        /// <summary>
        /// Gets the name of the comment or note.
        /// </summary>
        /// <param name="item">Comment or note</param>
        /// <returns>Name of the item</returns>
        public string GetName(object item)
        {
            this.ThrowIfNotSupported(item);

            // A note is named by its type, so this check must stay ahead of the Comment cast.
            if (item is Note)
            {
                return ((Note)item).Type;
            }

            // Line breaks and tabs are removed so the name fits on one line; Text must not be
            // null.
            string text = ((Comment)item).Text.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
            // Long text is cut to 30 characters plus "...", so a 45-character comment shows as 33
            // characters.
            if (text.Length > 30)
            {
                text = text.Substring(0, 30) + "...";
            }

            return text;
        }

        /// <summary>
        /// Determines whether this provider can provide images for item type specified.
        /// </summary>
        /// <param name="item">Comment or note to check.</param>
        /// <returns>Indication whether provider can provide image.</returns>
        public bool CanProvideImage(object item)
        {
            return item is Comment;
        }

        /// <summary>
        /// Gets an image of the comment or note.
        /// </summary>
        /// <param name="item">Comment or note</param>
        /// <returns>Image of the comment or note</returns>
        public BitmapSource GetImage(object item)
        {
            this.ThrowIfNotSupportedImage(item);

            // Note is checked first because a note is also a Comment and would otherwise get the
            // comment icon.
            if (item is Note)
            {
                return IconNote;
            }

            return IconComment;
        }

        private void ThrowIfNotSupported(object item)
        {
            if (!this.CanProvideInfo(item))
            {
                throw new NotSupportedException("Item type is not suppoted by this provider.");
            }
        }

        private void ThrowIfNotSupportedImage(object item)
        {
            if (!this.CanProvideImage(item))
            {
                throw new NotSupportedException("Item type is not suppoted by this provider.");
            }
        }
    }
}
