using System.Threading.Tasks;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides the event arguments when conversion  progress messages are sent.
    /// </summary>
    public class ConversionProgressEventArgs : TaskEventArgs
    {
        /// <summary>
        /// The argument constructor.
        /// </summary>
        /// <param name="project">The conversion project.</param>
        /// <param name="task">The conversion task.</param>
        /// <param name="text">The conversion progress message.</param>
        public ConversionProgressEventArgs(Project project, Task task, string text)
            : base(task)
        {
            // Neither project nor text is checked for null, unlike the model-file event arguments,
            // so handlers must handle missing values.
            this.Project = project;
            this.Text = text;
        }

        /// <summary>
        /// The conversion project.
        /// </summary>
        public Project Project { get; set; }

        /// <summary>
        /// The conversion progress message.
        /// </summary>
        public string Text { get; set; }
    }
}
