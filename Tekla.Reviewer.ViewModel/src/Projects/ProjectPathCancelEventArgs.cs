namespace Tekla.Reviewer.ViewModel.Projects
{
    using System;
    using System.ComponentModel;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Cancelable event data asking for a path for a project, for example where to export it.
    /// </summary>
    public sealed class ProjectPathCancelEventArgs : CancelEventArgs
    {
        public ProjectPathCancelEventArgs(Project project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            Project = project;
        }

        public Project Project { get; private set; }

        public string Path { get; set; }
    }
}
