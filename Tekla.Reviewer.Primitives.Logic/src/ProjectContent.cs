/*
 * Builds one library object per kind of project item over the project's directory, and gathers
 * them into one sequence so that loading, saving and lookup all go through the same set in the
 * same order. Load and Save pass one error handler to each library in turn. GetLibrary finds a
 * library either by the item type it implements or by the library name carried in an item
 * identifier. MoveShared repoints the three libraries that were given the project's shared folder
 * at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Reviewer.Primitives.Logic.Libraries;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The libraries of one project.
    /// </summary>
    internal sealed class ProjectContent
    {
        public ProjectContent(Project project)
        {
            var path = project.DirectoryPath;
            ModelFiles = new ModelFiles(path);
            ModelGroups = new ModelGroups(path);
            Links = new Links(path);
            // Notes, Snapshots and Redlines are the only libraries given the shared folder, and
            // they are the same three that MoveShared later moves.
            Notes = new Notes(path) { SharedProjectFolder = project.SharedProjectFolder };
            Comments = new Comments(path);
            Snapshots = new Snapshots(path) { SharedProjectFolder = project.SharedProjectFolder };
            Redlines = new Redlines(path) { SharedProjectFolder = project.SharedProjectFolder };
            Views = new Views(path);
            ViewGroups = new ViewGroups(path);
            Persons = new Persons(path);
            DocumentFiles = new DocumentFiles(path);
            Constraints = new Constraints(path);
            Constrains = new Constrains(path);
            Associations = new Associations(path);
            // Holds the fourteen libraries in construction order; Load and Save visit them in this
            // order, and both GetLibrary overloads return the first match in it.
            All = new IStoredLibrary[]
            {
                ModelFiles, ModelGroups, Links, Notes, Comments, Snapshots, Redlines, Views, ViewGroups,
                Persons, DocumentFiles, Constraints, Constrains, Associations
            };
        }

        public ModelFiles ModelFiles { get; private set; }
        public ModelGroups ModelGroups { get; private set; }
        public Links Links { get; private set; }
        public Notes Notes { get; private set; }
        public Comments Comments { get; private set; }
        public Snapshots Snapshots { get; private set; }
        public Redlines Redlines { get; private set; }
        public Views Views { get; private set; }
        public ViewGroups ViewGroups { get; private set; }
        public Persons Persons { get; private set; }
        public DocumentFiles DocumentFiles { get; private set; }
        public Constraints Constraints { get; private set; }
        public Constrains Constrains { get; private set; }
        public Associations Associations { get; private set; }

        public IEnumerable<IStoredLibrary> All { get; private set; }

        /// <summary>
        /// With no try/catch here, an exception thrown by one library's Load stops the loop and
        /// leaves the libraries after it in All unloaded; the same holds for Save.
        /// </summary>
        public void Load(ErrorHandlerCallback<string> errorHandler = null)
        {
            foreach (var library in All)
                library.Load(errorHandler);
        }

        public void Save(ErrorHandlerCallback<string> errorHandler = null)
        {
            foreach (var library in All)
                library.Save(errorHandler);
        }

        public ILibrary<T> GetLibrary<T>()
        {
            // Returns the first library in All that implements ILibrary<T>, or null when none
            // does.
            return All.OfType<ILibrary<T>>().FirstOrDefault();
        }

        /// <summary>
        /// The library that holds the identified item, by the library name in the identifier.
        /// </summary>
        public IStoredLibrary GetLibrary(string identifier)
        {
            // The name is taken from the identifier itself; the result is null when no library in
            // All has that name, which ProjectData.RemoveLinks checks before removing a cascaded
            // target.
            var name = Primitive.GetLibraryName(identifier);
            return All.FirstOrDefault(i => i.LibraryName == name);
        }

        /// <summary>
        /// Points the shared libraries at another shared folder and writes them there.
        /// </summary>
        public void MoveShared(string sharedProjectFolder)
        {
            Notes.MoveTo(sharedProjectFolder);
            Snapshots.MoveTo(sharedProjectFolder);
            Redlines.MoveTo(sharedProjectFolder);
        }
    }
}
