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
        /// The newest schema version this manager converts to.
        /// </summary>
        int LatestVersion { get; }

        /// <summary>
        /// Converts the project folder in place up to the target version, reporting progress.
        /// </summary>
        void Convert(string projectFolder, int targetVersion, Action<SchemaConverter.ConversionProgressEventArgs> onProgress);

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
