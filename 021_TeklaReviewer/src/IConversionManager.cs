using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides a mechanism by which to manage model conversion.
    /// </summary>
    public interface IConversionManager
    {
        /// <summary>
        /// Starts the conversion process.
        /// </summary>
        /// <param name="project">The project.</param>
        void ConvertProject(Project project);

        /// <summary>
        /// Occurs when conversion for a project has completed.
        /// </summary>
        event EventHandler<ConversionCompletedEventArgs> ConversionCompleted;

        /// <summary>
        /// Occurs during the conversion process with messages about the progress of the conversion.
        /// </summary>
        event EventHandler<ConversionProgressEventArgs> ConversionInProgress;
    }
}
