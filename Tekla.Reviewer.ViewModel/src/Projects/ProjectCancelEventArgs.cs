using System;
using System.ComponentModel;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Projects
{
    /// <summary>
    /// Cancelable event data for a project; handlers set Cancel to stop the action.
    /// </summary>
    public sealed class ProjectCancelEventArgs : CancelEventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="ProjectCancelEventArgs"></see> class.</summary>
        /// <param name="project">The project.</param>
        public ProjectCancelEventArgs(Project project)
        {
            // A null project is rejected, so handlers can rely on Project being set.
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
