/*
 * Supplies the popup for Measurement items by wrapping each one in a one-element set that backs a
 * PopupVM on a new MeasuringPopup. Because the set always holds exactly one entry, ShowItems
 * always comes out true. Items that are not measurements raise NotSupportedException, so callers
 * need to check CanProvidePopup first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.UserInterface.Grids;
using Tekla.Reviewer.UserInterface.Measuring;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface
{
    [Export(typeof(IPopupProvider))]
    class MeasuringPopupProvider : IPopupProvider
    {
        public bool CanProvidePopup(object item)
        {
            return item is Measurement;
        }

        public UIElement GetPopup(object item)
        {
            if (!CanProvidePopup(item))
                throw new NotSupportedException("Cannot provide popup for given item.");

            var measuringSet = new HashSet<Measurement>() { item as Measurement };
            return new MeasuringPopup()
            {
                DataContext = new PopupVM<Measurement>(measuringSet)
                {
                    ShowItems = measuringSet.Count == 1 ? true : false
                }
            };
        }
    }
}
