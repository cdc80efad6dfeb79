/*
 * Exposes the active project's libraries through fourteen wrapper objects created once per
 * instance; Switch points each wrapper at the matching library of a ProjectContent, or at null.
 * Every wrapper and the user properties share one owner callback, which reads the current user's
 * identifier from the imported principal each time it is called. Link changes go through OwnLink
 * and SetLink: a user's link is found by type, source and owner, its targets are de-duplicated,
 * checked against the LinkType and stored as a new Link that keeps the old identifier, or removed
 * when no target is left. RemoveLinks follows cascading link types recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Principal;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The data of the active project. Its libraries are the same objects for the whole session
    /// and follow the active project; what is added to them without an owner belongs to the
    /// current user. Links belong to their owner: the link operations change the links of the
    /// current user.
    /// </summary>
    [Export(typeof(IProjectData))]
    public sealed class ProjectData : IProjectData
    {
        private readonly ActiveNotes notes = new ActiveNotes();
        private readonly ActiveComments comments = new ActiveComments();
        private readonly ActiveSnapshots snapshots = new ActiveSnapshots();
        private readonly ActiveRedlines redlines = new ActiveRedlines();
        private readonly ActiveViews views = new ActiveViews();
        private readonly ActiveViewGroups viewGroups = new ActiveViewGroups();
        private readonly ActivePersons persons = new ActivePersons();
        private readonly ActiveDocumentFiles documentFiles = new ActiveDocumentFiles();
        private readonly ActiveModelGroups modelGroups = new ActiveModelGroups();
        private readonly ActiveModelFiles modelFiles = new ActiveModelFiles();
        private readonly ActiveLinks links = new ActiveLinks();
        private readonly ActiveConstraints constraints = new ActiveConstraints();
        private readonly ActiveConstrains constrains = new ActiveConstrains();
        private readonly ActiveAssociations associations = new ActiveAssociations();
        private readonly UserProperties userProperties;
        /// <summary>
        /// Null until Switch is given a ProjectContent, and again after Switch is given null.
        /// </summary>
        private ProjectContent content;

        public ProjectData()
        {
            // Principal is an imported property and is set after construction, so the owner is
            // read through a lambda on each call rather than captured here.
            userProperties = new UserProperties(() => CurrentOwner);
            // One chained assignment gives every wrapper the same callback, so all of them report
            // the same current user.
            notes.Owner = comments.Owner = snapshots.Owner = redlines.Owner = views.Owner = viewGroups.Owner = persons.Owner =
                documentFiles.Owner = modelGroups.Owner = modelFiles.Owner = links.Owner = constraints.Owner = constrains.Owner =
                associations.Owner = () => CurrentOwner;
        }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { get; set; }

        [Import(typeof(IIssues))]
        public IIssues Issues { get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        public Project ActiveProject { get; private set; }

        [Export(typeof(INotes))]
        public INotes Notes { get { return notes; } }

        [Export(typeof(IComments))]
        public IComments Comments { get { return comments; } }

        [Export(typeof(IDocumentFiles))]
        public IDocumentFiles DocumentFiles { get { return documentFiles; } }

        [Export(typeof(IModelGroups))]
        public IModelGroups ModelGroups { get { return modelGroups; } }

        [Export(typeof(IConstraints))]
        public IConstraints Constraints { get { return constraints; } }

        [Export(typeof(IConstrains))]
        public IConstrains Constrains { get { return constrains; } }

        [Export(typeof(IAssociations))]
        public IAssociations Associations { get { return associations; } }

        public ILinks Links { get { return links; } }

        public IModelFiles ModelFiles { get { return modelFiles; } }

        public IRedlines Redlines { get { return redlines; } }

        public ISnapshots Snapshots { get { return snapshots; } }

        public IPersons Persons { get { return persons; } }

        public IUserProperties UserProperties { get { return userProperties; } }

        public IViewGroups ViewGroups { get { return viewGroups; } }

        public IViews Views { get { return views; } }

        private string CurrentOwner
        {
            // Null when there is no principal or it has no identity; Switch then adds no person,
            // and OwnLink matches only links whose owner is null.
            get { return Principal == null || Principal.Identity == null ? null : Principal.Identity.Identifier; }
        }

        /// <summary>
        /// Makes the project (or none) active; the current user is added to its persons.
        /// </summary>
        internal void Switch(Project project, ProjectContent projectContent)
        {
            // The previous profile is dropped first, so with a null project the user property
            // getters fall back to their defaults instead of showing the old project's values.
            userProperties.UnloadProject();
            ActiveProject = project;
            content = projectContent;
            // The current user is added only when the library has no person under that identifier;
            // an existing entry keeps its old display name and email. This runs before
            // persons.Switch, so the wrapper is pointed at a library that already holds the user.
            if (content != null && CurrentOwner != null && content.Persons[CurrentOwner] == null)
            {
                content.Persons.Add(new Person(CurrentOwner) { DisplayName = Principal.Identity.DisplayName, Email = Principal.Identity.Email });
            }
            if (project != null)
            {
                userProperties.Load(project);
            }

            // Each wrapper gets its library from the new content, or null when no content is
            // given.
            notes.Switch(content == null ? null : content.Notes);
            comments.Switch(content == null ? null : content.Comments);
            snapshots.Switch(content == null ? null : content.Snapshots);
            redlines.Switch(content == null ? null : content.Redlines);
            views.Switch(content == null ? null : content.Views);
            viewGroups.Switch(content == null ? null : content.ViewGroups);
            persons.Switch(content == null ? null : content.Persons);
            documentFiles.Switch(content == null ? null : content.DocumentFiles);
            modelGroups.Switch(content == null ? null : content.ModelGroups);
            modelFiles.Switch(content == null ? null : content.ModelFiles);
            links.Switch(content == null ? null : content.Links);
            constraints.Switch(content == null ? null : content.Constraints);
            constrains.Switch(content == null ? null : content.Constrains);
            associations.Switch(content == null ? null : content.Associations);
        }

        /// <summary>
        /// Only the current user's own link is changed, even when another owner's link already
        /// reaches the target. Example: own link A→[B]; AddLink to C stores A→[B, C] under the same
        /// identifier, while AddLink to B changes nothing. With no own link, a new link A→[C] owned
        /// by the current user is stored.
        /// </summary>
        public void AddLink(string linkTypeName, string fromIdentifier, string toIdentifier)
        {
            var link = OwnLink(linkTypeName, fromIdentifier);
            var targets = link == null ? new string[0] : link.To;
            if (!targets.Contains(toIdentifier))
            {
                SetLink(link, linkTypeName, fromIdentifier, targets.Concat(new[] { toIdentifier }), CurrentOwner);
            }
        }

        /// <summary>
        /// Removes the target from every owner's link of this type from the source, and each link
        /// keeps its owner. ToArray takes a snapshot first because SetLink changes the links while
        /// the loop runs, and a link left with no target is removed by SetLink.
        /// </summary>
        public void RemoveLink(string linkTypeName, string fromIdentifier, string toIdentifier)
        {
            foreach (var link in links.OfSource(fromIdentifier, linkTypeName).Where(i => i.To.Contains(toIdentifier)).ToArray())
            {
                SetLink(link, linkTypeName, fromIdentifier, link.To.Where(i => i != toIdentifier), link.Owner);
            }
        }

        /// <summary>
        /// Removes the links from and to the identifier. The targets of links from it whose type
        /// deletes in cascade are removed from their libraries, with their own links.
        /// </summary>
        public void RemoveLinks(string toIdentifier)
        {
            // Links from the identifier are removed whole. For a cascading type, each target is
            // removed from the library named in its identifier, and the recursion continues only
            // when that removal returns true, so a target already gone or with no library ends
            // that branch.
            foreach (var link in links.OfSource(toIdentifier).ToArray())
            {
                links.Remove(link);
                var type = LinkType.Get(link.TypeName);
                if (type != null && type.CascadeDelete)
                {
                    foreach (var target in link.To)
                    {
                        var library = content.GetLibrary(target);
                        if (library != null && library.Remove(target))
                            RemoveLinks(target);
                    }
                }
            }

            // Links pointing at the identifier lose it as a target. Example: X→[id, Y] becomes
            // X→[Y] under the same identifier, while X→[id] is removed because no target is left.
            foreach (var link in links.OfTarget(toIdentifier).ToArray())
            {
                SetLink(link, link.TypeName, link.From, link.To.Where(i => i != toIdentifier), link.Owner);
            }
        }

        /// <summary>
        /// Replaces the current user's targets with exactly the given set; an empty set removes the
        /// user's link, and other owners' links are left unchanged.
        /// </summary>
        public void UpdateLinks(string linkTypeName, string fromIdentifier, IEnumerable<string> toIdentifiers)
        {
            SetLink(OwnLink(linkTypeName, fromIdentifier), linkTypeName, fromIdentifier, toIdentifiers, CurrentOwner);
        }

        public IEnumerable<string> FindLinkSources(string linkTypeName, string toIdentifier)
        {
            // Collects the sources from links of every owner, each source once, and returns an
            // array snapshot rather than a lazy query.
            return links.OfTarget(toIdentifier, linkTypeName).Select(i => i.From).Distinct().ToArray();
        }

        public IEnumerable<string> FindLinkTargets(string linkTypeName, string fromIdentifier)
        {
            return links.OfSource(fromIdentifier, linkTypeName).SelectMany(i => i.To).Distinct().ToArray();
        }

        /// <summary>
        /// Checks a link against the rules of its type: known type, source and targets of the
        /// kinds the type allows, no more targets than it allows.
        /// </summary>
        private static void Validate(string linkTypeName, string fromIdentifier, ICollection<string> toIdentifiers)
        {
            // Checks run in order: type, source, targets, count. The first that fails throws
            // ArgumentException, and since SetLink calls this before touching the library, a
            // rejected change leaves the stored link as it was.
            var type = LinkType.Get(linkTypeName);
            if (type == null)
                throw new ArgumentException(string.Format("Unknown link type '{0}'.", linkTypeName), "linkTypeName");
            if (!IsOfKind(fromIdentifier, type.ValidSourceUris))
                throw new ArgumentException(string.Format("A '{0}' link cannot start from '{1}'.", linkTypeName, fromIdentifier), "fromIdentifier");
            var target = toIdentifiers.FirstOrDefault(i => !IsOfKind(i, type.ValidTargetUris));
            if (target != null)
                throw new ArgumentException(string.Format("A '{0}' link cannot point to '{1}'.", linkTypeName, target), "toIdentifiers");
            // SetLink passes targets that are already distinct, so duplicates do not count.
            // Example: with MaxTargets 2, [B, B, C] becomes [B, C] and passes.
            if (toIdentifiers.Count > type.MaxTargets)
                throw new ArgumentException(string.Format("A '{0}' link has at most {1} targets.", linkTypeName, type.MaxTargets), "toIdentifiers");
        }

        private static bool IsOfKind(string identifier, IEnumerable<string> uris)
        {
            // An empty list of kinds accepts any identifier, including null. Otherwise the
            // identifier must start with one of the prefixes, ignoring case: with prefixes
            // {"abc"}, "ABC-7" passes and "xabc" does not.
            return !uris.Any() || (identifier != null && uris.Any(uri => identifier.StartsWith(uri, StringComparison.OrdinalIgnoreCase)));
        }

        private Link OwnLink(string linkTypeName, string fromIdentifier)
        {
            // When the current user owns several links of this type from the source, the first
            // that OfSource yields is used.
            return links.OfSource(fromIdentifier, linkTypeName).FirstOrDefault(i => i.Owner == CurrentOwner);
        }

        /// <summary>
        /// Stores the link with these targets as a new object (so the library reports a
        /// replacement), or removes it when no target is left.
        /// </summary>
        private void SetLink(Link link, string linkTypeName, string fromIdentifier, IEnumerable<string> toIdentifiers, string owner)
        {
            var targets = toIdentifiers.Distinct().ToArray();
            // An empty target list skips validation, so a link can still be cleared even when its
            // type no longer passes the checks.
            if (targets.Length == 0)
            {
                if (link != null)
                    links.Remove(link);
                return;
            }

            Validate(linkTypeName, fromIdentifier, targets);
            var stored = new Link { Owner = owner, TypeName = linkTypeName, From = fromIdentifier, To = targets };
            // Keeping the old identifier makes the new object take the stored link's place rather
            // than sit beside it.
            if (link != null)
                stored.Identifier = link.Identifier;
            links.Add(stored);
        }
    }
}
