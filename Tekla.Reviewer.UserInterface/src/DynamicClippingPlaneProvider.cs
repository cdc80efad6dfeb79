using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.UserInterface.DynamicClippingPlane;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    ///     Provides popup for clipping planes.
    /// </summary>
    [Export(typeof (IPopupProvider))]
    internal class DynamicClippingPlaneProvider : IPopupProvider
    {
        #region Implementation of IPrimitivePopupProvider

        /// <summary>
        ///     Determines whether the item can provide a popup.
        /// </summary>
        public bool CanProvidePopup(object item)
        {
            return item is ISelectableClippingPlane;
        }

        /// <summary>
        ///     Provides a single or multi selection popup.
        /// </summary>
        /// <param name="item">Item to provide popup.</param>
        /// <returns>Returns created popup.</returns>
        public System.Windows.UIElement GetPopup(object item)
        {
            if(!CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for given item.");
            }

            var items = new HashSet<ISelectableClippingPlane> {item as ISelectableClippingPlane};

            return new ClippingPlanePopup
            {
                DataContext = new PopupVM<ISelectableClippingPlane>(items) {ShowItems = items.Count == 1}
            };
        }

        #endregion
    }
}
