/*
 * Declares eleven interfaces that each close ILibrary over one item type and add no members of
 * their own, so each kind of item has a library that can be named by a single non-generic
 * interface type.
 */
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    // The libraries of a project, one per kind of item.
    public interface INotes : ILibrary<Note> { }

    public interface IComments : ILibrary<Comment> { }

    public interface ISnapshots : ILibrary<Snapshot> { }

    public interface IRedlines : ILibrary<Redline> { }

    public interface IViews : ILibrary<View> { }

    public interface IViewGroups : ILibrary<ViewGroup> { }

    public interface IPersons : ILibrary<Person> { }

    public interface IDocumentFiles : ILibrary<DocumentFile> { }

    public interface IModelGroups : ILibrary<ModelGroup> { }

    public interface IAssociations : ILibrary<Association> { }

    public interface IConstrains : ILibrary<Constrain> { }
}
