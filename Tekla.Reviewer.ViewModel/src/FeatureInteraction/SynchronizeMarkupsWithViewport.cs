/*
 * Keeps the viewport's markups matching the combined contents of every imported markups source. A
 * handler is attached to each source's Items once imports are satisfied, and a change in any
 * source rebuilds the full set from all sources and hands it to the viewport context's Markups
 * through IntersectUnionWith.
 */
using Geom3d = Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;
using Tekla.Common.Geometry.Rotations;
using Tekla.WPF.Composition;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.Services;
using Primitives = Tekla.Reviewer.Primitives;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using Tekla.Diagnostics;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    internal class SynchronizeMarkupsWithViewport : IPartImportsSatisfiedNotification
    {
        #region Imports

        [ImportMany(typeof(IMarkupsSource))]
        public IMarkupsSource[] MarkupsSources { private get; set; }

        [Import(typeof(IViewportContext))]
        public IViewportContext ViewContext { private get; set; }

        #endregion

        public void OnImportsSatisfied()
        {
            foreach (IMarkupsSource source in this.MarkupsSources)
            {
                source.Items.AddCollectionChangedHandler(this.OnItemsSourceCollectionChanged);
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            using (PerformanceTracer tracer = new PerformanceTracer("SynchronizeMarkupsWithViewport.OnItemsSourceCollectionChanged"))
            {
                // The full set is rebuilt from every source instead of applying the change
                // arguments, so a markup found in two sources is counted once by the HashSet.
                HashSet<ISelectableMarkup> viewportMarkups = new HashSet<ISelectableMarkup>();
                foreach (IMarkupsSource source in MarkupsSources)
                {
                    viewportMarkups.UnionWith(source.Items);
                }

                // The rebuild runs inside the PerformanceTracer scope, so its timing covers
                // gathering the markups as well as this update.
                ViewContext.Markups.IntersectUnionWith(viewportMarkups);
            }
        }
    }
}
