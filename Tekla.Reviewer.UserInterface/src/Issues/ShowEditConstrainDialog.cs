/*
 * Opens at most one modeless dialog for editing a constraint when ConstrainController raises
 * EditConstrain. The dialog is hidden or shown again as the main window switches views, and it is
 * closed when the project is deactivated. The _dialog field is the shared state: it is non-null
 * exactly while a dialog is open, and IsDialogOpen reports this with change notifications on open
 * and close. All event wiring happens in OnImportsSatisfied, so every import must be set first.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Shell;

#endregion

namespace Tekla.Reviewer.UserInterface.Issues
{
    /// <summary>
    ///     Defines the show edit constrain dialog event handling.
    /// </summary>
    [Export(typeof (ShowEditConstrainDialog))]
    internal sealed class ShowEditConstrainDialog : BindingSource, IPartImportsSatisfiedNotification
    {
        [Import(typeof (MainWindowVM))]
        internal MainWindowVM MainWindowVM { private get; set; }

        [Import(typeof (IModelGroups))]
        public IModelGroups ModelGroups { private get; set; }

        [Import(typeof (IConstrains))]
        internal IConstrains Constrains { private get; set; }

        [Import(typeof (IViewportContext))]
        internal IViewportContext ViewContext { private get; set; }

        [Import(typeof (ISelectableItemIndex))]
        internal ISelectableItemIndex SelectableEntityIndex { private get; set; }

        [Import(typeof (ConstrainController))]
        internal ConstrainController ConstrainController { private get; set; }

        [Import(typeof (ProjectManagement))]
        internal ProjectManagement ProjectManagement { private get; set; }

        /// <summary>
        ///     Occurs after imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The constraint info carried by the event becomes the dialog's DataContext.
            ConstrainController.EditConstrain += (s, e) => ActivateEditConstrainDialog(e.ConstrainInfo);
            MainWindowVM.ViewSwitched += (s, e) =>
                {
                    if (this._dialog != null)
                    {
                        // The dialog is visible only in the Red view; in other views it is hidden
                        // rather than closed, so its state survives the switch.
                        if (e.ViewType != MainWindowViewType.Red)
                        {
                            this._dialog.Hide();
                        }
                        else
                        {
                            this._dialog.Show();
                        }
                    }
                };
            // Closing raises the dialog's Closed handler, which resets _dialog and notifies
            // IsDialogOpen.
            ProjectManagement.Deactivated += (s, e) =>
                {
                    if (this._dialog != null)
                    {
                        this._dialog.Close();
                    }
                };
        }

        private void ActivateEditConstrainDialog(IConstrainInfo constrain)
        {
            // A null constraint throws before any dialog is created, so the open state stays
            // unchanged.
            if (constrain == null)
            {
                throw new ArgumentNullException("constrain");
            }

            // A request that arrives while a dialog is open is ignored, and the existing dialog
            // keeps its original constraint.
            if (this._dialog != null)
            {
                return;
            }

            // Owned by the main window and centered on it, so it stays above that window and is
            // left out of the taskbar.
            this._dialog = new EditConstrainDialog(ModelGroups, Constrains, ViewContext, SelectableEntityIndex)
                {
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    DataContext = constrain
                };
            // Raised after _dialog is assigned, so listeners read IsDialogOpen as true.
            RaisePropertyChanged("IsDialogOpen");
            this._dialog.Closed += (s, e) =>
                {
                    // Clearing the field lets the next EditConstrain request create a new dialog.
                    this._dialog = null;
                    RaisePropertyChanged("IsDialogOpen");
                };
            this._dialog.Show();
        }

        /// <summary>
        /// The single open dialog, or null when none is open.
        /// </summary>
        private Window _dialog;

        /// <summary>
        /// Determines whether dialog is open or not.
        /// </summary>
        public bool IsDialogOpen
        {
            get { return this._dialog != null; }
        }
    }
}
