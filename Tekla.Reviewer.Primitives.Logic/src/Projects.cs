using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Tekla.Reviewer.Primitives.Logic.Libraries;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The projects in the projects folder (one folder per project, holding the project file and
    /// a folder per library), the open ones and the active one.
    /// </summary>
    [Export(typeof(IProjects))]
    public sealed class Projects : Library<Project>, IProjects
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Project));
        private readonly Dictionary<Project, ProjectContent> open = new Dictionary<Project, ProjectContent>();
        private Project activeProject;

        public event EventHandler ActiveProjectChanged;

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { get; set; }

        public Project ActiveProject
        {
            get { return activeProject; }
            set
            {
                if (value != null && !IsOpen(value))
                {
                    Open(value, null, CancellationToken.None);
                    return;
                }
                if (activeProject == value)
                    return;

                activeProject = value;
                var data = ProjectData as ProjectData;
                if (data != null)
                    data.Switch(value, value == null ? null : open[value]);
                ActiveProjectChanged.Raise(this, EventArgs.Empty);
            }
        }

        public IEnumerable<Project> OpenProjects
        {
            get { return open.Keys.ToArray(); }
        }

        public bool IsOpen(Project project)
        {
            return project != null && open.ContainsKey(project);
        }

        /// <summary>
        /// Reads the projects folder. A project that cannot be read goes to the error handler
        /// with its folder, or, without a handler, fails the load.
        /// </summary>
        public void Load(Action<ProgressChangedEventArgs> onProgressChanged, ErrorHandlerCallback<string> errorHandler, CancellationToken cancellationToken)
        {
            var folders = Directory.Exists(Project.DefaultFolder) ? Directory.GetDirectories(Project.DefaultFolder) : new string[0];
            var projects = new List<Project>();
            for (int i = 0; i < folders.Length; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var project = Read(Path.Combine(folders[i], Path.GetFileName(folders[i])));
                    projects.Add(open.Keys.FirstOrDefault(p => p.Identifier == project.Identifier) ?? project);
                }
                catch (Exception exception)
                {
                    if (errorHandler == null)
                        throw;
                    errorHandler(this, folders[i], exception);
                }
                if (onProgressChanged != null)
                    onProgressChanged(new ProgressChangedEventArgs((i + 1) * 100 / folders.Length, null));
            }

            Reset(projects);
        }

        /// <summary>
        /// Reads a project file; a project already in the library is refreshed from it.
        /// </summary>
        public Project Load(string path)
        {
            var project = Read(path);
            var existing = this[project.Identifier];
            if (existing == null)
            {
                Add(project);
                return project;
            }

            existing.CopyFrom(project);
            return existing;
        }

        public void Reload(Project project)
        {
            project.CopyFrom(Read(project.GetPathToFile()));
        }

        public void Open(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            Require.ArgumentNotNull(project, "project");
            if (!IsOpen(project))
            {
                var content = new ProjectContent(project);
                content.Load();
                cancellationToken.ThrowIfCancellationRequested();
                open.Add(project, content);
            }

            if (onProgressChanged != null)
                onProgressChanged(new ProgressChangedEventArgs(100, null));
            ActiveProject = project;
        }

        /// <summary>
        /// Writes the project file and, when the project is open, its libraries.
        /// </summary>
        public void Save(Project project)
        {
            Require.ArgumentNotNull(project, "project");
            Directory.CreateDirectory(project.DirectoryPath);
            using (var stream = File.Create(project.GetPathToFile()))
                Serializer.Serialize(stream, project);

            ProjectContent content;
            if (open.TryGetValue(project, out content))
                content.Save();
            if (project == activeProject && ProjectData != null)
                ProjectData.UserProperties.Save();
        }

        public void SaveAndClose(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            Save(project);
            Close(project);
            if (onProgressChanged != null)
                onProgressChanged(new ProgressChangedEventArgs(100, null));
        }

        /// <summary>
        /// Makes the folders of a new project, writes its file and adds it to the library. A
        /// project without an owner gets the current user.
        /// </summary>
        public void Create(Project project)
        {
            Require.ArgumentNotNull(project, "project");
            if (project.Owner == null && ProjectData != null && ProjectData.Principal != null)
                project.Owner = ProjectData.Principal.Identity.Identifier;
            Directory.CreateDirectory(project.FilesDirectoryPath);
            Save(project);
            Add(project);
        }

        /// <summary>
        /// Closes the project without saving, removes it from the library and deletes its folder.
        /// </summary>
        public void Delete(Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            Require.ArgumentNotNull(project, "project");
            Close(project);
            Remove(project);
            if (Directory.Exists(project.DirectoryPath))
                Directory.Delete(project.DirectoryPath, true);
            if (onProgressChanged != null)
                onProgressChanged(new ProgressChangedEventArgs(100, null));
        }

        /// <summary>
        /// The library of the open project, or one read from disk for a project that is not open.
        /// </summary>
        public ILibrary<TPrimitive> GetLibrary<TPrimitive>(Project project)
        {
            ProjectContent content;
            if (open.TryGetValue(project, out content))
                return content.GetLibrary<TPrimitive>();

            var library = new ProjectContent(project).GetLibrary<TPrimitive>();
            if (library != null)
                ((IStoredLibrary)library).Load();
            return library;
        }

        /// <summary>
        /// Saves the project and makes the folders of its shared data; the project moves its
        /// shared libraries to the (new) shared folder, a closed one reading them from the old.
        /// </summary>
        public void SetupProjectFolder(Project project, string oldSharedProjectFolder)
        {
            Save(project);
            if (!string.IsNullOrEmpty(project.SharedProjectFolder))
            {
                foreach (var name in new[] { Note.LibraryName, Snapshot.LibraryName, Redline.LibraryName })
                    Directory.CreateDirectory(Path.Combine(project.SharedProjectFolder, project.DataFolderName, name));
            }

            if (project.SharedProjectFolder == oldSharedProjectFolder)
                return;

            ProjectContent content;
            if (!open.TryGetValue(project, out content))
            {
                content = new ProjectContent(project);
                content.Notes.SharedProjectFolder = content.Snapshots.SharedProjectFolder = content.Redlines.SharedProjectFolder = oldSharedProjectFolder;
                content.Load();
            }

            content.MoveShared(project.SharedProjectFolder);
        }

        public string GetModelFilesUpdatesFolderPath(Project project)
        {
            return Path.Combine(GetUpdatesFolderPath(project), ModelFile.LibraryName);
        }

        public string GetModelFilesFolderPath(Project project)
        {
            return project.FilesDirectoryPath;
        }

        public string GetUpdatesFolderPath(Project project)
        {
            return Path.Combine(project.DirectoryPath, ModelFiles.UpdatesPath);
        }

        private void Close(Project project)
        {
            if (project == activeProject)
                ActiveProject = null;
            open.Remove(project);
        }

        /// <summary>
        /// Reads a project file; one written by a later version is refused.
        /// </summary>
        private static Project Read(string path)
        {
            Project project;
            using (var stream = File.OpenRead(path))
                project = (Project)Serializer.Deserialize(stream);
            if (!project.IsCompatibleWithCurrentSchemaVersion())
                throw new NotCompatibleVersionException(string.Format("Project '{0}' has been saved with a later version.", project.Name));
            return project;
        }
    }
}
