using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides the event arguments when conversion of a project has completed.
    /// </summary>
    public class ConversionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The argument constructor.
        /// </summary>
        /// <param name="project">The converted project.</param>
        public ConversionCompletedEventArgs(Project project)
        {
            // Project is not validated and has a public setter, so a handler may see null or a
            // value replaced by another handler.
            this.Project = project;
        }

        /// <summary>
        /// The converted project.
        /// </summary>
        public Project Project { get; set; }
    }
}
