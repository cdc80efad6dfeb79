/*
 * Ties model-list updates to the 3D workspace. Once MEF has filled the imports, the selection and
 * highlight handlers both subscribe to the workspace's single Changed event. Every workspace
 * change therefore runs both, selection first, in subscription order.
 */
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    public sealed partial class SynchronizeModelListWithViewport : IPartImportsSatisfiedNotification
    {

        public void OnImportsSatisfied()
        {
            Workspace.Changed += OnViewportSelectedItemsChanged;
            Workspace.Changed += OnViewportHighlightedItemsChanged;
        }

        /// <summary>
        /// Imported services are set by MEF before OnImportsSatisfied runs, so the 3D view is
        /// available there.
        /// </summary>
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

        /// <summary>
        /// The list, loader and groups imports are set by MEF along with Workspace, before
        /// OnImportsSatisfied runs.
        /// </summary>
        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(IModelFileLoader))]
        public IModelFileLoader ModelFileLoader { get; set; }

        [Import(typeof(IModelGroups))]
        public IModelGroups ModelGroups { get; set; }

    }
}
