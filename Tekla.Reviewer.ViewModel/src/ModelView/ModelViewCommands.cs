using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// The keyboard actions of the 3D view on what is selected in it.
    /// </summary>
    [Export(typeof(ModelViewCommands))]
    public sealed class ModelViewCommands
    {
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(ModelViewController))]
        internal ModelViewController ModelViewController { private get; set; }

        public void ZoomToSelected()
        {
            ModelViewController.ZoomToSelectedItems(null);
        }

        public void HideSelected()
        {
            Workspace.Objects.Hide(Workspace.Objects.Selected.ToList());
        }

        public void HideUnselected()
        {
            Workspace.Objects.Hide(Workspace.Objects.Unselected.ToList());
        }

        /// <summary>
        /// Deletes the selected measurements, redlines and clip planes.
        /// </summary>
        public void RemoveSelected()
        {
            ModelViewController.DeleteSelectedItems(null);
        }
    }
}
