/*
 * Offers popups for any sequence of ModelPart objects. GetPopup copies the parts into a set, which
 * drops duplicates, and returns a ModelPartPopup bound to a PopupVM over that set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.Entities.Entity;
using Tekla.Reviewer.Primitives;


namespace Tekla.Reviewer.UserInterface.Entities
{
    [Export(typeof(IPopupProvider))]
    class ModelPartPopupProvider : IPopupProvider
    {
        public bool CanProvidePopup(object item)
        {
            return item is IEnumerable<ModelPart>;
        }

        public UIElement GetPopup(object item)
        {
            // Other item types throw, so callers are expected to check CanProvidePopup first.
            if (!CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for given item.");
            }

            var modelParts = new HashSet<ModelPart>();

            if (item is IEnumerable<ModelPart>)
            {
                modelParts.UnionWith(item as IEnumerable<ModelPart>);
            }

            // ShowItems is true only when exactly one distinct part remains. A list holding the
            // same part twice therefore counts as one part.
            return new ModelPartPopup() { DataContext = new PopupVM<ModelPart>(modelParts) { ShowItems = modelParts.Count == 1 } };
        }
    }
}
