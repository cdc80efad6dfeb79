/*
 * Shows the app-starting cursor everywhere while model parts are loading. Once the imports are
 * set, six ModelParts events are each hooked to SetCursor, which reads IsLoading again on every
 * event.
 */
using System.Windows.Input;
using System.ComponentModel.Composition;

using IModelParts = Tekla.Reviewer.IModelParts;
using Tekla.Reviewer;

namespace Tekla.Reviewer.UserInterface.Shell
{
    [Tekla.WPF.Composition.SystemComponent]
    sealed class ChangeCursorWhileBusy : System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        public void OnImportsSatisfied()
        {
            ModelParts.Added += (_, __) => this.SetCursor();
            ModelParts.Ready += (_, __) => this.SetCursor();
            ModelParts.Empty += (_, __) => this.SetCursor();
            ModelParts.Failed += (_, __) => this.SetCursor();
            ModelParts.Removed += (_, __) => this.SetCursor();
            ModelParts.Loaded += (_, __) => this.SetCursor();
        }

        private void SetCursor()
        {
            if (this.ModelParts.IsLoading)
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
            }
            else
            {
                // Clearing the override returns cursor choice to the individual elements.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
