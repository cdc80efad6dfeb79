/*
 * Keeps at most one non-modal edit-constraint dialog. It opens the dialog when the constraint
 * controller raises EditConstraint, shows or hides it as the main window switches views, and
 * closes it when the project is deactivated. The _dialog field is the state that all the handlers
 * share. It is cleared only in the dialog's Closed handler, which also signals IsDialogOpen. The
 * handlers are attached in OnImportsSatisfied, so they exist only once the imports are in place.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Shell;

namespace Tekla.Reviewer.UserInterface.Issues
{
  [Export(typeof (ShowEditConstraintDialog))]
  [Tekla.WPF.Composition.SystemComponent]
  internal sealed class ShowEditConstraintDialog : BindingSource, IPartImportsSatisfiedNotification
  {
    private Window _dialog;

    [Import(typeof (IProjectData))]
    public IProjectData ProjectData { private get; set; }

    [Import(typeof (MainWindowVM))]
    internal MainWindowVM MainWindowVM { private get; set; }

    [Import(typeof (IWorkspace))]
    internal IWorkspace Workspace { private get; set; }

    [Import(typeof (ConstraintController))]
    internal ConstraintController ConstraintController { private get; set; }

    [Import(typeof(ProjectManagement))] 
    internal ProjectManagement ProjectManagement { private get; set; }

    public void OnImportsSatisfied()
    {
      // A request that arrives while a dialog is already open is dropped by
      // ActivateEditConstrainDialog.
      ConstraintController.EditConstraint += (s, e) => ActivateEditConstrainDialog(e.Value);
      MainWindowVM.ViewSwitched += (s, e) =>
      {
        // View switches that happen while no dialog exists are ignored.
        if (_dialog == null)
          return;
        if (e.ViewType == MainWindowViewType.EditConstraint)
          _dialog.Show();
        else
          _dialog.Hide();
      };
      ProjectManagement.Deactivated += (s, e) =>
      {
        // Closing fires the Closed handler below, which clears _dialog.
        if (_dialog != null)
          _dialog.Close();
      };
    }

    private void ActivateEditConstrainDialog(IConstraintInfo constraint)
    {
      if (constraint == null)
        throw new ArgumentNullException("constraint");
      // Only one dialog at a time: the open dialog keeps its current constraint and the new one is
      // ignored.
      if (_dialog != null)
        return;
      // When the workspace visual is not a Window, the application's main window becomes the
      // owner.
      var viewToBlock = Workspace.Manipulator.Visual as Window ?? Application.Current.MainWindow;
      _dialog = new EditConstrainDialog(ProjectData, Workspace)
      {
        ShowInTaskbar = false,
        Owner = viewToBlock,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        DataContext = constraint
      };
      RaisePropertyChanged("IsDialogOpen");
      // Clearing the field here lets a later edit request open a new dialog. It also stops the
      // view-switch handler from showing a closed window.
      _dialog.Closed += (s, e) =>
      {
        _dialog = null;
        RaisePropertyChanged("IsDialogOpen");
      };
      // Show rather than ShowDialog, so this returns at once and the owner stays usable.
      _dialog.Show();
    }

    public bool IsDialogOpen
    {
      get { return _dialog != null; }
    }
  }
}
