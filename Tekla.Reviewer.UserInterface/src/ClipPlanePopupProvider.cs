namespace Tekla.Reviewer.UserInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.ComponentModel.Composition;

    using BIM.UI.Wpf.Simple3DWorkspace;

    using UserInterface.Contracts;
    using ViewModel;

    using UserInterface.DynamicClippingPlane;

    /// <summary>
    /// ClipPlanePopupProvider class.
    /// </summary>
    [Export(typeof(IPopupProvider))]
    class ClipPlanePopupProvider : IPopupProvider
    {
        /// <summary>
        /// Determines whether this instance [can provide popup] the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can provide popup] the specified item; otherwise, <c>false</c>.
        /// </returns>
        public bool CanProvidePopup(object item)
        {
            // Accepts one IClipPlane, so a collection of planes is not accepted.
            return item is IClipPlane;
        }

        /// <summary>
        /// Gets the popup.
        /// <seealso cref="CanProvidePopup"/>
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public UIElement GetPopup(object item)
        {
            // Any other item throws, so callers should check CanProvidePopup first.
            if (!CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for given item.");
            }

            // The plane is wrapped in a one-entry set for the view model. ShowItems follows
            // whether that set holds exactly one plane.
            var clipPlane = new HashSet<IClipPlane>() { item as IClipPlane };
            return new ClippingPlanePopup()
            {
                DataContext = new PopupVM<IClipPlane>(clipPlane) { ShowItems = clipPlane.Count() == 1 }
            };
        }
    }
}
