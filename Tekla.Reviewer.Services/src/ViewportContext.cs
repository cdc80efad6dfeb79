/*
 * Keeps the selection, highlight, visibility and display-style state of a 3D viewport in step with
 * the model renderer. When ViewportContent reports a model added, updated or removed, the context
 * builds, refreshes or drops SelectableEntity wrappers indexed by reference object id and by
 * identifier. Four observable sets (visible entities, markups, selected items, highlighted items)
 * hold the state callers change. Their CollectionChanged handlers turn each change into flags on
 * the wrappers and into Content.Model calls that set object states, attach or detach markup
 * entities and mark clipping planes. Selecting or highlighting a markup also pulls its linked
 * entities into the same set, so the handlers re-enter one another as they modify the sets. Camera
 * and projection settings are forwarded to an interactor camera built over the same model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;

using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Manager;
using Tekla.ModelSharingFoundation.Data.Primitives;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Interactor;
using Tekla.ModelSharingFoundation.ReferenceModelAttributes;

using Tekla.Reviewer.ViewModel.Issues;

using Tekla.WPF;

namespace Tekla.Reviewer.Services
{
    /// <summary>
    /// Implements the viewport context and both lookup indexes over one shared group of
    /// dictionaries, so each lookup reads the state that the model and set handlers maintain.
    /// </summary>
    public class ViewportContext: IViewportContext, ISelectableEntityIndex, ISelectableMarkupIndex
    {
        #region Private fields

        /// <summary>
        /// Display style of visible entities. The VisualStyle setter admits only ShadedSolid,
        /// Wireframe and ShadedTransparent, but the field starts at the enum's default value, and
        /// GetObjectState treats any other value as hidden.
        /// </summary>
        private ReferenceObjectState _visualState;
        private ViewProjectionType _viewProjectionType = ViewProjectionType.Perspective;
        /// <summary>
        /// Style for entities that are not visible; only Hidden or Ghosted pass the HiddenStyle
        /// setter.
        /// </summary>
        private ReferenceObjectState _hiddenState = ReferenceObjectState.Hidden;

        /// <summary>
        /// These are the sets callers mutate. The constructor hooks one handler to each, and those
        /// handlers drive the renderer updates.
        /// </summary>
        private readonly ObservableSet<ISelectableMarkup> _markups = new ObservableSet<ISelectableMarkup>();
        private readonly ObservableSet<ISelectableEntity> _visibleEntities = new ObservableSet<ISelectableEntity>();
        private readonly ObservableSet<ISelectableItem> _selectedItems = new ObservableSet<ISelectableItem>();
        private readonly ObservableSet<ISelectableItem> _highlightedItems = new ObservableSet<ISelectableItem>();

        /// <summary>
        /// Holds one entity per identifier; when several reference objects share an identifier, it
        /// holds the last one added.
        /// </summary>
        private readonly Dictionary<string, SelectableEntity> _selectableEntitiesByIdentifier = new Dictionary<string, SelectableEntity>();
        /// <summary>
        /// Has entries only for identifiers shared by two or more entities, and lists all of them
        /// in the order they were added.
        /// </summary>
        private readonly Dictionary<string, IList<SelectableEntity>> _multiSelectableEntitiesByIdentifier = new Dictionary<string, IList<SelectableEntity>>();

        /// <summary>
        /// Master index of every entity across all loaded models; Entities, the sorted view and the
        /// Reset handling all enumerate it.
        /// </summary>
        private readonly Dictionary<ReferenceObjectId, SelectableEntity> _entitiesByRefObjId = new Dictionary<ReferenceObjectId, SelectableEntity>();
        /// <summary>
        /// Lazy sorted copy of the master index; null means stale, and the list is rebuilt on the
        /// next read of EntitiesSortedByIdentifier.
        /// </summary>
        private List<SelectableEntity> _entitiesSortedByIdentifier;

        /// <summary>
        /// Markups that are currently visible, keyed by their DataObject. MarkupStateChanged adds
        /// and removes entries, so the markup lookups find only visible markups.
        /// </summary>
        private readonly Dictionary<object, SelectableMarkup> _selectableMarkups = new Dictionary<object, SelectableMarkup>();
        #endregion

        #region Construction and Destruction

        public ViewportContext(ViewportContent content)
        {
            if (content == null)
                throw new ArgumentNullException("content");

            Content = content;

            // Entities are only ever built in CreateContext, so the context learns of models
            // solely through these events.
            Content.ModelAdded += CreateContext;
            Content.ModelUpdated += UpdateContext;
            Content.ModelRemoved += RemoveContext;

            // The interactor camera must exist before the Camera setter below runs, because that
            // setter forwards to it.
            InteractorCamera = new SmoothTransitionCamera(Content.Model);
            // The projection is already Perspective, so this assignment raises no projection
            // change; it only pushes the initial camera to the interactor camera.
            Camera = new ViewportCamera { ProjectionType = ViewProjectionType.Perspective };

            // Handlers are attached last, so the set changes they react to can already rely on
            // Content and the camera.
            _markups.CollectionChanged += MarkupsChanged;
            _visibleEntities.CollectionChanged += VisibleEntitiesChanged;
            _selectedItems.CollectionChanged += SelectedItemsChanged;
            _highlightedItems.CollectionChanged += HighlightedItemsChanged;
        }

        /// <summary>
        /// Reverses the constructor's model subscriptions and releases the interactor camera; the
        /// collection handlers stay attached to the context's own sets.
        /// </summary>
        public void Dispose()
        {
            Content.ModelAdded -= CreateContext;
            Content.ModelUpdated -= UpdateContext;
            Content.ModelRemoved -= RemoveContext;

            InteractorCamera.Dispose();
        }

        /// <summary>
        /// Wraps each reference object of a newly added model in a SelectableEntity, indexes it,
        /// and finally makes all of the new entities visible in one batch.
        /// </summary>
        private void CreateContext(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            var visibleEntities = new HashSet<SelectableEntity>();

            foreach (var refObj in modelInfo.ReferenceModel.ReferenceObjects)
            {
                var selectableEntity = new SelectableEntity(refObj, modelInfo);

                visibleEntities.Add(selectableEntity);
                // Dictionary.Add throws ArgumentException if a reference object id is already
                // indexed, for example when the same model is added twice.
                _entitiesByRefObjId.Add(refObj.ReferenceObjectId, selectableEntity);

                SelectableEntity existingEntity;
                // Example: if the identifier already maps to entity A when B arrives, this creates
                // the list [A, B]. A third entity C with the same identifier is appended to give
                // [A, B, C], and the single-entry map ends up pointing at C.
                if (_selectableEntitiesByIdentifier.TryGetValue(selectableEntity.Identifier, out existingEntity))
                {
                    IList<SelectableEntity> multiSelectableEntities;

                    // Multiple entities associated with this identifier (not ideal).
                    if (_multiSelectableEntitiesByIdentifier.TryGetValue(selectableEntity.Identifier, out multiSelectableEntities))
                    {
                        // Add entity to multi-collection.
                        multiSelectableEntities.Add(selectableEntity);
                    }
                    else
                    {
                        // New multi-collection with old and new entity.
                        _multiSelectableEntitiesByIdentifier[selectableEntity.Identifier] = new List<SelectableEntity> { existingEntity, selectableEntity };
                    }
                }

                // Update dictionary with most recent entity.
                _selectableEntitiesByIdentifier[selectableEntity.Identifier] = selectableEntity;
            }

            // The master index grew, so the sorted cache must be rebuilt.
            _entitiesSortedByIdentifier = null;

            // Adding all new entities at once lets VisibleEntitiesChanged set their visible state
            // and prune the selections in one pass.
            VisibleEntities.UnionWith(visibleEntities);
        }       

        /// <summary>
        /// Refreshes the bounding boxes of the model's existing entities. It neither adds nor
        /// removes entities, so reference objects that newly appear are not indexed here.
        /// </summary>
        private void UpdateContext(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            IEnumerable<SelectableEntity> existingEntities = modelInfo.ReferenceModel.ReferenceObjects
                .Select(GetSelectableEntity)
                .OfType<SelectableEntity>();

            foreach (SelectableEntity entity in existingEntities) {
                     entity.UpdatePositionBoundingBox();
            }
        }

        /// <summary>
        /// Drops every entity of a removed model from all indexes and from the visible, selected
        /// and highlighted sets.
        /// </summary>
        private void RemoveContext(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            List<ISelectableEntity> existingEntities = modelInfo.ReferenceModel.ReferenceObjects.Select(GetSelectableEntity).ToList();

            foreach (ISelectableEntity entity in existingEntities)
            {
                // Removal is by identifier, so the single-entry and multi-entry records for that
                // identifier go away entirely, including entries from other models that share the
                // identifier.
                _selectableEntitiesByIdentifier.Remove(entity.Identifier);
                _multiSelectableEntitiesByIdentifier.Remove(entity.Identifier);
                _entitiesByRefObjId.Remove(entity.ReferenceObject.ReferenceObjectId);
            }

            _entitiesSortedByIdentifier = null;

            // Removing the entities from the sets lets the set handlers clear their flags and
            // renderer states.
            VisibleEntities.ExceptWith(existingEntities);
            SelectedItems.ExceptWith(existingEntities);
            HighlightedItems.ExceptWith(existingEntities);
        }

        public void AttachCameraObserver(IInteractorCameraObserver cameraObserver)
        {
            InteractorCamera.AttachObserver(cameraObserver);
        }

        #endregion

        #region Public Properties

        public ViewportContent Content { get; set; }
        public InteractorCamera InteractorCamera { get; private set; }

        /// <summary>
        /// Each read returns a new ViewportCamera built from the interactor camera, so changing the
        /// returned object does not move the view until it is assigned back. A null assignment is
        /// ignored.
        /// </summary>
        public ViewportCamera Camera
        {
            get { return new ViewportCamera(InteractorCamera); }
            set
            {
                if (value != null)
                {
                    // The projection is set first so ProjectionTypeChanged aligns the interactor
                    // camera before the rest of the camera is copied.
                    ViewProjectionType = value.ProjectionType;
                    InteractorCamera.SetCamera(value, false);
                }
            }
        }

        /// <summary>
        /// Setting false selects Orthogonal rather than leaving the value unchanged. IsOrthogonal
        /// mirrors this, so the two flags are always opposite.
        /// </summary>
        public bool IsPerspective
        {
            get { return ViewProjectionType == ViewProjectionType.Perspective; }
            set { ViewProjectionType = value ? ViewProjectionType.Perspective : ViewProjectionType.Orthogonal; }
        }

        public bool IsOrthogonal
        {
            get { return ViewProjectionType == ViewProjectionType.Orthogonal; }
            set { ViewProjectionType = value ? ViewProjectionType.Orthogonal : ViewProjectionType.Perspective; }
        }

        /// <summary>
        /// ProjectionTypeChanged runs only on an actual change, so assigning the same value again
        /// raises no notifications.
        /// </summary>
        protected ViewProjectionType ViewProjectionType
        {
            get { return _viewProjectionType; }
            set
            {
                if (value != _viewProjectionType)
                {
                    _viewProjectionType = value;
                    ProjectionTypeChanged();
                }
            }
        }

        public IObservableSet<ISelectableItem> SelectedItems
        {
            get { return _selectedItems; }
        }

        public IObservableSet<ISelectableItem> HighlightedItems
        {
            get { return _highlightedItems; }
        }

        /// <summary>
        /// Unordered enumeration of the master index across all models.
        /// </summary>
        public IEnumerable<ISelectableEntity> Entities
        {
            get { return _entitiesByRefObjId.Values; }
        }

        /// <summary>
        /// Sorted by Identifier with the default string comparer, which is culture-sensitive. The
        /// list stays cached until CreateContext or RemoveContext clears it.
        /// </summary>
        public IEnumerable<ISelectableEntity> EntitiesSortedByIdentifier
        {
            get
            {
                if (_entitiesSortedByIdentifier == null)
                {
                    _entitiesSortedByIdentifier = _entitiesByRefObjId.Values.OrderBy(p => p.Identifier).ToList();
                }

                return _entitiesSortedByIdentifier;
            }
        }

        public IObservableSet<ISelectableEntity> VisibleEntities
        {
            get { return _visibleEntities; }
        }

        public IObservableSet<ISelectableMarkup> Markups
        {
            get { return _markups; }
        }

        /// <summary>
        /// The three style flags are views of one VisualStyle value. Clearing IsTransparent or
        /// IsWireframe falls back to ShadedSolid, while clearing IsSolid switches to
        /// ShadedTransparent.
        /// </summary>
        public bool IsSolid
        {
            get { return VisualStyle == ReferenceObjectState.ShadedSolid; }
            set { VisualStyle = value ? ReferenceObjectState.ShadedSolid : ReferenceObjectState.ShadedTransparent; }
        }

        public bool IsTransparent
        {
            get { return VisualStyle == ReferenceObjectState.ShadedTransparent; }
            set { VisualStyle = value ? ReferenceObjectState.ShadedTransparent : ReferenceObjectState.ShadedSolid; }
        }

        public bool IsWireframe
        {
            get { return VisualStyle == ReferenceObjectState.Wireframe; }
            set { VisualStyle = value ? ReferenceObjectState.Wireframe : ReferenceObjectState.ShadedSolid; }
        }

        /// <summary>
        /// IsGhost and IsHidden are opposite views of HiddenStyle; clearing one selects the other.
        /// </summary>
        public bool IsGhost
        {
            get { return HiddenStyle == ReferenceObjectState.Ghosted; }
            set { HiddenStyle = value ? ReferenceObjectState.Ghosted : ReferenceObjectState.Hidden; }
        }

        public bool IsHidden
        {
            get { return HiddenStyle == ReferenceObjectState.Hidden; }
            set { HiddenStyle = value ? ReferenceObjectState.Hidden : ReferenceObjectState.Ghosted; }
        }

        /// <summary>
        /// An unchanged value returns before validation. Any new value other than the three shaded
        /// or wireframe states throws ArgumentException, because GetObjectState can only combine
        /// those three with selection and highlight.
        /// </summary>
        protected ReferenceObjectState VisualStyle
        {
            get { return _visualState; }
            set
            {
                if (value != _visualState)
                {
                    switch (value)
                    {                        
                        case ReferenceObjectState.ShadedSolid:
                        case ReferenceObjectState.Wireframe:
                        case ReferenceObjectState.ShadedTransparent:
                            _visualState = value;
                            VisualStyleChanged();
                            break;
                        default:
                            throw new ArgumentException("Invalid object state.");
                    }
                }
            }
        }

        /// <summary>
        /// Only Hidden and Ghosted are accepted as the look of invisible entities, and a change
        /// reapplies the style to every entity that is currently invisible.
        /// </summary>
        protected ReferenceObjectState HiddenStyle
        {
            get { return _hiddenState; }
            set
            {
                if (value != _hiddenState)
                {
                    switch (value)
                    {
                        case ReferenceObjectState.Hidden:
                        case ReferenceObjectState.Ghosted:
                            _hiddenState = value;
                            HiddenStyleChanged();
                            break;
                        default:
                            throw new ArgumentException("Invalid object style.");
                    }
                }
            }
        }
        #endregion

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        
        #region Event Invokation
        
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, propertyName);
        }
        #endregion

        #region Virtual handling

        /// <summary>
        /// Keeps the interactor camera's projection in sync, writing it only when it differs. Both
        /// bool properties are notified because they share one backing value.
        /// </summary>
        protected virtual void ProjectionTypeChanged()
        {
            if (ViewProjectionType != InteractorCamera.ProjectionType)
            {
                InteractorCamera.ProjectionType = ViewProjectionType;
            }

            RaisePropertyChanged("IsPerspective");
            RaisePropertyChanged("IsOrthogonal");
        }

        /// <summary>
        /// Null and empty identifiers both throw ArgumentNullException. For a shared identifier
        /// this returns only the last entity added; GetSelectableEntities returns all of them.
        /// </summary>
        public virtual ISelectableEntity GetSelectableEntity(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentNullException("identifier");

            return _selectableEntitiesByIdentifier.GetValueOrDefault(identifier);
        }

        /// <summary>
        /// Returns the full list for an identifier held by several entities, and otherwise a new
        /// one-element list taken from the single-entry map.
        /// </summary>
        public virtual IEnumerable<ISelectableEntity> GetSelectableEntities(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentNullException("identifier");

            if (_multiSelectableEntitiesByIdentifier.ContainsKey(identifier))
            {
                return _multiSelectableEntitiesByIdentifier.GetValueOrDefault(identifier);
            }

            return new List<SelectableEntity> { _selectableEntitiesByIdentifier.GetValueOrDefault(identifier) };
        }

        /// <summary>
        /// Looks up by reference object id, so it finds the entity even when its identifier is
        /// shared.
        /// </summary>
        public virtual ISelectableEntity GetSelectableEntity(ReferenceObject referenceObject)
        {
            if (referenceObject == null)
                throw new ArgumentNullException("referenceObject");

            return _entitiesByRefObjId.GetValueOrDefault(referenceObject.ReferenceObjectId);
        }

        /// <summary>
        /// Linear scan comparing CurrentMarkupEntity with ==. It covers only markups that are
        /// currently visible, because hidden ones are not in _selectableMarkups.
        /// </summary>
        public virtual ISelectableMarkup GetSelectableMarkup(MarkupEntity markup)
        {
            if (markup == null)
                throw new ArgumentNullException("markup");

            return _selectableMarkups.Values.FirstOrDefault(item => item.CurrentMarkupEntity == markup);
        }

        /// <summary>
        /// Looks up by the markup's DataObject, so a markup that has been hidden is not found.
        /// </summary>
        public virtual ISelectableMarkup GetSelectableMarkup(object dataObject)
        {
            if (dataObject == null)
                throw new ArgumentNullException("dataObject");

            return _selectableMarkups.GetValueOrDefault(dataObject);
        }
        #endregion

        #region Updating Content State
        
        /// <summary>
        /// Order matters here. Markup states are updated first, which also registers or unregisters
        /// markups, and only then are the selections trimmed.
        /// </summary>
        protected virtual void MarkupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Markups");

            UpdateMarkupStates(sender, e);

            // Anything in the selected or highlighted sets that is neither a visible entity nor a
            // markup is removed here, including other item kinds such as selected clipping planes.
            var allowedItems = VisibleEntities.ToHashSet<ISelectableItem>();
            allowedItems.UnionWith(Markups);

            // Trimming these sets re-enters SelectedItemsChanged and HighlightedItemsChanged for
            // the removed items.
            _selectedItems.IntersectWith(allowedItems);
            _highlightedItems.IntersectWith(allowedItems);
        }

        /// <summary>
        /// Prunes the same way as MarkupsChanged, so an entity that becomes invisible also leaves
        /// the selected and highlighted sets.
        /// </summary>
        protected virtual void VisibleEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("VisibleEntities");

            UpdateObjectStates(sender, e);

            var allowedItems = VisibleEntities.ToHashSet<ISelectableItem>();
            allowedItems.UnionWith(Markups);

            _selectedItems.IntersectWith(allowedItems);
            _highlightedItems.IntersectWith(allowedItems);
        }

        /// <summary>
        /// A selection change touches entities, markups and clipping planes, while a highlight
        /// change below skips the clipping planes.
        /// </summary>
        protected virtual void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("SelectedItems");

            UpdateObjectStates(sender, e);
            UpdateMarkupStates(sender, e);
            UpdateClippingPlaneStates(sender, e);
        }

        protected virtual void HighlightedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HighlightedItems");

            UpdateObjectStates(sender, e);
            UpdateMarkupStates(sender, e);
        }

        /// <summary>
        /// Notifies all three style flags because they share one value. Applying the plain style to
        /// every visible entity also clears their IsSelected and IsHighlighted flags, because
        /// ObjectStateChanged derives all three flags from the single state.
        /// </summary>
        protected virtual void VisualStyleChanged()
        {
            RaisePropertyChanged("IsSolid");
            RaisePropertyChanged("IsTransparent");
            RaisePropertyChanged("IsWireframe");

            // Visual state is automatically applied to visible entities.
            ObjectStatesChanged(VisibleEntities.OfType<SelectableEntity>(), VisualStyle);
        }

        /// <summary>
        /// Hidden entities are picked by their IsVisible flag. Applying Hidden or Ghosted keeps
        /// that flag false, so the filtered sequence is unchanged when ObjectStatesChanged
        /// enumerates it a second time.
        /// </summary>
        protected virtual void HiddenStyleChanged()
        {
            RaisePropertyChanged("IsHidden");
            RaisePropertyChanged("IsGhost");

            // Hidden state is automatically applied to hidden entities.
            ObjectStatesChanged(_entitiesByRefObjId.Values.Where(i => !i.IsVisible), HiddenStyle);
        }

        /// <summary>
        /// Derives the entity's visible, selected and highlighted flags from one renderer state,
        /// then optionally pushes that state to the model. Example: SelectedHighlightedWireframe
        /// sets all three flags true, while Ghosted sets all three false. Pass updateView false
        /// when the caller pushes states in a batch.
        /// </summary>
        protected virtual void ObjectStateChanged(SelectableEntity selectableEntity, ReferenceObjectState objectState, bool updateView = true)
        {
            switch (objectState)
            {
                case ReferenceObjectState.Hidden:
                case ReferenceObjectState.Ghosted:
                    selectableEntity.IsVisible = false;
                    break;
                default:
                    selectableEntity.IsVisible = true;
                    break;
            }

            // Any state not listed here, including plain ShadedSolid, clears the flag.
            switch (objectState)
            {
                case ReferenceObjectState.Selected:
                case ReferenceObjectState.SelectedHighlighted:
                case ReferenceObjectState.SelectedWireframe:
                case ReferenceObjectState.SelectedHighlightedWireframe:
                case ReferenceObjectState.SelectedTransparent:
                case ReferenceObjectState.SelectedHighlightedTransparent:
                    selectableEntity.IsSelected = true;
                    break;
                default:
                    selectableEntity.IsSelected = false;
                    break;
            }

            switch (objectState)
            {
                case ReferenceObjectState.Highlighted:
                case ReferenceObjectState.SelectedHighlighted:
                case ReferenceObjectState.HighlightedWireframe:
                case ReferenceObjectState.SelectedHighlightedWireframe:
                case ReferenceObjectState.HighlightedTransparent:
                case ReferenceObjectState.SelectedHighlightedTransparent:
                    selectableEntity.IsHighlighted = true;
                    break;
                default:
                    selectableEntity.IsHighlighted = false;
                    break;
            }

            if (updateView)
            {
                Content.Model.SetReferenceObjectState(selectableEntity.ReferenceObject, objectState);
            }
        }

        /// <summary>
        /// Updates the flags one by one without touching the view, then sends all reference objects
        /// to the model in a single call. The sequence is enumerated twice, so callers pass
        /// sequences whose contents the flag changes do not alter.
        /// </summary>
        protected virtual void ObjectStatesChanged(IEnumerable<SelectableEntity> selectableEntities, ReferenceObjectState objectState)
        {
            foreach (var entity in selectableEntities)
            {
                ObjectStateChanged(entity, objectState, false);
            }
            
            Content.Model.SetReferenceObjectStates(selectableEntities.Select(e => e.ReferenceObject), objectState);
        }

        /// <summary>
        /// Sets a markup's flags and keeps _selectableMarkups in step with visibility. It also
        /// makes the renderer show one of the markup's two entities, with a state that matches the
        /// flags.
        /// </summary>
        protected virtual void MarkupStateChanged(SelectableMarkup selectableMarkup, bool visible, bool selected = false, bool highlighted = false)
        {
            selectableMarkup.IsVisible = visible;
            selectableMarkup.IsSelected = selected;
            selectableMarkup.IsHighlighted = highlighted;

            if (visible)
            {
                // The first markup registered for a DataObject keeps the slot; a later markup with
                // the same DataObject is not stored.
                if (!_selectableMarkups.ContainsKey(selectableMarkup.DataObject))
                {
                    _selectableMarkups.Add(selectableMarkup.DataObject, selectableMarkup);
                }
            }
            else
            {
                _selectableMarkups.Remove(selectableMarkup.DataObject);

                // Removing a hidden markup from the selected and highlighted sets re-enters their
                // handlers. Those call back here with visible already false, so the markup stays
                // hidden.
                SelectedItems.Remove(selectableMarkup);
                HighlightedItems.Remove(selectableMarkup);
            }

            if (selectableMarkup.IsVisible)
            {
                // Picks the entity to show: the selected variant when the markup is selected and
                // has one, otherwise the normal one, and the other becomes the one to detach.
                // Example: a selected markup with a selected variant shows MarkupEntitySelected
                // and detaches MarkupEntity. A selected markup without one shows MarkupEntity and
                // has nothing to detach.
                var entity = selectableMarkup.IsSelected && selectableMarkup.MarkupEntitySelected != null ? selectableMarkup.MarkupEntitySelected : selectableMarkup.MarkupEntity;
                var detachEntity = entity == selectableMarkup.MarkupEntity ? selectableMarkup.MarkupEntitySelected : selectableMarkup.MarkupEntity;

                // When both variants are the same object, nothing may be detached, or the shown
                // entity would disappear.
                if (detachEntity == entity)
                {
                    detachEntity = null;
                }

                // Attach and detach are guarded by Contains, so repeated calls with the same flags
                // neither attach an entity twice nor detach one that is absent.
                if (!Content.Model.GetMarkupEntityCollection(selectableMarkup.MarkupEntityType).Contains(entity))
                {
                    Content.Model.AttachMarkupEntity(selectableMarkup.MarkupEntityType, entity, false);
                }

                if (detachEntity != null && Content.Model.GetMarkupEntityCollection(selectableMarkup.MarkupEntityType).Contains(detachEntity))
                {
                    Content.Model.DetachMarkupEntity(selectableMarkup.MarkupEntityType, detachEntity, false);
                }

                // Highlight wins over selection, so a markup that is both selected and highlighted
                // is drawn Highlighted.
                if (selectableMarkup.IsHighlighted)
                {
                    Content.Model.SetMarkupState(entity, MarkupEntityState.Highlighted);
                }
                else if (selectableMarkup.IsSelected)
                {
                    Content.Model.SetMarkupState(entity, MarkupEntityState.Selected);
                }
                else
                {
                    Content.Model.SetMarkupState(entity, MarkupEntityState.NormalDefault);
                }
            }
            else
            {
                // A hidden markup has both of its variants detached.
                if (Content.Model.GetMarkupEntityCollection(selectableMarkup.MarkupEntityType).Contains(selectableMarkup.MarkupEntity))
                {
                    Content.Model.DetachMarkupEntity(selectableMarkup.MarkupEntityType, selectableMarkup.MarkupEntity, false);
                }

                if (selectableMarkup.MarkupEntitySelected != null && Content.Model.GetMarkupEntityCollection(selectableMarkup.MarkupEntityType).Contains(selectableMarkup.MarkupEntitySelected))
                {
                    Content.Model.DetachMarkupEntity(selectableMarkup.MarkupEntityType, selectableMarkup.MarkupEntitySelected, false);
                }
            }
        }

        /// <summary>
        /// Recomputes every registered dynamic clipping plane from scratch: a plane is Selected
        /// when SelectedItems holds a SelectableClippingPlane wrapping it, and NotSelected
        /// otherwise.
        /// </summary>
        protected virtual void ClippingPlaneStateChanged()
        {
            // Set state of registered dynamic clipping planes.
            foreach (var entity in Content.Model.DynamicClippingPlanes)
            {
                var selectedPlanes = SelectedItems.OfType<SelectableClippingPlane>().Select(s => s.DynamicClippingPlane);
                if (selectedPlanes.Contains(entity))
                {
                    Content.Model.SetDynamicClippingPlaneState(entity, DynamicClippingPlaneState.Selected);
                }
                else
                {
                    Content.Model.SetDynamicClippingPlaneState(entity, DynamicClippingPlaneState.NotSelected);
                }
            }
        }

        private ReferenceObjectState GetCachedObjectState(ISelectableItem selectableEntity)
        {
            return GetObjectState(selectableEntity.IsVisible, selectableEntity.IsSelected, selectableEntity.IsHighlighted);
        }

        /// <summary>
        /// Maps visibility, selection and highlight to a renderer state under the current
        /// VisualStyle, testing selected-and-highlighted first. Example: visible, selected and not
        /// highlighted under Wireframe gives SelectedWireframe. Invisible items get HiddenStyle
        /// whatever their other flags are.
        /// </summary>
        private ReferenceObjectState GetObjectState(bool visible, bool selected, bool highlighted)
        {
            if (visible)
            {
                switch (VisualStyle)
                {
                    case ReferenceObjectState.ShadedSolid:
                        if (selected && highlighted)
                        {
                            return ReferenceObjectState.SelectedHighlighted;
                        }
                        if (selected)
                        {
                            return ReferenceObjectState.Selected;
                        }
                        if (highlighted)
                        {
                            return ReferenceObjectState.Highlighted;
                        }
                        return ReferenceObjectState.ShadedSolid;

                    case ReferenceObjectState.ShadedTransparent:
                        if (selected && highlighted)
                        {
                            return ReferenceObjectState.SelectedHighlightedTransparent;
                        }
                        if (selected)
                        {
                            return ReferenceObjectState.SelectedTransparent;
                        }
                        if (highlighted)
                        {
                            return ReferenceObjectState.HighlightedTransparent;
                        }
                        return ReferenceObjectState.ShadedTransparent;

                    case ReferenceObjectState.Wireframe:
                        if (selected && highlighted)
                        {
                            return ReferenceObjectState.SelectedHighlightedWireframe;
                        }
                        if (selected)
                        {
                            return ReferenceObjectState.SelectedWireframe;
                        }
                        if (highlighted)
                        {
                            return ReferenceObjectState.HighlightedWireframe;
                        }
                        return ReferenceObjectState.Wireframe;
                }
            }
            // A VisualStyle outside the three cases also falls through to this line, so visible
            // items then get HiddenStyle too.
            return HiddenStyle;
        }

        /// <summary>
        /// Turns a change of one observable set into entity states. Only the dimension the sender
        /// stands for changes; the other two come from each entity's current flags.
        /// </summary>
        private void UpdateObjectStates(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item lists, so the whole master index is recomputed.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Update enabled state of visible entities.
                if (sender == VisibleEntities)
                {
                    // Created hash set for all entities and remove visible entities, leaving hidden entities.
                    var hidden = _entitiesByRefObjId.Values.ToHashSet();
                    // Hidden entities get HiddenStyle and visible ones get the plain VisualStyle,
                    // which also clears their selection and highlight flags.
                    var visible = VisibleEntities.OfType<SelectableEntity>().ToHashSet();
                    hidden.ExceptWith(visible);

                    // Update state of hidden entities.
                    ObjectStatesChanged(hidden, GetObjectState(false, false, false));
                    ObjectStatesChanged(visible, GetObjectState(true, false, false));
                }
                // Update state of any entities visilbe with respect to selected state.
                else
                {
                    // Groups changed entities by their new state so that each state is sent to the
                    // model in one call. Example: clearing HighlightedItems for a visible,
                    // selected, highlighted entity under ShadedSolid gives the new state Selected
                    // against the old SelectedHighlighted, so the entity goes into the Selected
                    // group.
                    var statedEntities = new Dictionary<ReferenceObjectState, List<SelectableEntity>>();
                    foreach (var entity in _entitiesByRefObjId.Values)
                    {
                        var newState = GetObjectState(sender == VisibleEntities ? VisibleEntities.Contains(entity) : entity.IsVisible, sender == SelectedItems ? SelectedItems.Contains(entity) : entity.IsSelected, sender == HighlightedItems ? HighlightedItems.Contains(entity) : entity.IsHighlighted);
                        var oldState = GetObjectState(entity.IsVisible, entity.IsSelected, entity.IsHighlighted);

                        // Entities whose state does not change are left out, so the renderer gets
                        // no calls for them.
                        if (newState != oldState)
                        {
                            statedEntities.GetOrAdd(newState).Add(entity);
                        }
                    }

                    foreach (var state in statedEntities.Keys)
                    {
                        ObjectStatesChanged(statedEntities[state], state);
                    }
                }
            }
            else
            {
                // Removed items lose the sender's flag and new items gain it. Old items are
                // handled first, so in a Replace the new items end with the sender's flag set.
                // OfType skips markups and other item kinds.
                if (e.OldItems != null)
                {
                    foreach (var selectableEntity in e.OldItems.OfType<SelectableEntity>())
                    {
                        var objectState = GetObjectState(
                            sender != VisibleEntities && selectableEntity.IsVisible,
                            sender != SelectedItems && selectableEntity.IsSelected,
                            sender != HighlightedItems && selectableEntity.IsHighlighted);

                        ObjectStateChanged(selectableEntity, objectState);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (var selectableEntity in e.NewItems.OfType<SelectableEntity>())
                    {
                        // Example: a visible, non-highlighted entity added to SelectedItems under
                        // ShadedTransparent becomes SelectedTransparent.
                        var objectState = GetObjectState(
                            sender == VisibleEntities || selectableEntity.IsVisible,
                            sender == SelectedItems || selectableEntity.IsSelected,
                            sender == HighlightedItems || selectableEntity.IsHighlighted);

                        ObjectStateChanged(selectableEntity, objectState);
                    }
                }
            }
        }

        /// <summary>
        /// Updates markup flags and renderer entities for a set change, and passes a markup's
        /// selection and highlight on to the entities it links to. The collected entities are added
        /// to the sets at the end, which re-enters the set handlers.
        /// </summary>
        private void UpdateMarkupStates(object sender, NotifyCollectionChangedEventArgs e)
        {
            var selectedEntites = new HashSet<ISelectableItem>();
            var highlightedEntities = new HashSet<ISelectableItem>();

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var selectableMarkup in Markups.OfType<SelectableMarkup>())
                {
                    // Every markup iterated here is in Markups, so this is always true on a Reset.
                    var markup = Markups.Contains(selectableMarkup);
                    var selected = SelectedItems.Contains(selectableMarkup);
                    var highlighted = HighlightedItems.Contains(selectableMarkup);

                    if (selectableMarkup.IsHighlighted != highlighted || selectableMarkup.IsSelected != selected || selectableMarkup.IsVisible != markup)
                    {
                        MarkupStateChanged(selectableMarkup, markup, selected, highlighted);
                    }

                    // On a Reset, only selected or highlighted markups contribute linked entities;
                    // deselected markups do not remove theirs.
                    var linkedEntities = GetLinkedEntities(selectableMarkup);
                    if (sender == SelectedItems && selectableMarkup.IsSelected)
                    {
                        selectedEntites.UnionWith(linkedEntities);
                    }

                    if (sender == HighlightedItems && selectableMarkup.IsHighlighted)
                    {
                        highlightedEntities.UnionWith(linkedEntities);
                    }
                }
                
                if (sender == Markups)
                {
                    // Hides markups that are still registered but no longer in Markups. ToArray is
                    // needed because MarkupStateChanged removes entries from _selectableMarkups
                    // while this loop runs.
                    foreach (var change in _selectableMarkups.Values.Except(Markups.OfType<SelectableMarkup>()).ToArray())
                    {
                        MarkupStateChanged(change, false, false, false);
                    }
                }
            }
            else
            {
                if (e.NewItems != null)
                {
                    foreach (var selectableMarkup in e.NewItems.OfType<SelectableMarkup>())
                    {
                        // New items gain the sender's flag and keep the others, so an item added
                        // to Markups becomes visible.
                        MarkupStateChanged(selectableMarkup, sender == Markups || selectableMarkup.IsVisible, sender == SelectedItems || selectableMarkup.IsSelected, sender == HighlightedItems || selectableMarkup.IsHighlighted);

                        var linkedEntities = GetLinkedEntities(selectableMarkup);
                        if (sender == SelectedItems && selectableMarkup.IsSelected)
                        {
                            selectedEntites.UnionWith(linkedEntities);
                        }

                        if (sender == HighlightedItems && selectableMarkup.IsHighlighted)
                        {
                            highlightedEntities.UnionWith(linkedEntities);
                        }
                    }
                }
                if (e.OldItems != null)
                {
                    var removedSelectableEntites = new HashSet<ISelectableItem>();
                    var removedHighlightedEntities = new HashSet<ISelectableItem>();

                    foreach (var selectableMarkup in e.OldItems.OfType<SelectableMarkup>())
                    {
                        // Removed items lose the sender's flag, so removing a markup from Markups
                        // hides it and detaches its entities.
                        MarkupStateChanged(selectableMarkup, sender != Markups && selectableMarkup.IsVisible, sender != SelectedItems && selectableMarkup.IsSelected, sender != HighlightedItems && selectableMarkup.IsHighlighted);

                        var linkedEntities = GetLinkedEntities(selectableMarkup);
                        // When a markup leaves a set, its linked entities are removed from that
                        // set too, even if they were also selected on their own.
                        if (sender == SelectedItems)
                        {
                            removedSelectableEntites.UnionWith(linkedEntities);
                        }

                        if (sender == HighlightedItems)
                        {
                            removedHighlightedEntities.UnionWith(linkedEntities);
                        }
                    }

                    SelectedItems.ExceptWith(removedSelectableEntites);
                    HighlightedItems.ExceptWith(removedHighlightedEntities);
                }
            }

            // Adds the linked entities of newly selected or highlighted markups, which raises the
            // set handlers again for those entities.
            SelectedItems.UnionWith(selectedEntites);
            HighlightedItems.UnionWith(highlightedEntities);
        }

        /// <summary>
        /// Finds the entities a markup stands for. An issue's entities are resolved through
        /// GetSelectableEntity with unknown ones dropped, and a markup info supplies its own entity
        /// list. Any other data object links to nothing.
        /// </summary>
        private IEnumerable<ISelectableItem> GetLinkedEntities(ISelectableMarkup selectableMarkup)
        {
            var issue = selectableMarkup.DataObject as IIssueInfo;
            if (issue != null)
            { 
                return issue.Issue.Entities.Select(GetSelectableEntity).Where(e => e != null);
            }

            var markup = selectableMarkup.DataObject as IMarkupInfo;
            if (markup != null)
            {
                return markup.Entities as IEnumerable<ISelectableEntity>;
            }

            return Enumerable.Empty<ISelectableItem>();
        }

        /// <summary>
        /// The event arguments are ignored; every change recomputes all clipping plane states.
        /// </summary>
        private void UpdateClippingPlaneStates(object sender, NotifyCollectionChangedEventArgs e)
        {
            ClippingPlaneStateChanged();
        }
        #endregion
    }
}
