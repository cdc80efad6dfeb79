using System;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// A project that failed to load or import, and why.
    /// </summary>
    public class ProjectErrorEventArgs : EventArgs
    {
        public ProjectErrorEventArgs(Project project, Exception exception)
        {
            Project = project;
            Exception = exception;
        }

        public Project Project { get; private set; }

        public Exception Exception { get; private set; }
    }
}
