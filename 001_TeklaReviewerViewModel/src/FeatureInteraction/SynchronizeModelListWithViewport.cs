using System.ComponentModel.Composition;
using Tekla.Reviewer.Library;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.CollectionExtensions;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    public sealed partial class SynchronizeModelListWithViewport : IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Subscribes once and never unsubscribes; this component lives as long as the composition.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ViewportContext.SelectedItems.AddCollectionChangedHandler(OnViewportSelectedItemsChanged);
            ViewportContext.HighlightedItems.AddCollectionChangedHandler(OnViewportHighlightedItemsChanged);
        }

        /// <summary>
        /// Imported services are set by MEF before OnImportsSatisfied runs, so the viewport context
        /// is available there.
        /// </summary>
        [Import(typeof(IViewportContext))]
        public IViewportContext ViewportContext { get; set; }

        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(IModelFileLoader))]
        public IModelFileLoader ModelFileLoader { get; set; }

        [Import(typeof(IModelGroups))]
        public IModelGroups ModelGroups { get; set; }

    }
}
