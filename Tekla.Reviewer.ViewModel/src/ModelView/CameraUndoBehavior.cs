namespace Tekla.Reviewer.ViewModel.ModelView
{
  using System;
  using System.ComponentModel.Composition;
  using BIM.UI.Wpf.Simple3DWorkspace;
  using BIM.UI.Wpf.Simple3DWorkspace.Graphics;
  using BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;

  /// <summary>
  /// Behavior that controls the adding of entries to the undo stack when the
  /// camera changes in the Analysis Workspace.
  /// </summary>
  [Export(typeof(IBehavior))]
  internal class CameraUndoBehavior : Behavior
  {
    /// <summary>
    /// Set when the camera has stayed still for timeoutDelay, or after an undo or redo. The next
    /// real camera move then saves once and clears it, so a continuous drag yields a single save.
    /// </summary>
    private bool saveUndo;
    private IDisposable timeoutToken;
    private readonly Camera previousCamera = new Camera();
    private readonly TimeSpan timeoutDelay = TimeSpan.FromMilliseconds(1500);

    /// <summary>
    /// Acting as initializer for the behavior. This method registers the
    /// event handler, WorkspaceChanged, for the Changed event notification
    /// of the workspace.
    /// The new callback will be called whenever a workspace notifies of
    /// a change in itself.
    /// </summary>
    /// <param name="workspace">
    /// Reference to the workspace that the behavior is installed for.
    /// This particular behavior accepts the CameraChangedEventArgs from
    /// the IWorkspace Changed event.
    /// </param>
    protected override void OnInstalled(IWorkspace workspace)
    {
      workspace.Changed += (s, e) => this.WorkspaceChanged(workspace, e);
    }

    public override Response Timeout(IWorkspace workspace, object target)
    {
      // Manipulator timeouts can belong to other behaviors; only the one this behavior scheduled
      // arms the save.
      if (target == this)
      {
        saveUndo = true;
        timeoutToken.Dispose();
      }

      return Response.Continue();
    }

    private void WorkspaceChanged(IWorkspace workspace, ChangedEventArgs changedEventArgs)
    {
      if (workspace != null)
      {
        // After an undo or redo the current camera becomes the new baseline, so the restored view
        // is not itself saved as a move.
        if (changedEventArgs is HistoryChangedEventArgs)
        {
          if (timeoutToken != null)
          {
            timeoutToken.Dispose();
          }

          saveUndo = true;
          previousCamera.CopyFrom(workspace.Camera);
        }

        // Must run before the baseline is refreshed below, or the camera would always equal the
        // baseline. Animated moves never save.
        if (saveUndo && changedEventArgs is CameraChangedEventArgs && !(changedEventArgs is CameraAnimatedEventArgs))
        {
          // Projection type is copied from the baseline so that a projection switch alone does not
          // count as a move.
          var projectionAsPreviously = new Camera(workspace.Camera)
          {
            ProjectionType = previousCamera.ProjectionType
          };

          if (!projectionAsPreviously.EqualsWithTolerance(previousCamera))
          {
            if (workspace.CanSave)
            {
              workspace.Save();
            }

            saveUndo = false;
          }
        }

        if (changedEventArgs is CameraChangedEventArgs && !workspace.Camera.EqualsWithTolerance(previousCamera))
        {
          if (timeoutToken != null)
          {
            timeoutToken.Dispose();
          }

          previousCamera.CopyFrom(workspace.Camera);
          // Each differing camera change restarts the 1500 ms idle timer.
          timeoutToken = workspace.Manipulator.Timeout(this, timeoutDelay);
        }

        // Markup edits save at once and cancel any pending camera save.
        if (changedEventArgs is MarkupsChangedEventArgs)
        {
          saveUndo = false;
          if (timeoutToken != null)
          {
            timeoutToken.Dispose();
          }

          if (workspace.CanSave)
          {
            workspace.Save();
          }
        }
      }
    }
  }
}
