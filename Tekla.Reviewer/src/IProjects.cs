using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A library of projects.
    /// </summary>
    /// <remarks>This class synchronizes access to internal collections.</remarks>
    public interface IProjects : ILibrary<Project>
    {

       /// <summary>
       /// Loads list of projects.
       /// </summary>
        void Load(Action<ProgressChangedEventArgs> onProgressChanged, ErrorHandlerCallback<string> errorHandler, CancellationToken cancellationToken);

        /// <summary>
        /// Loads a project with the specified path.
        /// </summary>
        /// <param name="path">The project path.</param>
        /// <returns>the project.</returns>
        Project Load(string path);


        /// <summary>
        /// Reloads the project for the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        void Reload(Project project);

        /// <summary>
        /// Opens the specified project.
        /// </summary>
        void Open(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken);

        /// <summary>
        /// Saves the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        void Save(Project project);

        /// <summary>
        /// Closes the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        void SaveAndClose(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken);

        /// <summary>
        /// Creates the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        void Create(Project project);

        /// <summary>
        /// Deletes the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        void Delete(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the active project.
        /// </summary>
        Project ActiveProject { get; set; }

        /// <summary>
        /// Gets the library to the specified type for the specified project.
        /// </summary>
        /// <typeparam name="TPrimitive">The type of primitives.</typeparam>
        /// <param name="project">The project.</param>
        /// <returns>The library.</returns>
        ILibrary<TPrimitive> GetLibrary<TPrimitive>(Project project);

        /// <summary>
        /// Gets the project data for a the active project.
        /// </summary>
        IProjectData ProjectData { get; set; }

        /// <summary>
        /// Gets the open projects.
        /// </summary>
        IEnumerable<Project> OpenProjects { get; }

        /// <summary>
        /// Determines whether the specified project is open
        /// </summary>
        bool IsOpen(Project project);

        /// <summary>
        /// Event reaised when the active project changes
        /// </summary>
        event EventHandler ActiveProjectChanged;

        /// <summary>
        /// Sets up the project container and ensure all base folders exist
        /// </summary>
        /// <param name="project">the project</param>
        /// <param name="oldSharedProjectFolder">the old shared project folder</param>
        void SetupProjectFolder(Project project, string oldSharedProjectFolder);

        /// <summary>
        /// Returns the path to updates of a model for the specified project.
        /// </summary>
        string GetModelFilesUpdatesFolderPath(Project project);

        /// <summary>
        /// Returns the path to the model folder of a project.
        /// </summary>
        string GetModelFilesFolderPath(Project project);

        /// <summary>
        /// Returns the path to updates of a project.
        /// </summary>
        string GetUpdatesFolderPath(Project project);
    }
}
