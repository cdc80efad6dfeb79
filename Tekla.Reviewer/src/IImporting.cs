using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Defines import funcionality for classes that import files into internal representations.
    /// </summary>
    public interface IImporting
    {
        /// <summary>
        /// Gets the type of the imported given a specified file path.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The imported model type.</returns>
        Type GetImportedType(string path);

        /// <summary>
        /// Stream form of GetImportedType(string). It works from the stream alone, without a path.
        /// </summary>
        Type GetImportedType(Stream stream);

        /// <summary>
        /// Imports a file specified by the path into the specified file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="onProgressChanged">.</param>
        /// <param name="project">The project.</param>
        /// <param name="bypassExceptions"></param>
        /// <returns>The file.</returns>
        Project Import(string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged = null,
            params ImportException[] bypassExceptions);

        /// <summary>
        /// Imports a file specified by the path into the specified file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="onProgressChanged">.</param>
        /// <param name="project">The project.</param>
        /// <param name="cancellationToken"></param>
        /// <param name="bypassExceptions"></param>
        /// <returns>The file.</returns>
        Project Import(string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken,
            params ImportException[] bypassExceptions);

        /// <summary>
        /// Stream form of the path import. The path is still passed alongside the stream.
        /// </summary>
        Project Import(Stream stream, Project project, string path, Action<ProgressChangedEventArgs> onProgressChanged = null,
           params ImportException[] bypassExceptions);

        /// <summary>
        /// onProgressChanged has no default here, because a required CancellationToken follows it.
        /// The params array must stay last in every overload.
        /// </summary>
        Project Import(Stream stream, Project project, string path, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken,
            params ImportException[] bypassExceptions);
    }
}
