namespace Tekla.Reviewer.UserInterface.Contracts
{
    using System.Windows;

    /// <summary>
    /// CanProvideView is checked first; GetView and GetHeaderBinding assume the item was accepted.
    /// </summary>
    public interface IPrimitiveViewProvider
    {
        /// <summary>
        /// Determines, if this view provider can provide a view for the given
        /// item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// True, if this view provider can provide a view for this item, false otherwise.
        /// </returns>
        bool CanProvideView(object item);

        /// <summary>
        /// Gets the view for displaying the item. The provided view is for example used
        /// in view-mode to replace the normal preview view.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The view that shall be displayed in this place for the given item.
        /// </returns>
        UIElement GetView(object item);

        /// <summary>
        /// Gets an object that shall be binded to the header of this 
        /// item if the view is displayed in a HeaderedContentControl.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        object GetHeaderBinding(object item);
    }
}
