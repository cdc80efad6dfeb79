using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Projects
{
    /// <summary>
    /// Event data for a project event; the project is fixed when the instance is created.
    /// </summary>
    public sealed class ProjectEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="ProjectEventArgs" /> class.</summary>
        /// <param name="project">The project.</param>
        public ProjectEventArgs(Project project)
        {
            // The project is required, so Project is never null for handlers.
            if (project == null)
                throw new ArgumentNullException("project");

            Project = project;
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        public Project Project { get; private set; }
    }
}
