/*
 * Keeps one long-lived library object per primitive kind and forwards to whichever project library
 * was last passed to Switch. Switch moves its event subscriptions from the old library to the new
 * one and raises a Reset, so bound views reload. Forwarded events carry the wrapper as sender.
 * Reading members answer empty, zero or null while no library is set, but Add, Remove and the
 * subclass helpers that go through the Library property throw. The sealed subclasses bind the
 * generic wrapper to each kind's interface, and three of them add lookups or pass-through calls of
 * their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Tekla.Reviewer.Primitives.Logic.Libraries;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// A library of the active project that stays the same object while projects open and close:
    /// it forwards to the active project's library and raises a reset when that changes. With no
    /// project open it is empty and refuses changes.
    /// </summary>
    public class ActiveLibrary<T> : ILibrary<T>, INotifyCollectionChanged where T : Primitive
    {
        /// <summary>
        /// Null while no project is open; only Switch sets it.
        /// </summary>
        private Library<T> library;

        public event EventHandler<LibraryChangedEventArgs<T>> Changed;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected Library<T> Library
        {
            get
            {
                if (library == null)
                    throw new InvalidOperationException("No project is open.");
                return library;
            }
        }

        /// <summary>
        /// Passing the current library again does nothing and raises no Reset. Passing null
        /// detaches the wrapper and still raises a Reset, so listeners clear.
        /// </summary>
        internal void Switch(Library<T> value)
        {
            if (library == value)
                return;
            if (library != null)
            {
                // Unsubscribing first stops the closed project's library from still raising events
                // through this wrapper.
                library.Changed -= OnChanged;
                library.CollectionChanged -= OnCollectionChanged;
            }
            library = value;
            if (library != null)
            {
                library.Changed += OnChanged;
                library.CollectionChanged += OnCollectionChanged;
            }
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The current user, who owns what is added without an owner.
        /// </summary>
        internal Func<string> Owner { get; set; }

        public void Add(T primitive)
        {
            // Fills in the current user only when the primitive has no owner and an owner source
            // was set. A null primitive is passed on, and Library.Add rejects it.
            if (primitive != null && primitive.Owner == null && Owner != null)
                primitive.Owner = Owner();
            Library.Add(primitive);
        }

        public void Remove(T primitive)
        {
            Library.Remove(primitive);
        }

        public T this[string identifier]
        {
            get { return library == null ? null : library[identifier]; }
        }

        public int Count
        {
            get { return library == null ? 0 : library.Count; }
        }

        public DateTime LastChanged
        {
            get { return library == null ? DateTime.MinValue : library.LastChanged; }
        }

        public IEnumerable<T> AddedPrimitives
        {
            get { return library == null ? Enumerable.Empty<T>() : library.AddedPrimitives; }
        }

        public IEnumerable<T> RemovedPrimitives
        {
            get { return library == null ? Enumerable.Empty<T>() : library.RemovedPrimitives; }
        }

        public IEnumerable<T> ModifiedPrimitives
        {
            get { return library == null ? Enumerable.Empty<T>() : library.ModifiedPrimitives; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // With no library, enumeration yields nothing instead of throwing.
            return (library ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(object sender, LibraryChangedEventArgs<T> e)
        {
            // Re-raised with this wrapper as sender, so subscribers never see the inner project
            // library.
            Changed.Raise(this, e);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }
    }

    internal sealed class ActiveNotes : ActiveLibrary<Note>, INotes { }

    internal sealed class ActiveComments : ActiveLibrary<Comment>, IComments { }

    internal sealed class ActiveSnapshots : ActiveLibrary<Snapshot>, ISnapshots { }

    internal sealed class ActiveRedlines : ActiveLibrary<Redline>, IRedlines { }

    internal sealed class ActiveViews : ActiveLibrary<View>, IViews { }

    internal sealed class ActiveViewGroups : ActiveLibrary<ViewGroup>, IViewGroups { }

    internal sealed class ActivePersons : ActiveLibrary<Person>, IPersons { }

    internal sealed class ActiveDocumentFiles : ActiveLibrary<DocumentFile>, IDocumentFiles { }

    internal sealed class ActiveModelGroups : ActiveLibrary<ModelGroup>, IModelGroups { }

    internal sealed class ActiveAssociations : ActiveLibrary<Association>, IAssociations { }

    internal sealed class ActiveConstrains : ActiveLibrary<Constrain>, IConstrains { }

    internal sealed class ActiveModelFiles : ActiveLibrary<ModelFile>, IModelFiles
    {
        /// <summary>
        /// Requires that the library switched in is a ModelFiles; otherwise the cast throws.
        /// </summary>
        public void RefreshFromPath(ModelFile modelFile, string updatePath)
        {
            ((ModelFiles)Library).RefreshFromPath(modelFile, updatePath);
        }

        public ModelFile Load(string pathToFile, ErrorHandlerCallback<string> errorHandler = null)
        {
            return ((ModelFiles)Library).Load(pathToFile, errorHandler);
        }
    }

    internal sealed class ActiveLinks : ActiveLibrary<Link>, ILinks
    {
        public IEnumerable<Link> OfTarget(string target, string type = null)
        {
            // Matches links whose To contains the target; a null type accepts any type name.
            return this.Where(link => link.To != null && link.To.Contains(target) && (type == null || link.TypeName == type));
        }

        public IEnumerable<Link> OfSource(string source, string type = null)
        {
            // Here From must equal the source exactly.
            return this.Where(link => link.From == source && (type == null || link.TypeName == type));
        }
    }

    internal sealed class ActiveConstraints : ActiveLibrary<Constraint>, IConstraints
    {
        public int NextId
        {
            // An empty library, which includes having no open project, gives 1 without touching
            // Library, so the call does not throw in that case.
            get { return Count == 0 ? 1 : ((Constraints)Library).NextId; }
        }

        public IEnumerable<Constraint> GetConstraints(Issue issue)
        {
            // Returns the constraints whose Issues include the given issue.
            return this.Where(i => i.Issues.Contains(issue));
        }
    }
}
