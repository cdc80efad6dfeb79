/*
 * Places count markers in the 3D view over visible objects linked to primitives that are not
 * hidden. UpdateIndicators throws away every marker and rebuilds them from the current links,
 * visibility and hidden set. It runs on each relevant event: parts loading or being removed, links
 * changing, model relocation, object visibility changes, enabling, and hiding or unhiding
 * primitives. The marker-to-object map it fills is what all the query methods read. Derived
 * classes supply the primitives, the links in both directions, the marker type and the position
 * offset.
 */
namespace Tekla.Reviewer.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Tekla.BIM.Toolkit;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.ObservableCollections;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Models;

    /// <summary>
    /// Marks in the 3D view each visible object that has primitives linked to it (notes,
    /// documents...) with a marker showing how many; hidden primitives are not counted and an
    /// object whose primitives are all hidden has no marker. Derived classes name the primitives,
    /// the links and the marker style.
    /// </summary>
    public abstract class PrimitiveIndicators<TPrimitive> : BindingSource, IPrimitiveIndicators<TPrimitive>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The offset given to each marker's count text.
        /// </summary>
        private static readonly Vector2 TextOffset = new Vector2(-18, -5);
        /// <summary>
        /// Maps each marker now in the workspace to the object it stands on; every update empties
        /// and refills it.
        /// </summary>
        private readonly Dictionary<IMarkup, ReferenceObject> objects = new Dictionary<IMarkup, ReferenceObject>();
        /// <summary>
        /// The primitives the user has hidden; they count toward no marker and are left out of
        /// every query.
        /// </summary>
        private readonly HashSet<TPrimitive> hidden = new HashSet<TPrimitive>();
        private bool enabled;
        /// <summary>
        /// Re-entry guard: an update requested while one is already running is dropped.
        /// </summary>
        private bool updating;

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { protected get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { protected get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(ModelRelocation))]
        public ModelRelocation ModelRelocation { private get; set; }

        public event EventHandler Changed;

        public event EventHandler<CollectionModifiedEventArgs<TPrimitive>> HiddenCollectionChanged;

        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged("IsEnabled");
                    UpdateIndicators();
                }
            }
        }

        public void OnImportsSatisfied()
        {
            // Parts loading or being removed, link changes and model relocation can all move or
            // change markers, so each one rebuilds them all.
            ModelParts.Ready += (s, e) => UpdateIndicators();
            ModelParts.Removed += (s, e) => UpdateIndicators();
            ProjectData.Links.Changed += (s, e) => UpdateIndicators();
            ModelRelocation.Relocated += (s, e) => UpdateIndicators();
            Workspace.Changed += (s, e) =>
            {
                // Only changes in object visibility rebuild the markers; state changes of markers
                // are passed on through Changed without a rebuild.
                var states = e as VisualStateChangedEventArgs<ReferenceObject>;
                if (states != null && (states.Hidden.Any() || states.Visible.Any()))
                    UpdateIndicators();
                else if (e is VisualStateChangedEventArgs<IMarkup>)
                    Changed.Raise(this, e);
            };
        }

        public void Hide(IEnumerable<TPrimitive> primitives)
        {
            // hidden.Add returns false for primitives that are already hidden, so only newly
            // hidden ones are reported, and nothing happens if there are none. ToArray is what
            // makes the adds actually run.
            var added = primitives.Where(hidden.Add).ToArray();
            if (added.Length > 0)
                HiddenChanged(added, null);
        }

        public void Unhide(IEnumerable<TPrimitive> primitives)
        {
            // As in Hide, only primitives that really left the set are reported.
            var removed = primitives.Where(hidden.Remove).ToArray();
            if (removed.Length > 0)
                HiddenChanged(null, removed);
        }

        public bool IsHidden(TPrimitive primitive)
        {
            return hidden.Contains(primitive);
        }

        /// <summary>
        /// The shown primitives of the objects the markers stand on.
        /// </summary>
        public IEnumerable<TPrimitive> GetPrimitives(IEnumerable<IMarkup> markups)
        {
            ReferenceObject referenceObject;
            // Skips null markers and markers not made by this instance; a primitive linked to
            // several of the objects appears once. The list is built at call time.
            return markups.Where(m => m != null && objects.TryGetValue(m, out referenceObject))
                .SelectMany(m => GetShownPrimitives(objects[m]))
                .Distinct()
                .ToList();
        }

        public bool HasIndicator(TPrimitive primitive)
        {
            // True when at least one object linked to the primitive currently carries a marker.
            return GetMarkups(primitive).Any();
        }

        public bool IsSelected(TPrimitive primitive)
        {
            return GetMarkups(primitive).Any(m => Workspace.Markups.IsSelected(m));
        }

        public bool IsHighlighted(TPrimitive primitive)
        {
            return GetMarkups(primitive).Any(m => Workspace.Markups.IsHighlighted(m));
        }

        public IEnumerator<TPrimitive> GetEnumerator()
        {
            // Lists the shown primitives of all marked objects, each once; the list is copied so a
            // later update cannot change an enumeration in progress.
            return objects.Values.SelectMany(GetShownPrimitives).Distinct().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Draws the markers again from the current links, objects and hidden primitives.
        /// </summary>
        public void UpdateIndicators()
        {
            if (updating)
                return;

            updating = true;
            try
            {
                // All old markers are removed first, so a disabled indicator or a missing active
                // project leaves the view with none.
                Workspace.Markups.Remove(objects.Keys.ToList());
                objects.Clear();
                if (IsEnabled && ProjectData.ActiveProject != null)
                {
                    var shown = new HashSet<ReferenceObject>(Workspace.Objects.Visible);
                    // Objects linked to any shown primitive, each once; only those visible now can
                    // get a marker.
                    var linked = GetAllPrimitives().Where(p => !IsHidden(p)).SelectMany(GetAssociatedReferenceObjects).Distinct();
                    foreach (var referenceObject in linked.Where(shown.Contains).ToList())
                    {
                        AxisAlignedBox3 box;
                        // The count is worked out per object from its shown primitives, so a
                        // marker shows how many are linked to that object, not the total. Example:
                        // an object linked to three notes, one of them hidden, shows 2. Objects
                        // without a bounding box get no marker.
                        int count = GetShownPrimitives(referenceObject).Count();
                        if (count > 0 && Workspace.Objects.GetBoundingBox(referenceObject, out box))
                            objects.Add(Workspace.Markups.Add(GetMarkupEntityType(), CreateMarkup(box.Center + GetPositionOffset(), count)), referenceObject);
                    }
                }
            }
            finally
            {
                // Cleared in finally so that an exception does not block all later updates;
                // Changed is raised only after the guard is cleared.
                updating = false;
            }

            Changed.Raise(this);
        }

        protected abstract IEnumerable<TPrimitive> GetAllPrimitives();

        protected abstract IEnumerable<TPrimitive> GetAssociatedPrimitives(ReferenceObject referenceObject);

        protected abstract IEnumerable<ReferenceObject> GetAssociatedReferenceObjects(TPrimitive primitive);

        protected abstract MarkupEntityType GetMarkupEntityType();

        protected abstract Vector3 GetPositionOffset();

        private static MarkupEntity CreateMarkup(Vector3 center, int count)
        {
            // The count text sits at the marker's position, shifted by TextOffset.
            var position = new PositionVector(center);
            var markup = new MarkupEntityMultiMaterial(position);
            markup.AddMarkupText(position, TextOffset, count.ToString());
            return markup;
        }

        private IEnumerable<TPrimitive> GetShownPrimitives(ReferenceObject referenceObject)
        {
            return GetAssociatedPrimitives(referenceObject).Where(p => !IsHidden(p));
        }

        private IEnumerable<IMarkup> GetMarkups(TPrimitive primitive)
        {
            // Finds the markers standing on objects the primitive is linked to.
            var linked = new HashSet<ReferenceObject>(GetAssociatedReferenceObjects(primitive));
            return objects.Where(p => linked.Contains(p.Value)).Select(p => p.Key);
        }

        private void HiddenChanged(TPrimitive[] added, TPrimitive[] removed)
        {
            // Listeners hear about the hidden change before the markers are redrawn.
            RaisePropertyChanged("HiddenPrimitives");
            HiddenCollectionChanged.Raise(this, new CollectionModifiedEventArgs<TPrimitive>(added, removed));
            UpdateIndicators();
        }
    }
}
