using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides a set of extension methods used by the Reviewer applications.
    /// </summary>
    public static class Extensions
    {
        /* **************************************************************
         * Workspace.
         * ************************************************************ */

        /// <summary>
        /// Determines if the Model instance is loaded.
        /// </summary>
        /// <param name="model">The model being checked to be loaded.</param>
        /// <returns>True if the model is loaded, otherwise false.</returns>
        public static bool IsLoaded(this Model model)
        {
            // A model only counts as loaded once its reference objects exist. A null model returns
            // false rather than throwing, so every workspace helper below can be called with null
            // or unloaded models and simply does nothing.
            return (model != null && model.ReferenceObjects != null);
        }

        /// <summary>
        /// Adds a new object to the underlying visuals collection.
        /// </summary>
        /// <param name="workspaceObjects">The underlying workspace object container.</param>
        /// <param name="model">The loaded model represented by a 3D object.</param>
        public static void Add(this IWorkspaceObjects workspaceObjects, Model model)
        {
            // Unloaded models are skipped silently. The workspace is only touched once the
            // reference file and the model file transform are there to read.
            if (model.IsLoaded())
            {
                workspaceObjects.Add(model.ReferenceFile, model.ModelFile.GetTransform());
            }
        }

        /// <summary>
        /// Adds a new object to the underlying visuals collection.
        /// </summary>
        /// <param name="workspaceGrids">The underlying workspace grid container.</param>
        /// <param name="model">The loaded model represented by a grid.</param>
        public static void Add(this IWorkspaceGrids workspaceGrids, Model model)
        {
            if (model.IsLoaded())
            {
                // Grids take the model file name as well as the file and transform, unlike the
                // plain 3D object overload.
                workspaceGrids.Add(model.ReferenceFile, model.ModelFile.GetTransform(), model.ModelFile.Name);
            }
        }

        /// <summary>
        /// Removes the reference object from the underlying visuals collection.
        /// </summary>
        /// <param name="workspaceObjects">The underlying workspace object container.</param>
        /// <param name="model">The loaded model represented by a 3D object.</param>
        public static void Remove(this IWorkspaceObjects workspaceObjects, Model model)
        {
            if (model.IsLoaded())
            {
                // Removal is keyed by the reference file alone. It must be the same instance that
                // was passed to Add for the workspace to find it.
                workspaceObjects.Remove(model.ReferenceFile);
            }
        }

        /// <summary>
        /// Updates the containing objects in the workspace.
        /// </summary>
        /// <param name="workspaceObjects">The underlying workspace object container.</param>
        /// <param name="model">The loaded model represented by a 3D object.</param>
        public static void Update(this IWorkspaceObjects workspaceObjects, Model model)
        {
            if (model.IsLoaded())
            {
                // The transform is read again from the model file, so a changed transform reaches
                // the view only through this call.
                workspaceObjects.Update(model.ReferenceFile, model.ModelFile.GetTransform());
            }
        }

        /// <summary>
        /// Updates the containing objects in the workspace.
        /// </summary>
        /// <param name="workspaceGrids">The underlying workspace grid container.</param>
        /// <param name="model">The loaded model</param>
        public static void Update(this IWorkspaceGrids workspaceGrids, Model model)
        {
            if (model.IsLoaded())
            {
                workspaceGrids.Update(model.ReferenceFile, model.ModelFile.GetTransform());
            }
        }

        /* **************************************************************
         * Miscellaneous.
         * ************************************************************ */

        /// <summary>
        /// Gets the index of the first occurrence in an IEnumerable.
        /// </summary>
        /// <typeparam name="T">The type of elements in the collection.</typeparam>
        /// <param name="source">The IEnumerable to locate in.</param>
        /// <param name="function">The function used to match elements.</param>
        /// <returns>The index of the first occurrence; -1 if not found.</returns>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> function)
        {
            int i = 0;

            // A null predicate returns -1 without enumerating the source.
            if (function != null)
            {
                // A null source throws here when the foreach starts. The index counts only
                // elements that have been visited, so the first match gives 0.
                foreach (T element in source)
                {
                    if (function(element))
                    {
                        return i;
                    }
                    i++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the index of the first occurrence in an IEnumerable.
        /// </summary>
        /// <typeparam name="T">The type of elements in the collection.</typeparam>
        /// <param name="source">The IEnumerable to locate in.</param>
        /// <param name="element">The element to locate.</param>
        /// <returns>The index of the first occurrence; -1 if not found.</returns>
        public static int IndexOf<T>(this IEnumerable<T> source, T element)
        {
            int i = 0;

            foreach (T element2 in source)
            {
                // Object.Equals lets a null element match a null entry, and it uses the element
                // type's own Equals override.
                if (Object.Equals(element2, element))
                {
                    return i;
                }
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Parses an enumerable containing identifier(s) and gets any corresponding model parts from the specified source.
        /// </summary>
        /// <param name="identifiers">The enumerable containing the identifiers.</param>
        /// <param name="modelParts">The source used to find the model parts.</param>
        /// <returns>The matching model parts.</returns>
        public static IEnumerable<ModelPart> From(this IEnumerable<string> identifiers, IModelParts modelParts)
        {
            if (modelParts == null)
            {
                throw new ArgumentNullException("modelParts");
            }

            // The query is lazy, so the parts are looked up when the result is enumerated, not
            // here. One identifier may yield several parts or none, and duplicate identifiers
            // yield their parts again.
            return identifiers.SelectMany(identifier => modelParts.GetParts(identifier), (identifier, modelPart) => modelPart);
        }

        /// <summary>
        /// Parses an enumerable containing identifier(s) and gets any corresponding primitives from the specified source.
        /// </summary>
        /// <typeparam name="TPrimitive">The primitive type.</typeparam>
        /// <param name="identifiers">The enumerable containing the identifier.</param>
        /// <param name="library">The source used to find the primitives.</param>
        /// <returns>The matching primitives.</returns>
        public static IEnumerable<TPrimitive> From<TPrimitive>(this IEnumerable<string> identifiers, ILibrary<TPrimitive> library) where TPrimitive : Primitive
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            // Identifiers the library does not know give null and are dropped, so the result can
            // be shorter than the input. Order follows the identifiers. The lookups are deferred
            // until the result is enumerated.
            return identifiers.Select(identifier => new { identifier, primitive = library[identifier] }).Where(g => (g.primitive != null)).Select(g => g.primitive);
        }

        /// <summary>
        /// Parses an enumerable containing identifier(s) and gets any corresponding primitives from the specified source.
        /// </summary>
        /// <typeparam name="TPrimitive1">The first primitive type.</typeparam>
        /// <typeparam name="TPrimitive2">The second primitive type.</typeparam>
        /// <param name="identifiers">The enumerable containing the identifier.</param>
        /// <param name="library1">The first source used to find the primitives.</param>
        /// <param name="library2">The second source used to find the primitives.</param>
        /// <returns>The matching primitives.</returns>
        public static IEnumerable<Primitive> From<TPrimitive1, TPrimitive2>(this IEnumerable<string> identifiers, ILibrary<TPrimitive1> library1, ILibrary<TPrimitive2> library2) where TPrimitive1 : Primitive where TPrimitive2 : Primitive
        {
            if (library1 == null)
            {
                throw new ArgumentNullException("library1");
            }

            if (library2 == null)
            {
                throw new ArgumentNullException("library2");
            }

            // The first library wins: library2 is consulted only when library1 has no entry for
            // the identifier. An identifier known to both yields only the library1 primitive.
            return identifiers.Select(identifier => new { identifier, primitive = (Primitive)library1[identifier] ?? (Primitive)library2[identifier] }).Where(g => (g.primitive != null)).Select(g => g.primitive);
        }

        /// <summary>
        /// Updates (or creates) a links and calls a callback to decide links from the source.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="linkTypeName">The type name to identify the link.</param>
        /// <param name="fromIdentifier">The source of the link.</param>
        /// <param name="updateLinks">The callback used to decide the target of the link.</param>
        public static void UpdateLinks(this IProjectData projectData, string linkTypeName, string fromIdentifier, Action<List<string>> updateLinks)
        {
            if (linkTypeName == null)
            {
                throw new ArgumentNullException("linkTypeName");
            }

            if (fromIdentifier == null)
            {
                throw new ArgumentNullException("fromIdentifier");
            }

            if (updateLinks == null)
            {
                throw new ArgumentNullException("updateLinks");
            }

            // Only links owned by the current principal are gathered, and their targets are
            // flattened into one mutable list. If there are none, the callback receives an empty
            // list. Duplicates across several links are kept.
            var toIdentifiers = projectData.Links.OfSource(fromIdentifier, linkTypeName).Where(link => link.Owner == projectData.Principal.Identity.Identifier).SelectMany(i => i.To).ToList();

            // The callback edits the list in place. Whatever it leaves in the list is what gets
            // written back, so clearing it writes an empty target set for this source and type.
            updateLinks(toIdentifiers);
            // This runs after the callback on purpose, so the edited list is what is stored.
            projectData.UpdateLinks(linkTypeName, fromIdentifier, toIdentifiers);
        }

        /// <summary>
        /// Removes links, both when the specified identifier is found as a source or a target.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="primitive">The primitive in the link.</param>
        public static void RemoveLinks(this IProjectData projectData, Primitive primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            // The link store removes by identifier, so both incoming and outgoing links of the
            // primitive are affected.
            projectData.RemoveLinks(primitive.Identifier);
        }

        /* **************************************************************
         * Links between Person and Primitives.
         * ************************************************************ */

        /// <summary>
        /// Gets the person owning a primitive.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="primitive">The primitive.</param>
        /// <returns>The person owning the primitive.</returns>
        public static Person GetOwner(this IProjectData projectData, Primitive primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            // Owner is used directly as the key into Persons. Whether a missing owner gives null
            // or throws depends on that indexer.
            var item = projectData.Persons[primitive.Owner];

            return item;
        }

        /* **************************************************************
         * Links between Note, Snapshot, Redline and model objects (indicated by a ReferenceObject).
         * ************************************************************ */

        /// <summary>
        /// Gets the linked reference objects.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="primitive">The object to search from.</param>
        /// <returns>The linked reference objects.</returns>
        public static IEnumerable<ReferenceObject> GetLinkedReferenceObjects(this IProjectData projectData, Primitive primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            // Part links point from the primitive to part identifiers. Each target may expand to
            // several model parts before they are projected to reference objects.
            var Target = projectData.FindLinkTargets(LinkTypeNames.Parts, primitive.Identifier).From(projectData.ModelParts);

            return from i in Target
                   select i.ReferenceObject;
        }

        /// <summary>
        /// Gets linked notes.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="referenceObject">The reference object to search from.</param>
        /// <returns>The linked notes.</returns>
        public static IEnumerable<Note> GetLinkedNotes(this IProjectData projectData, ReferenceObject referenceObject)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            // The lookup runs in reverse here: notes are the sources of Parts links whose target
            // is the reference object's identifier.
            return projectData.FindLinkSources(LinkTypeNames.Parts, referenceObject.GetIdentifier()).From(projectData.Notes);
        }

        /// <summary>
        /// Gets linked referenced documents on behalf of a reference object.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="referenceObject">The reference object to search from.</param>
        /// <returns>The linked referenced documents.</returns>
        public static IEnumerable<DocumentFile> GetLinkedDocumentFiles(this IProjectData projectData, ReferenceObject referenceObject)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            // A reference object with no matching part yields an empty sequence rather than an
            // exception.
            var item = projectData.ModelParts.GetPart(referenceObject);

            if (item == null)
            {
                return Enumerable.Empty<DocumentFile>();
            }

            // This forwards to the ModelPart overload, which keys on the part's reference object
            // identifier.
            return GetLinkedDocumentFiles(projectData, item);
        }

        /// <summary>
        /// Gets linked referenced documents on behalf of a part.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="part">The part to search from.</param>
        /// <returns>The linked referenced documents.</returns>
        public static IEnumerable<DocumentFile> GetLinkedDocumentFiles(this IProjectData projectData, ModelPart part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            // Documents are found as sources of Parts links targeting the part's reference object.
            // A part whose ReferenceObject is null fails here.
            return projectData.FindLinkSources(LinkTypeNames.Parts, part.ReferenceObject.GetIdentifier()).From(projectData.DocumentFiles);
        }

        /// <summary>
        /// Gets the linked parent note.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="comment">The comment being searched from.</param>
        /// <returns>The linked parent.</returns>
        public static Note GetParentNote(this IProjectData projectData, Comment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }

            // Only the first note is returned. If a comment is linked from several notes, the
            // others are ignored, and null means none is linked.
            return projectData.FindLinkSources(LinkTypeNames.Comments, comment.Identifier).From(projectData.Notes).FirstOrDefault();
        }

        /// <summary>
        /// Gets the child comments.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="note">The note being searched from.</param>
        /// <returns>The linked children.</returns>
        public static IEnumerable<Comment> GetChildComments(this IProjectData projectData, Note note)
        {
            if (note == null)
            {
                throw new ArgumentNullException("note");
            }

            // Distinct comes before the lookup so that a comment linked twice appears once. The
            // result is sorted by creation time, oldest first, regardless of link order.
            return
                    projectData.FindLinkTargets(LinkTypeNames.Comments, note.Identifier)
                               .Distinct()
                               .From(projectData.Comments)
                               .OrderBy(i => i.Created);
        }

        /// <summary>
        /// Updates the links of the children comments.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="note">The note being searched from.</param>
        /// <param name="comments">The comments linked as children.</param>
        public static void SetChildComments(this IProjectData projectData, Note note, IEnumerable<Comment> comments)
        {
            if (note == null)
            {
                throw new ArgumentNullException("note");
            }

            if (comments == null)
            {
                throw new ArgumentNullException("comments");
            }

            // This replaces the note's comment targets with exactly this set. Passing an empty
            // sequence unlinks all the comments.
            projectData.UpdateLinks(LinkTypeNames.Comments, note.Identifier, comments.Select(i => i.Identifier));
        }

        /* **************************************************************
         * Links between ModelGroup and ModelFile.
         * ************************************************************ */

        /// <summary>
        /// Gets the linked parent model group.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="modelFile">The model file being searched from.</param>
        /// <returns>The linked parent model group.</returns>
        public static ModelGroup GetParentModelGroup(this IProjectData projectData, ModelFile modelFile)
        {
            if (modelFile == null)
            {
                throw new ArgumentNullException("modelFile");
            }

            // Only links owned by the current principal count, so another user's grouping of the
            // same model file is not seen. The first matching group wins.
            var item = projectData.Links.OfTarget(modelFile.Identifier, LinkTypeNames.ModelFiles).Where(link => link.Owner == projectData.Principal.Identity.Identifier).Select(link => link.From).From(projectData.ModelGroups).FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Gets root model groups.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <returns>The root model groups.</returns>
        public static IEnumerable<ModelGroup> GetRootModelGroups(this IProjectData projectData)
        {
            // Root groups hang off the current project identifier as link source. The owner filter
            // uses Equals, so a link with a null Owner throws.
            return projectData.Links.OfSource(Project.CurrentProjectIdentifier, LinkTypeNames.ModelGroups)
                              .Where(link => link.Owner.Equals(projectData.Principal.Identity.Identifier))
                              .SelectMany(i => i.To)
                              .Distinct()
                              .From(projectData.ModelGroups);
        }

        /// <summary>
        /// Gets the linked model files.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="modelGroup">The model group being searched from.</param>
        /// <returns>The linked children.</returns>
        public static IEnumerable<ModelFile> GetChildModelFiles(this IProjectData projectData, ModelGroup modelGroup)
        {
            if (modelGroup == null)
            {
                throw new ArgumentNullException("modelGroup");
            }

            // Targets from several owned links are merged and made distinct before the lookup.
            // Identifiers that are not model files are dropped.
            return projectData.Links.OfSource(modelGroup.Identifier, LinkTypeNames.ModelFiles)
                              .Where(link => link.Owner.Equals(projectData.Principal.Identity.Identifier))
                              .SelectMany(i => i.To)
                              .Distinct()
                              .From(projectData.ModelFiles);
        }

        /* **************************************************************
         * Links between Comment and Snapshot.
         * ************************************************************ */

        /// <summary>
        /// Gets the linked snapshots of a comment.
        /// </summary>
        /// <param name="projectData">The underlying project container.</param>
        /// <param name="primitive">The comment being searched from.</param>
        /// <returns>The linked children.</returns>
        public static IEnumerable<Snapshot> GetSnapshots(this IProjectData projectData, Comment primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            return projectData.FindLinkTargets(LinkTypeNames.Snapshots, primitive.Identifier).From(projectData.Snapshots);
        }

        /// <summary>
        /// Updates the links of the snapshots of a comment.
        /// </summary>
        /// <param name="projectData">The underlying project container.</param>
        /// <param name="primitive">The primitive being searched from.</param>
        /// <param name="snapshots">The snapshots being linked.</param>
        public static void SetSnapshots(this IProjectData projectData, Comment primitive, IEnumerable<Snapshot> snapshots)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            if (snapshots == null)
            {
                throw new ArgumentNullException("snapshots");
            }

            // This replaces the comment's snapshot targets with the given set.
            projectData.UpdateLinks(LinkTypeNames.Snapshots, primitive.Identifier, snapshots.Select(i => i.Identifier));
        }

        /* **************************************************************
         * Links between Snapshot and Redlines.
         * ************************************************************ */

        /// <summary>
        /// Gets the linked redlines for the snapshot.
        /// </summary>
        /// <param name="projectData">The underlying project container.</param>
        /// <param name="snapshot">The snapshot being searched from.</param>
        /// <returns>The linked children.</returns>
        public static IEnumerable<Redline> GetRedlines(this IProjectData projectData, SnapshotBase snapshot)
        {
            if (snapshot == null)
            {
                throw new ArgumentNullException("snapshot");
            }

            // This takes SnapshotBase, so any snapshot subtype can be searched for its redlines.
            return projectData.FindLinkTargets(LinkTypeNames.Redlines, snapshot.Identifier).From(projectData.Redlines);
        }

        /// <summary>
        /// Updates the links of the redlines for the snapshot.
        /// </summary>
        /// <param name="projectData">The underlying project container.</param>
        /// <param name="snapshot">The snapshot being searched from.</param>
        /// <param name="redlines">The redlines being linked.</param>
        public static void SetRedlines(this IProjectData projectData, SnapshotBase snapshot, IEnumerable<Redline> redlines)
        {
            if (snapshot == null)
            {
                throw new ArgumentNullException("snapshot");
            }

            if (redlines == null)
            {
                throw new ArgumentNullException("redlines");
            }

            // This replaces the snapshot's redline targets with the given set.
            projectData.UpdateLinks(LinkTypeNames.Redlines, snapshot.Identifier, redlines.Select(i => i.Identifier));
        }

        /* **************************************************************
         * Links between Project and ModelGroups.
         * ************************************************************ */

        /// <summary>
        /// Updates the root model groups.
        /// </summary>
        /// <param name="projectData">The underlying project container.</param>
        /// <param name="modelGroups">The root model groups being linked.</param>
        public static void SetRootModelGroups(this IProjectData projectData, IEnumerable<ModelGroup> modelGroups)
        {
            // A null modelGroups throws from Select, since it is not checked like the other
            // setters.
            projectData.UpdateLinks(LinkTypeNames.ModelGroups, Project.CurrentProjectIdentifier, modelGroups.Select(i => i.Identifier));
        }

        /* **************************************************************
         * Link operations.
         * ************************************************************ */

        /// <summary>
        /// Copies all links from one source to a new owner.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="owner">The owner of the link(s).</param>
        /// <param name="linkType">Type of the link.</param>
        public static void CopyLinksFromOwner(this IProjectData projectData, string owner, string linkType)
        {
            // The query is lazy, so it re-reads Links each time it is enumerated.
            var links = projectData.Links.Where(link => (link.Owner == owner) && (link.TypeName == linkType));

            // The matches are copied first, because UpdateLinks writes to the same Links
            // collection that the query reads while the loop runs.
            foreach (Link link in links.ToArray()) // ToArray()!
            {
                // Each link is rewritten from its own source, type and targets. The owner given
                // here is used only for selection and is not passed on.
                projectData.UpdateLinks(link.TypeName, link.From, link.To);
            }
        }

        /// <summary>
        /// Moves all links from one source to a new owner optionally limiting it on specified local data.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="owner">The owner of the link(s).</param>
        /// <param name="linkType">Type of the link.</param>
        /// <param name="localData">The local data (null for 'all local') constraining the move.</param>
        public static void MoveLinksFromOwner(this IProjectData projectData, string owner, string linkType, IEnumerable<string> localData)
        {
            var links = projectData.Links.Where(link => (link.Owner == owner) && (link.TypeName == linkType));

            // The links are grouped by source so that each source is written once. The merged
            // targets keep their first-seen order.
            var duplicates = new Dictionary<string, string[]>();

            foreach (Link link in links)
            {
                // When a source was already seen, its target lists are merged. For example,
                // A->[x,y] and then A->[y,z] gives A->[x,y,z].
                if (duplicates.Keys.Contains(link.From))
                {
                    List<string> newTo = duplicates[link.From].ToList();

                    // This is true for targets not yet in the merged list, so it keeps the new
                    // ones only.
                    Func<string, bool> isDuplicateInNewTo = newTo2 => !newTo.Contains(newTo2);

                    foreach (string removeTo in link.To.Where(isDuplicateInNewTo))
                    {
                        newTo.Add(removeTo);
                    }

                    // The entry is removed and added again because Add throws on an existing key.
                    duplicates.Remove(link.From);

                    duplicates.Add(link.From, newTo.ToArray());
                }
                else
                {
                    duplicates.Add(link.From, link.To);
                }
            }

            foreach (var newLink in duplicates)
            {
                // A null localData moves every source. Otherwise a source moves only if at least
                // one of its targets is in localData: with targets [x,y,z], localData [y] moves
                // all three, and [w] moves none.
                if ((localData == null) || (localData.Intersect(newLink.Value).Any()))
                {
                    // The merged targets are written before the owner's old links are removed, so
                    // the targets stay recorded through the step.
                    projectData.UpdateLinks(linkType, newLink.Key, newLink.Value);

                    // The list is materialised before removal, so Links is not enumerated while it
                    // is changed. Only the given owner's links for this source are removed.
                    var currentLinks = projectData.Links.OfSource(newLink.Key, linkType).Where(l => l.Owner == owner).ToList();
                    currentLinks.ForEach(projectData.Links.Remove);
                }
            }
        }

        /// <summary>
        /// Checks whether files named by the given values exist in the folder of the given link type.
        /// </summary>
        /// <param name="projectData">The underlying project data container.</param>
        /// <param name="linkType">Type of the link.</param>
        /// <param name="values">The values to be found.</param>
        /// <returns>True if every file exists; false if any file does not exist.</returns>
        private static bool DataExists(IProjectData projectData, string linkType, string[] values)
        {
            bool files = true;
            foreach (string value in values)
            {
                // Only the file name part of each value is used, under the project folder in a
                // subfolder named after the link type.
                FileInfo file = new FileInfo(Path.Combine(projectData.ActiveProject.DirectoryPath, linkType, Path.GetFileName(value)));
                // The loop continues after a miss, so every value is checked, but the result is
                // just whether all of them exist. An empty array gives true.
                if (!file.Exists)
                {
                    files = false;
                }
            }
            return files;
        }
    }
}
