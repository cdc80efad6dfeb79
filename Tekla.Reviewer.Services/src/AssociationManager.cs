/*
 * Keeps in-memory indexes of the links between review items so that related items can be found by
 * identifier without scanning every collection. There are three kinds of link: explicit
 * associations between pairs of identifiers, issues linked to the entities they list, and comments
 * linked to their parent through ParentId. Once MEF has set the imports, OnImportsSatisfied
 * subscribes the rebuild handlers to the imported collections, so the indexes follow every later
 * change. The bulk methods detach the association handler while they make many changes, rebuild
 * once, and then reattach it. Each index change ends by raising a Reset on this manager's own
 * CollectionChanged.
 */
namespace Tekla.Reviewer.Services
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Primitives;
    using Tekla.WPF;

    [Export(typeof(IAssociationManager))]
    public class AssociationManager : IAssociationManager, INotifyCollectionChanged, IPartImportsSatisfiedNotification
    {
        /// <summary>
        ///     This is the dictionary which contains the identifiers of the IDataDictionaries as key and corresponding associations as value.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<Association>> _indexIdToAssociation =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<Association>>();
        /// <summary>
        ///     This is the dictionary which contains the identifiers of IPartInfo as key and corresponding issues identifiers as value.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>> _indexPartToIssue =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>();
        /// <summary>
        ///     This is the dictionary which contains the identifiers of Note as key and corresponding comments identifiers as value.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>> _indexNoteToComment =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>();

        /// <summary>
        /// Every exported data source is searched in turn by ConvertIdsToDataObjects to turn
        /// identifiers back into objects.
        /// </summary>
        [ImportMany(typeof (IDataSource))]
        public IEnumerable<IDataSource> DataSources { private get; set; }

        [Import(typeof (IAssociations))]
        public IAssociations Associations { private get; set; }

        [Import(typeof(IIssues))]
        public IIssues Issues { private get; set; }

        [Import(typeof(IComments))]
        public IComments Comments { private get; set; }

        [Import(typeof(INotes))]
        public INotes Notes { private get; set; }

        [Import(typeof(IDocumentFiles))]
        public IDocumentFiles DocumentFiles { private get; set; }

        [Import(typeof(IModels))]
        public IModels Models { private get; set; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// MEF calls this after all imports are set, so the collections used here are not null at
        /// this point. None of the indexes hold anything until the first change event arrives.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Associations.AddCollectionChangedHandler(RebuildAssociationsIndex);
            Issues.AddCollectionChangedHandler(RebuildIssuesIndex);
            Comments.AddCollectionChangedHandler(RebuildNotesIndex);
            // When all models have loaded, listeners are told to requery even though no index
            // changed.
            Models.AllLoaded += (s, e) => CollectionChanged.RaiseReset(this);
        }

        /// <summary>
        /// An Add is applied incrementally. Any other action (Remove, Replace, Move, Reset) clears
        /// the index and rebuilds it from the whole Associations collection, because removals are
        /// not applied one by one here.
        /// </summary>
        private void RebuildAssociationsIndex(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Association association in notifyCollectionChangedEventArgs.NewItems.OfType<Association>())
                    {
                        foreach (string item in association.Items)
                        {
                            // An association that CreateAssociation already indexed comes back
                            // through this Add event. Adding the same object to a HashSet again
                            // has no effect.
                            _indexIdToAssociation.GetOrAdd(item).Add(association);
                        }
                    }
                    break;
                default:
                    _indexIdToAssociation.Clear();
                    foreach (Association association in Associations)
                    {
                        foreach (string item in association.Items)
                        {
                            _indexIdToAssociation.GetOrAdd(item).Add(association);
                        }
                    }
                    break;
            }
            // Listeners get a Reset rather than the original action, so they must requery through
            // GetAssociations.
            CollectionChanged.RaiseReset(this);
        }

        /// <summary>
        /// Add and Remove are applied incrementally using each issue's Entities. Replace, Move and
        /// Reset rebuild the index from the full Issues collection.
        /// </summary>
        private void RebuildIssuesIndex(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Issue issue in e.NewItems.OfType<Issue>())
                    {
                        foreach (string entity in issue.Entities)
                        {
                            _indexPartToIssue.GetOrAdd(entity).Add(issue.Identifier);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Issue issue in e.OldItems.OfType<Issue>())
                    {
                        foreach (string entity in issue.Entities)
                        {
                            if (_indexPartToIssue.ContainsKey(entity))
                            {
                                _indexPartToIssue[entity].Remove(issue.Identifier);
                                // An emptied set is dropped so the index does not keep keys for
                                // entities that no longer have issues.
                                if (_indexPartToIssue[entity].Count == 0)
                                {
                                    _indexPartToIssue.Remove(entity);
                                }
                            }
                        }
                    }
                    break;
                default:
                    _indexPartToIssue.Clear();
                    foreach (Issue issue in Issues)
                    {
                        foreach (string entity in issue.Entities)
                        {
                            _indexPartToIssue.GetOrAdd(entity).Add(issue.Identifier);
                        }
                    }
                    break;
            }
            CollectionChanged.RaiseReset(this);
        }

        /// <summary>
        /// Although the name mentions notes, this handler is subscribed to Comments and maintains
        /// the parent-to-comment index. An Add is incremental, and any other action rebuilds the
        /// index from all comments.
        /// </summary>
        private void RebuildNotesIndex(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Comment comment in notifyCollectionChangedEventArgs.NewItems.OfType<Comment>())
                    {
                        AddCommentToIndex(comment);
                    }
                    break;
                default:
                    _indexNoteToComment.Clear();
                    foreach (Comment comment in Comments)
                    {
                        AddCommentToIndex(comment);
                    }
                    break;
            }
            CollectionChanged.RaiseReset(this);
        }

        private void AddCommentToIndex(Comment comment)
        {
            // A comment without a parent is not placed in the index, so it gets no implicit link.
            if (!string.IsNullOrEmpty(comment.ParentId))
            {
                _indexNoteToComment.GetOrAdd(comment.ParentId).Add(comment.Identifier);
            }
        }

        /// <summary>
        /// Only Comment, DocumentFile, Constrain or Constraint primitives may be linked to a
        /// selectable entity. For any other primitive the call returns false and changes nothing.
        /// </summary>
        public bool CreateAssociation(Primitive first, ISelectableEntity second)
        {
            if (!(first is Comment || first is DocumentFile || first is Constrain || first is Constraint))
            {
                return false;
            }
            return CreateAssociation(first.Identifier, second.Identifier);
        }

        public bool CreateAssociation(Primitive first, Primitive second)
        {
            // Two primitives of the same runtime type are never linked. For example, comment to
            // comment returns false.
            if (first.GetType().Equals(second.GetType()))
            {
                return false;
            }

            // Skip creation of association between Comment and Note
            if ((first is Comment && second is Note) || (first is Note && second is Comment))
            {
                return false;
            }

            return CreateAssociation(first.Identifier, second.Identifier);
        }

        /// <summary>
        /// Returns false when an association holding both identifiers already exists. Otherwise it
        /// indexes the new pair under both identifiers and adds it to Associations, which raises
        /// that collection's change event.
        /// </summary>
        private bool CreateAssociation(string first, string second)
        {
            HashSet<Association> associations;

            // Because a pair is indexed under both of its members, checking whichever set is found
            // first is enough to detect a duplicate. The second lookup runs only when the first
            // identifier has no entry.
            if (_indexIdToAssociation.TryGetValue(first, out associations) ||
                _indexIdToAssociation.TryGetValue(second, out associations))
            {
                if (associations.Any(p => p.Items.Contains(first) && p.Items.Contains(second)))
                {
                    return false;
                }
            }

            var association = new Association
            {
                Items = new[] { first, second }
            };

            // The index is updated directly here so that it is already current when the Add event
            // arrives, or when the handler is detached during a bulk call.
            _indexIdToAssociation.GetOrAdd(first).Add(association);
            _indexIdToAssociation.GetOrAdd(second).Add(association);

            Associations.Add(association);

            return true;
        }

        /// <summary>
        /// Unlike the Primitive overload, this overload does no type check before removing.
        /// </summary>
        public bool RemoveAssociation(Primitive first, ISelectableEntity second)
        {
            return RemoveAssociation(first.Identifier, second.Identifier);
        }

        public bool RemoveAssociation(Primitive first, Primitive second)
        {
            // A pair of primitives of the same type cannot have been created, so it short-circuits
            // to false without looking up the index.
            return !first.GetType().Equals(second.GetType()) && RemoveAssociation(first.Identifier, second.Identifier);
        }

        public bool RemoveAssociation(string first, string second)
        {
            HashSet<Association> associations;

            // Both identifiers must be indexed. After this test, associations holds the set for
            // second, because the second TryGetValue overwrites it.
            if (_indexIdToAssociation.TryGetValue(first, out associations) && 
                _indexIdToAssociation.TryGetValue(second, out associations))
            {
                Association target = associations.FirstOrDefault(p => p.Items.Contains(first) && p.Items.Contains(second));
                if (target == null)
                {
                    return false;
                }

                // The association is removed from both members' sets, and emptied keys are
                // dropped, which keeps the index consistent before Associations raises its own
                // event.
                _indexIdToAssociation[first].Remove(target);
                _indexIdToAssociation[second].Remove(target);

                if (_indexIdToAssociation[first].Count == 0)
                {
                    _indexIdToAssociation.Remove(first);
                }

                if (_indexIdToAssociation[second].Count == 0)
                {
                    _indexIdToAssociation.Remove(second);
                }

                // While the handler is attached, this raises a Remove that makes
                // RebuildAssociationsIndex rebuild the whole index. The bulk methods detach the
                // handler to avoid doing this once per removal.
                Associations.Remove(target);

                return true;
            }

            return false;
        }

        public bool RemoveAllAssociations(Primitive primitive)
        {
            if (primitive == null)
            {
                return false;
            }

            return RemoveAllAssociations(primitive.Identifier);
        }

        /// <summary>
        /// Returns true only if every removal succeeded, and also when there was nothing to remove.
        /// The handler is detached so that each removal does not trigger a full rebuild. A single
        /// rebuild follows, then the handler is reattached.
        /// </summary>
        private bool RemoveAllAssociations(string identifier)
        {
            var result = true;
            Associations.RemoveCollectionChangedHandler(RebuildAssociationsIndex);
            // GetExplicitlyAssociatedItems returns a materialized HashSet, so removing entries
            // from the index inside this loop does not disturb the enumeration.
            foreach (var valueToDelete in GetExplicitlyAssociatedItems(identifier))
            {
                result &= RemoveAssociation(identifier, valueToDelete);
            }
            RebuildAssociationsIndex(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            Associations.AddCollectionChangedHandler(RebuildAssociationsIndex);
            return result;
        }

        /// <summary>
        /// Makes the primitive's explicit entity links equal to the given entities. It removes
        /// links to entities that are not in the list and creates links to new ones, so existing
        /// links that are kept are untouched. Returns true if anything changed.
        /// </summary>
        public bool Associate(Primitive primitive, IEnumerable<ISelectableEntity> entities)
        {
            if (primitive == null)
            {
                throw new System.ArgumentNullException("primitive");
            }

            if (entities == null)
            {
                throw new System.ArgumentNullException("entities");
            }

            Associations.RemoveCollectionChangedHandler(RebuildAssociationsIndex);

            try
            {
                // These links are read before any change is made. ConvertIdsToDataObjects builds
                // its result eagerly, so both Except calls below compare against the state that
                // existed before the update.
                IEnumerable<ISelectableEntity> associatedModelObjects = GetAssociations<ISelectableEntity>(primitive);

                // The aggregate calls RemoveAssociation for every element, because the call comes
                // before the ternary and is not skipped by short-circuiting. The result becomes
                // true once any call succeeds. For example, the results false, true, false give
                // true.
                var isModified = associatedModelObjects
                    .Except(entities)
                    .Aggregate(
                        false,
                        (current, selectableEntity) =>
                            RemoveAssociation(primitive, selectableEntity) ? true : current);

                isModified = entities
                    .Except(associatedModelObjects)
                    .Aggregate(
                        isModified,
                        (current, selectableEntity) =>
                            CreateAssociation(primitive, selectableEntity) ? true : current);

                // One Reset rebuild replaces the per-item rebuilds that the detached handler would
                // otherwise have done. Nothing is rebuilt or raised when no change was made.
                if (isModified)
                {
                    RebuildAssociationsIndex(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }

                return isModified;
            }
            finally
            {
                // The handler is reattached in finally, so an exception part-way through still
                // leaves the index subscribed. The index may then be out of step until the next
                // change event.
                Associations.AddCollectionChangedHandler(RebuildAssociationsIndex);
            }
        }

        /// <summary>
        /// Adds links only to entities that are not already linked to the primitive. Existing links
        /// stay, and true is returned if at least one link was created.
        /// </summary>
        public bool CreateAssociation(Primitive primitive, IEnumerable<ISelectableEntity> entities)
        {
            if (primitive == null)
            {
                throw new System.ArgumentNullException("primitive");
            }

            if (entities == null)
            {
                throw new System.ArgumentNullException("entities");
            }

            Associations.RemoveCollectionChangedHandler(RebuildAssociationsIndex);

            try
            {
                IEnumerable<ISelectableEntity> associatedModelObjects = GetAssociations<ISelectableEntity>(primitive);

                var isModified = entities
                    .Except(associatedModelObjects)
                    .Aggregate(
                        false,
                        (current, selectableEntity) =>
                            CreateAssociation(primitive, selectableEntity) ? true : current);

                if (isModified)
                {
                    RebuildAssociationsIndex(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }

                return isModified;
            }
            finally
            {
                Associations.AddCollectionChangedHandler(RebuildAssociationsIndex);
            }
        }

        public bool RemoveAssociation(Primitive primitive, IEnumerable<ISelectableEntity> entities)
        {
            if (primitive == null)
            {
                throw new System.ArgumentNullException("primitive");
            }

            if (entities == null)
            {
                throw new System.ArgumentNullException("entities");
            }

            Associations.RemoveCollectionChangedHandler(RebuildAssociationsIndex);

            try
            {
                // Each entity is attempted without any pre-filtering. Entities that are not linked
                // simply return false and do not affect the result.
                bool isModified = entities
                    .Aggregate(
                        false,
                        (current, selectableEntity) =>
                            RemoveAssociation(primitive, selectableEntity) ? true : current);

                if (isModified)
                {
                    RebuildAssociationsIndex(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }

                return isModified;
            }
            finally
            {
                Associations.AddCollectionChangedHandler(RebuildAssociationsIndex);
            }
        }

        /// <summary>
        /// Results depend on the requested type. Issues come from the entity-to-issue index,
        /// Comments, Notes and DocumentFiles come from explicit associations only, and any other
        /// type gets the union of every index for this identifier.
        /// </summary>
        public IEnumerable<TResultType> GetAssociations<TResultType>(ISelectableEntity entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }

            string identifier = entity.Identifier;

            if (typeof(TResultType) == typeof(Issue))
            {
                return (IEnumerable<TResultType>)ConvertIdsToDataObjects<Issue>(GetIssuesAssociatedToEntity(identifier));
            }

            if (typeof(TResultType) == typeof(Comment))
            {
                return (IEnumerable<TResultType>)ConvertIdsToDataObjects<Comment>(GetExplicitlyAssociatedItems(identifier));
            }

            if (typeof(TResultType) == typeof(Note))
            {
                // The lookups go straight to the Notes and DocumentFiles collections rather than
                // through the data sources. OfType then drops nulls and results of the wrong type.
                return GetExplicitlyAssociatedItems(identifier).Select(id => Notes[id]).OfType<TResultType>();
            }

            if (typeof(TResultType) == typeof(DocumentFile))
            {
                return GetExplicitlyAssociatedItems(identifier).Select(id => DocumentFiles[id]).OfType<TResultType>();
            }

            return ConvertIdsToDataObjects<TResultType>(GetAllAssociations(identifier));
        }

        public IEnumerable<TResultType> GetAssociations<TResultType>(Primitive primitive)
        {
            if (primitive == null)
            {
                throw new System.ArgumentNullException("primitive");
            }

            string identifier = primitive.Identifier;

            // A primitive's comments are its child comments by ParentId together with its
            // explicitly associated comments. The result follows the order of the Comments
            // collection, not the order of ids.
            if (typeof(TResultType) == typeof(Comment))
            {
                var ids = new System.Collections.Generic.SortedSet<string>(GetCommentsAssociatedToNote(identifier));
                ids.UnionWith(GetExplicitlyAssociatedItems(identifier));
                return Comments
                    .Where(p => ids.Contains(p.Identifier))
                    .Cast<TResultType>();
            }

            if (typeof(TResultType) == typeof(Note))
            {
                // The parent note is returned only when the primitive is a Comment with a
                // ParentId. In every other case the Note request falls through to the general
                // lookup at the end.
                var comment = primitive as Comment;
                if (comment != null && !string.IsNullOrEmpty(comment.ParentId))
                {
                    var notes = new System.Collections.Generic.List<Note> { Notes[comment.ParentId] };
                    return notes.Cast<TResultType>();
                }
            }
            else if (typeof(TResultType) == typeof(ISelectableEntity))
            {
                // only explicit associations are returned
                return ConvertIdsToDataObjects<IEnumerable<TResultType>>(GetExplicitlyAssociatedItems(primitive.Identifier)).SelectMany(p => p);
            }

            return ConvertIdsToDataObjects<TResultType>(GetAllAssociations(identifier));
        }

        /// <summary>
        /// Looks up each identifier in the data sources by round robin and keeps the enumerator's
        /// position between identifiers, so consecutive identifiers from the same source are found
        /// on the first try. emptyTypedDataSources records the sources that missed for the current
        /// identifier. The result is a HashSet, so duplicates are dropped and input order is not
        /// kept.
        /// </summary>
        private IEnumerable<TResultType> ConvertIdsToDataObjects<TResultType>(IEnumerable<string> identifiers)
        {
            var types = new System.Collections.Generic.HashSet<TResultType>();
            var emptyTypedDataSources = new System.Collections.Generic.HashSet<IDataSource>();
            var enumerator = DataSources.GetEnumerator();
            enumerator.MoveNext();
            foreach (var id in identifiers)
            {
                object result;
                do
                {
                    // A hit counts only if the found object is of the requested type. Otherwise
                    // the search moves on, wrapping round to the first source after the last one.
                    if (enumerator.Current.TryGet(id, out result) && result is TResultType)
                    {
                        types.Add((TResultType) result);
                        emptyTypedDataSources.Clear();
                    }
                    else
                    {
                        result = null;
                        emptyTypedDataSources.Add(enumerator.Current);
                        if (!enumerator.MoveNext())
                        {
                            enumerator.Reset();
                            enumerator.MoveNext();
                        }

                        // Reaching a source that already missed means every source has been tried.
                        // The non-null marker then ends the loop and the identifier is skipped.
                        // For example, with sources A and B and an unknown id starting at B: B
                        // misses, the search wraps to A, A misses, it moves to B, and B is already
                        // recorded, so the loop stops.
                        if (emptyTypedDataSources.Contains(enumerator.Current))
                        {
                            emptyTypedDataSources.Clear();
                            result = string.Empty;
                        }
                    }
                }
                while (result == null);
            }
            return types;
        }

        /// <summary>
        /// Every relationship kind is merged for the identifier. The SortedSet removes an
        /// identifier reached by more than one route and returns the result in sorted order.
        /// </summary>
        private IEnumerable<string> GetAllAssociations(string identifier)
        {
            var set = new System.Collections.Generic.SortedSet<string>();
            set.UnionWith(GetCommentsAssociatedToNote(identifier));
            set.UnionWith(GetNotesAssociatedToComment(identifier));
            set.UnionWith(GetEntitiesAssociatedToIssue(identifier));
            set.UnionWith(GetIssuesAssociatedToEntity(identifier));
            set.UnionWith(GetExplicitlyAssociatedItems(identifier));
            return set;
        }

        private IEnumerable<string> GetNotesAssociatedToComment(string identifier)
        {
            // Comments[identifier] yields null when the identifier is not a comment, and then no
            // parent is contributed.
            var comment = Comments[identifier];
            if (comment != null)
            {
                return new System.Collections.Generic.HashSet<string> { comment.ParentId };
            }
            return Enumerable.Empty<string>();
        }

        private IEnumerable<string> GetCommentsAssociatedToNote(string identifier)
        {
            return _indexNoteToComment.ContainsKey(identifier) ? _indexNoteToComment[identifier] : Enumerable.Empty<string>();
        }

        /// <summary>
        /// This is a lazy iterator, so Issues is queried only when UnionWith enumerates it.
        /// </summary>
        private IEnumerable<string> GetEntitiesAssociatedToIssue(string identifier)
        {
            if (Issues[identifier] != null)
            {
                foreach (var entity in Issues[identifier].Entities)
                {
                    yield return entity;
                }
            }
        }

        private IEnumerable<string> GetIssuesAssociatedToEntity(string identifier)
        {
            return _indexPartToIssue.ContainsKey(identifier) ? _indexPartToIssue[identifier] : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gathers the other members of every association that holds the identifier, then
        /// materializes them so callers may change the index while iterating. The self-exclusion
        /// ignores case but the dictionary key does not, so for associations {"A","B"} and
        /// {"A","C"} a lookup of "A" gives {"B","C"}.
        /// </summary>
        private IEnumerable<string> GetExplicitlyAssociatedItems(string identifier)
        {
            return _indexIdToAssociation.ContainsKey(identifier) ? _indexIdToAssociation[identifier].SelectMany(set => set.Items).Where(t => !t.Equals(identifier, System.StringComparison.InvariantCultureIgnoreCase)).ToHashSet() : Enumerable.Empty<string>();
        }
    }
}
