/*
 * Collects one error message per project from the import and load failure events of
 * ProjectManagement and later shows them all through the ShowErrors event. Messages are keyed by
 * project, so a repeated failure of the same project replaces the earlier message. Callers decide
 * when to show and when to clear the collected errors.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Text;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Projects
{
  [Export(typeof(ProjectLoadImportErrors))]
  [SystemComponent]
  public sealed class ProjectLoadImportErrors : IPartImportsSatisfiedNotification
  {
    private Dictionary<Project, string> _loadFailedProjects = new Dictionary<Project, string>();
    private Dictionary<Project, string> _importFailedProjects = new Dictionary<Project, string>();

    [Import]
    public ProjectManagement ProjectManagement { get; set; }

    public event EventHandler<ShowErrorDialogEventArgs> ShowErrors;

    public void OnImportsSatisfied()
    {
      ProjectManagement.ProjectImportFailed += OnImportFailed;
      ProjectManagement.ProjectLoadFailed += OnLoadFailed;
    }

    private void OnImportFailed( object source, ProjectErrorEventArgs eventArgs )
    {
      // Events without a project are ignored, and an empty or null name is shown as "Unknown".
      if ( eventArgs != null && eventArgs.Project != null )
      {
        string projectName = string.IsNullOrEmpty( eventArgs.Project.Name ) ? "Unknown" : eventArgs.Project.Name;

        var message = string.Format("Undefined error during import of project '{0}'.", projectName);
        // A NotCompatibleVersionException replaces the generic text with a message about the
        // project's newer saved version.
        if (eventArgs.Exception is NotCompatibleVersionException)
        {
          message = string.Format("Import of project '{0}' has failed. Project has been saved with later version. Please update BIMsight.", projectName);
        }
        _importFailedProjects[eventArgs.Project] = message;
      }
    }

    private void OnLoadFailed( object source, ProjectErrorEventArgs eventArgs )
    {
      if ( eventArgs != null && eventArgs.Project != null )
      {
        string projectName = string.IsNullOrEmpty( eventArgs.Project.Name ) ? "Unknown" : eventArgs.Project.Name;
        var message = string.Format("Undefined error when loading of project '{0}'.", projectName);
        if (eventArgs.Exception is NotCompatibleVersionException)
        {
          message = string.Format("Load of project '{0}' failed. Project has been saved with later version. Please update BIMsight.", projectName);
        }
        _loadFailedProjects[eventArgs.Project] = message;
      }      
    }

    /// <summary>
    /// Clears even when nothing was shown, so each error is reported once.
    /// </summary>
    public bool ShowAllProjectErrorsAndClear()
    {
      bool errorsFound = ShowAllProjectErrors();
      ClearAllErrors();
      return errorsFound;
    }

    /// <summary>
    /// Joins import messages first and load messages after them, one per line, and raises
    /// ShowErrors only when at least one message exists; the return value tells whether it was
    /// raised.
    /// </summary>
    public bool ShowAllProjectErrors()
    {
      var messageBuilder = new StringBuilder();

      foreach ( var keyValue in _importFailedProjects )
      {
        messageBuilder.AppendLine( keyValue.Value );
      }

      foreach ( var keyValue in _loadFailedProjects )
      {
        messageBuilder.AppendLine( keyValue.Value );
      }

      if ( messageBuilder.Length > 0 )
      {
        ShowErrors.Raise( this, new ShowErrorDialogEventArgs( messageBuilder.ToString() ) );
        return true;
      }
      return false;
    }

    public void ClearAllErrors()
    {
      ClearLoadErrors();
      ClearImportErrors();
    }

    public void ClearLoadErrors()
    {
      _loadFailedProjects.Clear();
    }

    public void ClearImportErrors()
    {
      _importFailedProjects.Clear();
    }
  }
}
