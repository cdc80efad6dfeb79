using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.Reviewer.ViewModel.Redlining;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.ModelView {
    [SystemComponent]
    internal sealed partial class ModelViewController {

        [Import(typeof(IClippingPlanes))]
        public IClippingPlanes ClippingPlanes { private get; set; }

        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements { private get; set; }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }

        [Import(typeof(IViewportInteractive))]
        public IViewportInteractive ViewportInteractive { private get; set; }

        [Import(typeof(ISelectableItemIndex))]
        public ISelectableItemIndex SelectableItemIndex { private get; set; }

        [CommandHandler("ClearClippingPlanes")]
        public void ClearClippingPlanes() {
            ClippingPlanes.ClearDynamicClippingPlanes();
        }

        /// <summary>
        /// Accepts a single item or a collection; GetSelectableItems turns either into the items to
        /// zoom to.
        /// </summary>
        [CommandHandler("ZoomToSelectedItems", typeof(object))]
        public void ZoomToSelectedItems(object itemOrCollection) {
            var items = GetSelectableItems(itemOrCollection);
            ViewportInteractive.ZoomTo(items);
        }

        [CommandHandler("DeleteSelectedItems", typeof(object))]
        public void DeleteSelectedItems(object itemOrCollection) {
            var selectableItems = GetSelectableItems(itemOrCollection);

            // ToArray takes a snapshot first, because Remove changes the collections the selection
            // is drawn from while the loop runs.
            foreach(var markup in selectableItems.OfType<ISelectableMarkup>().ToArray()) {
                // A markup is routed by the type of its data object; markups that are neither
                // measurements nor redlines are left in place.
                if(markup.DataObject is Measurement) {
                    Measurements.Remove(markup);
                }
                if(markup.DataObject is Redline) {
                    RedlineMarkups.Remove(markup);
                }
            }

            // Only dynamic clipping planes are removed here; other selected items are not touched
            // by this pass.
            var dynamicClippingPlanes = from s in selectableItems.OfType<SelectableClippingPlane>()
                                        select s.DynamicClippingPlane;

            // Materialized before removal so that removing planes cannot disturb the query that is
            // still enumerating the selection.
            foreach(var clippingPlane in dynamicClippingPlanes.ToArray()) {
                ClippingPlanes.RemoveDynamicClippingPlane(clippingPlane);
            }
        }

    }
}
