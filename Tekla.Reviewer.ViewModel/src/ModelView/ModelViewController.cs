/*
 * Handles workspace commands: clearing all clipping planes, zooming to the selected items, and
 * deleting selected measurements, redlines and clipping planes. The command argument may be a
 * single item or a collection; GetSelectableItems turns it into a sequence, and OfType splits that
 * sequence so each kind reaches its own service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.ModelView {
    [SystemComponent]
    [Export(typeof(ModelViewController))]
    internal sealed partial class ModelViewController {

        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements { private get; set; }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [CommandHandler("ClearClippingPlanes")]
        public void ClearClippingPlanes() {
            Workspace.ClipPlanes.Clear();
        }

        [CommandHandler("ZoomToSelectedItems", typeof(object))]
        public void ZoomToSelectedItems(object itemOrCollection) {
            var items = GetSelectableItems(itemOrCollection);
            // Only reference objects, markups and grids take part in the zoom; other selected
            // items, clipping planes included, are ignored.
            Workspace.ZoomTo(items.OfType<ReferenceObject>(), items.OfType<IMarkup>(), items.OfType<IGrid>());
        }

        [CommandHandler("DeleteSelectedItems", typeof(object))]
        public void DeleteSelectedItems(object itemOrCollection) {
            var selectableItems = GetSelectableItems(itemOrCollection);

            // Copied to an array before anything is removed, so the loop never enumerates a
            // sequence that the removals may change; a markup matching both services is removed
            // from both.
            foreach(var markup in selectableItems.OfType<IMarkup>().ToArray()) {
                // A markup is routed by what it draws; markups that are neither measurements nor
                // redlines are left in place.
                var measurement = Measurements.GetMeasurement(markup);
                if(measurement != null) {
                    Measurements.Remove(measurement);
                }
                var redline = RedlineMarkups.GetRedline(markup);
                if(redline != null) {
                    RedlineMarkups.Remove(redline);
                }
            }

            var dynamicClippingPlanes = selectableItems.OfType<IClipPlane>();

            // Copied for the same reason before planes are removed from the workspace collection.
            foreach(var clippingPlane in dynamicClippingPlanes.ToArray()) {
                Workspace.ClipPlanes.Remove(clippingPlane);
            }
        }

    }
}
