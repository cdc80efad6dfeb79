using System;

using Project = Tekla.Reviewer.Primitives.Project;

namespace Tekla.Reviewer.ViewModel.Projects
{
    /// <summary>
    /// Event data for a project that may be converted.
    /// </summary>
    public sealed class ConvertProjectEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConvertProjectEventArgs"/> class.
        /// </summary>
        /// <param name="project">Project in question.</param>
        /// <exception cref="ArgumentNullException"><paramref name="project"/> is null.</exception>
        public ConvertProjectEventArgs(Project project)
        {
            // Handlers read Project without a null check, so the constructor guarantees it is set.
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            Project = project;
            // Handlers set Converted to true to report that they converted the project; false
            // means nothing converted it.
            Converted = false;
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the project was converted.
        /// </summary>
        public bool Converted { get; set; }
    }
}
