/*
 * Builds a popup for a collection holding entity items, entity groups or selectable entities.
 * These are flattened into one set of distinct ISelectableEntity, which becomes a PopupVM used as
 * the DataContext of a SelectableEntityPopup. GetPopup throws unless CanProvidePopup accepts the
 * same item.
 */
namespace Tekla.Reviewer.UserInterface.Entities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Entities;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;

    [Export(typeof(IPopupProvider))]
    class SelectableEntityPopupProvider : IPopupProvider {

        /// <summary>
        /// A non-enumerable item, or a collection with none of the three types, returns false, and
        /// an empty collection also fails because Any finds nothing.
        /// </summary>
        public bool CanProvidePopup(object item)
        {
            var enumerable = item as IEnumerable;
            return enumerable != null && (
                   enumerable.OfType<EntityItem>().Any() 
                || enumerable.OfType<EntityGroup>().Any() 
                || enumerable.OfType<ISelectableEntity>().Any());
        }

        public UIElement GetPopup(object item) {
            if (!CanProvidePopup(item))
                throw new NotSupportedException("Cannot provide popup for given item.");

            var enumerable = item as IEnumerable;

            var entities = new HashSet<ISelectableEntity>();

            if (enumerable != null)
            {
                // Items and groups add the entities they enumerate, not themselves. The HashSet
                // then removes duplicates shared between items, groups and directly listed
                // entities.
                foreach (var entity in enumerable.OfType<EntityItem>())
                    entities.UnionWith(entity as IEnumerable<ISelectableEntity>);
                foreach (var entity in enumerable.OfType<EntityGroup>())
                    entities.UnionWith(entity as IEnumerable<ISelectableEntity>);
                entities.UnionWith(enumerable.OfType<ISelectableEntity>());
            }
            
            // ShowItems is true only when the input holds at least one ISelectableItem and exactly
            // one distinct entity was collected. Example: two items that enumerate the same single
            // entity give a count of one.
            var hasItems = enumerable != null && enumerable.OfType<ISelectableItem>().Any();
            
            return new SelectableEntityPopup {
                DataContext = new PopupVM<ISelectableEntity>(entities)
                {
                    ShowItems = hasItems && entities.Count() == 1
                }
            };
        }
    }
}
