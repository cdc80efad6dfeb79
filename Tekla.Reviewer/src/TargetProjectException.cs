/*
 * Import failure signalling that the original project does not match the target project; the third
 * constructor also records both projects for handlers.
 */
namespace Tekla.Reviewer
{
    using Tekla.Reviewer.Primitives;

    public class TargetProjectException : ImportException
    {
        private const string TargetProjectMessage = "Target project mismatch.";

        public TargetProjectException()
            : base(TargetProjectMessage)
        {
        }

        public TargetProjectException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// A null or empty message falls back to "Target project mismatch.", so callers can pass
        /// just the projects.
        /// </summary>
        public TargetProjectException(Project originalProject, Project targetProject, string message = null)
            : base(string.IsNullOrEmpty(message) ? TargetProjectMessage : message)
        {
            this.OriginalProject = originalProject;
            this.TargetProject = targetProject;
        }

        public Project OriginalProject { get; private set; }
        
        public Project TargetProject { get; private set; }
    }
}
