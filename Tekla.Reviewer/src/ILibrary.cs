using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Manages reading and writing files.
    /// </summary>
    public interface ILibraryManager
    {
        /// <summary>
        /// Reads the library associated with the project from file.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="errorHandler">The error handler.</param>
        void Open(Project project, ErrorHandlerCallback<string> errorHandler);

        /// <summary>
        /// Saves the library associated with the project to file.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="errorHandler">The error handler.</param>
        void Save(Project project, ErrorHandlerCallback<string> errorHandler);

        /// <summary>
        /// Saves and closes the project.
        /// </summary>
        /// <param name="project">The project.</param>
        bool Close(Project project);

        /// <summary>
        /// Sets up the project as a target, loading data if it exists.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>True, if successful.This means no data found on disk.</returns>
        bool Target(Project project);

        /// <summary>
        /// Raises the collection reset event.
        /// </summary>
        void RaiseCollectionReset();

        /// <summary>
        /// Determines weather the library has been modified since lastLoad or not        
        /// </summary>
        bool IsModified(Project project);

        /// <summary>
        /// Returns latest timestamp of modification done to the specified proj.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>Latest timestamp of modification done to specified library</returns>
        DateTime GetModificationTimeStamp(Project project);
    }

    /// <summary>
    /// Typed form of the library manager. GetLibrary returns null for a project without a library,
    /// so callers must check before use.
    /// </summary>
    public interface ILibraryManager<TPrimitive> : ILibraryManager
    {
        /// <summary>
        /// Gets the library associated with the specified project. If there is no library associated with the project,
        /// <value>null</value> is returned.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The library.</returns>
        ILibrary<TPrimitive> GetLibrary(Project project);
    }

    /// <summary>
    /// A library of primitives.
    /// </summary>
    /// <typeparam name="TPrimitive">The type of the primitives in the library.</typeparam>
    public interface ILibrary<TPrimitive> : IEnumerable<TPrimitive>
    {
        /// <summary>
        /// Adds the specified primitive to the library.
        /// </summary>
        /// <param name="primitive">The primitive.</param>
        void Add(TPrimitive primitive);

        /// <summary>
        /// Removes the specified primitive from the library.
        /// </summary>
        /// <param name="primitive">The primitive.</param>
        void Remove(TPrimitive primitive);

        /// <summary>
        /// Gets the primitive specified by the identifier, or <value>null</value> if the identifier is not present in this library.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The primitive associated with the identifier.</returns>
        TPrimitive this[string identifier] { get; }

        /// <summary>
        /// Gets the number of primitives in the library.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the time when this library was last changed.
        /// </summary>
        DateTime LastChanged { get; }

        /// <summary>
        /// Gets the primitives added since the library was loaded, cleared or the addition marked as read (<see cref="ILibrary.SetRead"/>).
        /// </summary>
        IEnumerable<TPrimitive> AddedPrimitives { get; }
        /// <summary>
        /// Gets the primitives removed since the library was loaded, cleared or the removal marked as read (<see cref="ILibrary.SetRead"/>).
        /// </summary>
        IEnumerable<TPrimitive> RemovedPrimitives { get; }
        /// <summary>
        /// Gets the primitives modified since the library was loaded, cleared or the modification marked as read (<see cref="ILibrary.SetRead"/>).
        /// </summary>
        IEnumerable<TPrimitive> ModifiedPrimitives { get; }

        /// <summary>
        /// Raised when the library changes.
        /// </summary>
        event EventHandler<LibraryChangedEventArgs<TPrimitive>> Changed;
    }
}
