namespace Tekla.Reviewer.UserInterface.Contracts
{
    using System.Windows;

    /// <summary>
    /// Popup content comes from the first provider whose CanProvidePopup accepts the item.
    /// </summary>
    public interface IPopupProvider
    {
        /// <summary>
        /// Determines, if this popup provider can provide a popup for the given item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// True, if this popup provider can provide a popup for this item, false otherwise.
        /// </returns>
        bool CanProvidePopup(object item);

        /// <summary>
        /// Gets the popup content for the item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The popup content for the given item.
        /// </returns>
        UIElement GetPopup(object item);
    }
}
