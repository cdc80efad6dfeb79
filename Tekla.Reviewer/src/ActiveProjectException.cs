/*
 * Import failure about the active project, with a default "Active project not set." message and
 * optional properties recording the active and target projects involved.
 */
namespace Tekla.Reviewer
{
    using Tekla.Reviewer.Primitives;

    public class ActiveProjectException : ImportException
    {
        private const string ActiveProjectMessage = "Active project not set.";

        public ActiveProjectException()
            : base(ActiveProjectMessage)
        {
        }

        public ActiveProjectException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// A null or empty message falls back to the default text, so callers can pass just the two
        /// projects.
        /// </summary>
        public ActiveProjectException(Project activeProject, Project targetProject, string message = null)
            : base(string.IsNullOrEmpty(message) ? ActiveProjectMessage : message)
        {
            ActiveProject = activeProject;
            TargetProject = targetProject;
        }

        public Project ActiveProject { get; private set; }

        public Project TargetProject { get; private set; }
    }
}
