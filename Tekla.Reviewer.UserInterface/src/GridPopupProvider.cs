/*
 * Supplies the popup for grid items by wrapping an IGrid in a one-element set that backs a PopupVM
 * on a new GridPopup. Because the set always holds exactly one entry, ShowItems always comes out
 * true. Items that are not grids raise NotSupportedException, so callers need to check
 * CanProvidePopup first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.UserInterface.Grids;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface
{
    [Export(typeof(IPopupProvider))]
    class GridPopupProvider : IPopupProvider
    {
        public bool CanProvidePopup(object item)
        {
            return item is IGrid;
        }

        public UIElement GetPopup(object item)
        {
            if (!CanProvidePopup(item))
                throw new NotSupportedException("Cannot provide popup for given item.");

            var gridSet = new HashSet<IGrid>() { item as IGrid };
            return new GridPopup()
            {
                DataContext = new PopupVM<IGrid>(gridSet)
                {
                    ShowItems = gridSet.Count == 1 ? true : false
                }
            };
        }       
    }
}
