/*
 * Binds FileSystemLibrary to each stored primitive kind, so each kind is stored under the library
 * name its item type gives, inside the given project folder. ModelFiles can also read a single
 * item file from outside that folder. Links filters by source or target, and Constraints derives
 * the next issue number.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tekla.Reviewer.Primitives.Logic.Libraries
{
    public sealed class ModelFiles : FileSystemLibrary<ModelFile>, IModelFiles
    {
        /// <summary>
        /// The folder under a project folder where updated model references are unpacked.
        /// </summary>
        public static readonly string UpdatesPath = "updates";

        public ModelFiles(string pathToProjectDirectory)
            : base(pathToProjectDirectory, ModelFile.LibraryName)
        {
        }

        /// <summary>
        /// Reads the file at updatePath, resolving relative locations against this project folder,
        /// and copies its content into the existing modelFile, so the library keeps the same
        /// object. Read failures are thrown, since no handler is used.
        /// </summary>
        public void RefreshFromPath(ModelFile modelFile, string updatePath)
        {
            modelFile.CopyFrom(Read(updatePath));
        }

        /// <summary>
        /// Reads one file without adding it to the library. With a handler, a failure is reported
        /// together with the path and null is returned.
        /// </summary>
        public ModelFile Load(string pathToFile, ErrorHandlerCallback<string> errorHandler = null)
        {
            try
            {
                return Read(pathToFile);
            }
            catch (System.Exception exception)
            {
                if (errorHandler == null)
                    throw;
                errorHandler(this, pathToFile, exception);
                return null;
            }
        }
    }

    public sealed class Links : FileSystemLibrary<Link>, ILinks
    {
        public Links(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Link.LibraryName)
        {
        }

        /// <summary>
        /// Uses the same filters as ActiveLinks: To must contain the target, From must equal the
        /// source, and a null type accepts any type name.
        /// </summary>
        public IEnumerable<Link> OfTarget(string target, string type = null)
        {
            return this.Where(link => link.To != null && link.To.Contains(target) && (type == null || link.TypeName == type));
        }

        public IEnumerable<Link> OfSource(string source, string type = null)
        {
            return this.Where(link => link.From == source && (type == null || link.TypeName == type));
        }
    }

    public sealed class Comments : FileSystemLibrary<Comment>, IComments
    {
        public Comments(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Comment.LibraryName)
        {
        }
    }

    public sealed class Persons : FileSystemLibrary<Person>, IPersons
    {
        public Persons(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Person.LibraryName)
        {
        }
    }

    public sealed class Views : FileSystemLibrary<View>, IViews
    {
        public Views(string pathToProjectDirectory)
            : base(pathToProjectDirectory, View.LibraryName)
        {
        }
    }

    public sealed class Associations : FileSystemLibrary<Association>, IAssociations
    {
        public Associations(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Association.LibraryName)
        {
        }
    }

    public sealed class Constrains : FileSystemLibrary<Constrain>, IConstrains
    {
        public Constrains(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Constrain.LibraryName)
        {
        }
    }

    public sealed class Constraints : FileSystemLibrary<Constraint>, IConstraints
    {
        public Constraints(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Constraint.LibraryName)
        {
        }

        /// <summary>
        /// One more than the highest issue number in use.
        /// </summary>
        public int NextId
        {
            // Collects every issue id of every constraint. With ids 3 and 7 the result is 8; with
            // no issues, DefaultIfEmpty supplies 0, giving 1.
            get { return this.SelectMany(i => i.Issues).Select(i => i.Id).DefaultIfEmpty(0).Max() + 1; }
        }

        public IEnumerable<Constraint> GetConstraints(Issue issue)
        {
            // A constraint counts when its Issues contain the given issue.
            return this.Where(i => i.Issues.Contains(issue));
        }
    }

    /// <summary>
    /// The per-user settings of a project (<see cref="Profile"/>).
    /// </summary>
    public sealed class Profiles : FileSystemLibrary<Profile>
    {
        /// <summary>
        /// Stored under Profile.LibraryName in the project folder, like the other libraries.
        /// </summary>
        public Profiles(string pathToProjectDirectory)
            : base(pathToProjectDirectory, Profile.LibraryName)
        {
        }
    }
}
