using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The part of a stored library that does not depend on its item type.
    /// </summary>
    internal interface IStoredLibrary
    {
        string LibraryName { get; }

        void Load(ErrorHandlerCallback<string> errorHandler = null);

        void Save(ErrorHandlerCallback<string> errorHandler = null);

        bool Remove(string identifier);
    }

    /// <summary>
    /// A library stored in the folder named after it under the project folder, one XML file per
    /// item, named by the item's short identifier. Locations of referenced files are stored
    /// relative to the project folder and read back as absolute paths.
    /// </summary>
    public class FileSystemLibrary<T> : Library<T>, IStoredLibrary where T : Primitive
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        public FileSystemLibrary(string pathToProjectDirectory, string libraryName)
        {
            Require.ArgumentNotNullOrEmpty(pathToProjectDirectory, "pathToProjectDirectory");
            Require.ArgumentNotNullOrEmpty(libraryName, "libraryName");
            PathToProjectDirectory = pathToProjectDirectory;
            LibraryName = libraryName;
        }

        public string PathToProjectDirectory { get; private set; }

        public string LibraryName { get; private set; }

        public virtual string DirectoryPath
        {
            get { return Path.Combine(PathToProjectDirectory, LibraryName); }
        }

        public bool IsModified
        {
            get { return AddedPrimitives.Any() || RemovedPrimitives.Any() || ModifiedPrimitives.Any(); }
        }

        /// <summary>
        /// Replaces the content with the items stored on disk. A file that cannot be read goes to
        /// the error handler with its path, or, without a handler, fails the load.
        /// </summary>
        public void Load(ErrorHandlerCallback<string> errorHandler = null)
        {
            var items = new List<T>();
            if (Directory.Exists(DirectoryPath))
            {
                foreach (var path in Directory.GetFiles(DirectoryPath).OrderBy(i => i, StringComparer.Ordinal))
                {
                    try
                    {
                        items.Add(Read(path));
                    }
                    catch (Exception exception)
                    {
                        if (errorHandler == null)
                            throw;
                        errorHandler(this, path, exception);
                    }
                }
            }

            Reset(items);
        }

        /// <summary>
        /// Writes the items and deletes the files of removed ones.
        /// </summary>
        public void Save(ErrorHandlerCallback<string> errorHandler = null)
        {
            Directory.CreateDirectory(DirectoryPath);
            foreach (var item in RemovedPrimitives)
                Store(item, errorHandler, path => File.Delete(path));
            foreach (var item in ItemsToSave)
                Store(item, errorHandler, path => Write(item, path));
            AcceptChanges();
        }

        public bool Remove(string identifier)
        {
            var item = this[identifier];
            if (item != null)
                Remove(item);
            return item != null;
        }

        /// <summary>
        /// Reads one item file.
        /// </summary>
        public T Read(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var item = (T)Serializer.Deserialize(stream);
                var reference = item as ReferencePrimitive;
                if (reference != null)
                    reference.ConvertLocationToAbsolutePath(PathToProjectDirectory);
                return item;
            }
        }

        protected virtual IEnumerable<T> ItemsToSave
        {
            get { return this; }
        }

        protected void Write(T item, string path)
        {
            var reference = item as ReferencePrimitive;
            if (reference != null)
                reference.ConvertLocationToRelativePath(PathToProjectDirectory);
            try
            {
                using (var stream = File.Create(path))
                    Serializer.Serialize(stream, item);
            }
            finally
            {
                if (reference != null)
                    reference.ConvertLocationToAbsolutePath(PathToProjectDirectory);
            }
        }

        private void Store(T item, ErrorHandlerCallback<string> errorHandler, Action<string> store)
        {
            var path = Path.Combine(DirectoryPath, item.ShortIdentifier);
            try
            {
                store(path);
            }
            catch (Exception exception)
            {
                if (errorHandler == null)
                    throw;
                errorHandler(this, path, exception);
            }
        }
    }

    /// <summary>
    /// A library that a shared project keeps in its shared folder
    /// (&lt;SharedProjectFolder&gt;\ProjectData\&lt;library&gt;), so all its users see it. There each
    /// user writes only what they added or changed.
    /// </summary>
    public class SharedFileSystemLibrary<T> : FileSystemLibrary<T> where T : Primitive
    {
        /// <summary>
        /// The folder of the shared data in a shared project folder (Project.DataFolderName).
        /// </summary>
        public const string DataFolderName = "ProjectData";

        public SharedFileSystemLibrary(string pathToProjectDirectory, string libraryName)
            : base(pathToProjectDirectory, libraryName)
        {
        }

        /// <summary>
        /// The project's shared folder, or null when the project is not shared.
        /// </summary>
        public string SharedProjectFolder { get; set; }

        public override string DirectoryPath
        {
            get
            {
                return string.IsNullOrEmpty(SharedProjectFolder)
                    ? base.DirectoryPath
                    : Path.Combine(SharedProjectFolder, DataFolderName, LibraryName);
            }
        }

        protected override IEnumerable<T> ItemsToSave
        {
            get { return string.IsNullOrEmpty(SharedProjectFolder) ? this : AddedPrimitives.Concat(ModifiedPrimitives); }
        }

        /// <summary>
        /// Moves the library to another shared folder (null: into the project folder) and writes
        /// all its items there. Moved out of the project folder, it leaves no copy of them there.
        /// </summary>
        public void MoveTo(string sharedProjectFolder)
        {
            var projectFolderPath = string.IsNullOrEmpty(SharedProjectFolder) ? DirectoryPath : null;
            SharedProjectFolder = sharedProjectFolder;
            if (projectFolderPath == DirectoryPath)
                projectFolderPath = null;
            Directory.CreateDirectory(DirectoryPath);
            foreach (var item in this)
            {
                Write(item, Path.Combine(DirectoryPath, item.ShortIdentifier));
                if (projectFolderPath != null)
                    File.Delete(Path.Combine(projectFolderPath, item.ShortIdentifier));
            }
        }
    }
}
