namespace Tekla.Reviewer.UserInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.ComponentModel.Composition;

    using UserInterface.Contracts;
    using ViewModel;

    using Primitives;
    
    /// <summary>
    /// RedliningPopupProvider class.
    /// </summary>
    [Export(typeof(IPopupProvider))]
    class RedliningPopupProvider : IPopupProvider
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
            // Only a single Redline is accepted, not a collection of them.
            return item is Redline;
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
            // Callers should check CanProvidePopup first, because any other item throws.
            if (!CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for given item.");
            }

            // The view model takes a set, so the single redline is wrapped in one. ShowItems
            // follows whether that set holds exactly one entry.
            var redlines = new HashSet<Redline>() { item as Redline };
            return new UserInterface.Redlining.RedliningPopup()
            {
                DataContext = new PopupVM<Redline>(redlines) { ShowItems = redlines.Count() == 1 }
            };
        }
    }
}
