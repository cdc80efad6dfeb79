/*
 * Asks the user to confirm before a project is removed. Once composition has set
 * ProjectManagement, the class subscribes to the Removing event. A removal that another handler
 * has already cancelled is left alone. Any answer other than OK in the question box sets Cancel
 * and stops the removal.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.WPF.Controls;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Projects
{
  [SystemComponent]
  sealed class ConfirmProjectRemoval : IPartImportsSatisfiedNotification
  {
    [Import]
    public ProjectManagement ProjectManagement
    {
      get;
      set;
    }

    public void OnImportsSatisfied()
    {
      ProjectManagement.Removing += (s, e) =>
      {
        if (e.Cancel)
        {
          return;
        }

        if (ShowConfirmRemoveDialog(e.Project) != WpfMessageBoxResult.OK)
        {
          e.Cancel = true;
        }
      };
    }

    static WpfMessageBoxResult ShowConfirmRemoveDialog(Primitives.Project project)
    {
      // The project name fills the placeholder in the localized message text, and the title also
      // comes from string resources.
      return Tekla.Reviewer.ViewModel.Shell.MessageBox.ShowQuestion(
        String.Format(Application.Current.FindStringResource("ConfirmProjectRemoval.RemoveProjectMessage"), project.Name),
        Application.Current.FindStringResource("Common.RemoveProject"),
        MessageBoxButton.OKCancel);
    }
  }
}
