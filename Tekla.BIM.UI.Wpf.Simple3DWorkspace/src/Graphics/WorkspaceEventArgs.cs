/*
 * Event data carrying a workspace; the constructor rejects null and the setter is private, so
 * Workspace is never null.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class WorkspaceEventArgs : EventArgs
    {
        public WorkspaceEventArgs(IWorkspace workspace)
        {
            if (workspace == null)
                throw new ArgumentNullException("workspace");

            Workspace = workspace;
        }

        public IWorkspace Workspace { get; private set; }
    }
}
