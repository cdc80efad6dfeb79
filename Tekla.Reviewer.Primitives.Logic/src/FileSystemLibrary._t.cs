/*
 * Six sealed classes each tie one entity type to a file-system library base and its interface.
 * Each constructor passes the project directory and that entity's LibraryName to the base.
 * ModelGroups, DocumentFiles and ViewGroups derive from FileSystemLibrary; the other three derive
 * from SharedFileSystemLibrary.
 */
namespace Tekla.Reviewer.Primitives.Logic.Libraries
{
	public sealed class ModelGroups : FileSystemLibrary<ModelGroup>, IModelGroups
	{
		public ModelGroups(string pathToProjectDirectory)
			: base(pathToProjectDirectory, ModelGroup.LibraryName)
		{
			// The body is only an empty statement, so all setup happens in the base constructor.
			;
		}
	}

	/// <summary>
	/// Same constructor pattern, but with the SharedFileSystemLibrary base.
	/// </summary>
	public sealed class Redlines : SharedFileSystemLibrary<Redline>, IRedlines
	{
		public Redlines(string pathToProjectDirectory)
			: base(pathToProjectDirectory, Redline.LibraryName)
		{
			;
		}
	}

	public sealed class DocumentFiles : FileSystemLibrary<DocumentFile>, IDocumentFiles
	{
		public DocumentFiles(string pathToProjectDirectory)
			: base(pathToProjectDirectory, DocumentFile.LibraryName)
		{
			;
		}
	}

	public sealed class Notes : SharedFileSystemLibrary<Note>, INotes
	{
		public Notes(string pathToProjectDirectory)
			: base(pathToProjectDirectory, Note.LibraryName)
		{
			;
		}
	}

	public sealed class Snapshots : SharedFileSystemLibrary<Snapshot>, ISnapshots
	{
		public Snapshots(string pathToProjectDirectory)
			: base(pathToProjectDirectory, Snapshot.LibraryName)
		{
			;
		}
	}

	public sealed class ViewGroups : FileSystemLibrary<ViewGroup>, IViewGroups
	{
		public ViewGroups(string pathToProjectDirectory)
			: base(pathToProjectDirectory, ViewGroup.LibraryName)
		{
			;
		}
	}
}
