/*
 * Keeps four observable item sets (visible entities, markups, selected items and highlighted
 * items) in step with a 3D workspace. It also forwards camera, render-mode, clipping-plane and
 * temporary-graphics calls to that workspace. Changes to the sets are pushed into the workspace,
 * and each workspace Changed event pulls the object and markup state back into the sets; a shared
 * updating flag stops one direction from starting the other. Entities are cached per reference
 * object, and markups and temporary graphics keep maps to the workspace markups they created so
 * those can be removed again. OnImportsSatisfied must run first, since it wires every handler.
 */
namespace Tekla.Reviewer.Services
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.ComponentModel.Composition;
  using System.Linq;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.ModelSharingFoundation.GeometricModel;
  using Tekla.WPF;
  using Camera = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera;
  using ProjectionType = Tekla.BIM.UI.Wpf.Simple3DWorkspace.ProjectionType;

  /// <summary>
  /// The viewport services of the older view models, served by the 3D workspace the model view shows. Entities are
  /// the workspace objects: their selection, highlight and visibility follow the workspace both ways. Markups and
  /// temporary graphics are workspace markups, and dynamic clipping planes are workspace clip planes.
  /// </summary>
  [Export(typeof(IViewportContext))]
  [Export(typeof(ISelectableItemIndex))]
  [Export(typeof(IClippingPlanes))]
  [Export(typeof(ITemporaryGraphics))]
  internal sealed class WorkspaceViewport : IViewportContext, IClippingPlanes, ITemporaryGraphics, IPartImportsSatisfiedNotification
  {
    private readonly ObservableSet<ISelectableEntity> visible = new ObservableSet<ISelectableEntity>();
    private readonly ObservableSet<ISelectableMarkup> markups = new ObservableSet<ISelectableMarkup>();
    private readonly ObservableSet<ISelectableItem> selected = new ObservableSet<ISelectableItem>();
    private readonly ObservableSet<ISelectableItem> highlighted = new ObservableSet<ISelectableItem>();
    /// <summary>
    /// Caches one entity per reference object, so repeated lookups and pulls give the same instance
    /// and set membership stays stable.
    /// </summary>
    private readonly Dictionary<ReferenceObject, ISelectableEntity> entities = new Dictionary<ReferenceObject, ISelectableEntity>();
    /// <summary>
    /// Holds the workspace markup created for each SelectableMarkup in markups. Shown and Items
    /// translate between the two through this map.
    /// </summary>
    private readonly Dictionary<SelectableMarkup, IMarkup> shownMarkups = new Dictionary<SelectableMarkup, IMarkup>();
    /// <summary>
    /// Holds each temporary entity with the type it was added with and its workspace markup.
    /// Keeping the type lets a re-add with a different type replace the shown markup.
    /// </summary>
    private readonly Dictionary<MarkupEntity, Tuple<MarkupEntityType, IMarkup>> temporary = new Dictionary<MarkupEntity, Tuple<MarkupEntityType, IMarkup>>();
    private readonly Dictionary<DynamicClippingPlane, IClipPlane> clipPlanes = new Dictionary<DynamicClippingPlane, IClipPlane>();
    /// <summary>
    /// True while Pull or Push runs, and each returns at once when it is set. Workspace events
    /// raised by a push, and set events raised by a pull, are therefore not echoed back.
    /// </summary>
    private bool updating;

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { private get; set; }

    [Import(typeof(IModels))]
    public IModels Models { private get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Runs once the imports are set, so Workspace and Models are available here. The handlers are
    /// wired first; the first Pull then fills the sets from the workspace, and its updating flag
    /// stops the handlers from pushing that state back.
    /// </summary>
    public void OnImportsSatisfied()
    {
      // The workspace keeps a hidden list, so visibility is pushed as its complement: every
      // workspace object not among the visible entities is hidden.
      visible.CollectionChanged += (s, e) => Push(() => Workspace.Objects.ReplaceHidden(Workspace.Objects.Except(ReferenceObjects(visible))));
      // Selection and highlight go to both workspace objects and workspace markups. Markups with
      // no workspace markup are dropped by Shown.
      selected.CollectionChanged += (s, e) => Push(() =>
      {
        Workspace.Objects.ReplaceSelected(ReferenceObjects(selected));
        Workspace.Markups.ReplaceSelected(Shown(selected));
      });
      highlighted.CollectionChanged += (s, e) => Push(() =>
      {
        Workspace.Objects.ReplaceHighlighted(ReferenceObjects(highlighted));
        Workspace.Markups.ReplaceHighlighted(Shown(highlighted));
      });
      // Markups are not guarded by updating, because Pull never changes this set.
      markups.CollectionChanged += OnMarkupsChanged;
      Workspace.Changed += (s, e) => Pull();
      Pull();
    }

    /// <summary>
    /// Each get builds a new ViewportCamera from the workspace camera. To move the view, assign a
    /// camera: its values are copied into the workspace camera and Camera is raised.
    /// </summary>
    public ViewportCamera Camera
    {
      get
      {
        var camera = Workspace.Camera;
        // Any projection other than perspective is reported as orthogonal.
        return new ViewportCamera
        {
          Location = camera.Location,
          Direction = camera.Direction,
          VectorUp = camera.Up,
          ProjectionType = camera.ProjectionType == ProjectionType.Perspective ? ViewProjectionType.Perspective : ViewProjectionType.Orthogonal,
          ViewScale = camera.ViewScale,
          ViewAngle = camera.ViewAngle
        };
      }
      set
      {
        Workspace.Camera.CopyFrom(new Camera
        {
          Location = value.Location,
          Direction = value.Direction,
          Up = value.VectorUp,
          ProjectionType = value.ProjectionType == ViewProjectionType.Perspective ? ProjectionType.Perspective : ProjectionType.Orthogonal,
          ViewScale = value.ViewScale,
          ViewAngle = value.ViewAngle
        });
        PropertyChanged.Raise(() => Camera);
      }
    }

    public bool IsPerspective
    {
      get { return Workspace.Camera.ProjectionType == ProjectionType.Perspective; }
      // Setting false switches to orthogonal, so IsPerspective and IsOrthogonal always set
      // opposite projections.
      set { SetProjection(value ? ProjectionType.Perspective : ProjectionType.Orthogonal); }
    }

    public bool IsOrthogonal
    {
      get { return Workspace.Camera.ProjectionType == ProjectionType.Orthogonal; }
      set { SetProjection(value ? ProjectionType.Orthogonal : ProjectionType.Perspective); }
    }

    public bool IsSolid
    {
      // A mode counts as active when the workspace's normal-object style equals that preset's.
      get { return Workspace.PresentationStyle.NormalObjects == PresentationStyles.Solid.NormalObjects; }
      set { SetStyle(value, PresentationStyles.Solid, null); }
    }

    public bool IsTransparent
    {
      get { return Workspace.PresentationStyle.NormalObjects == PresentationStyles.Transparent.NormalObjects; }
      set { SetStyle(value, PresentationStyles.Transparent, null); }
    }

    public bool IsWireframe
    {
      get { return Workspace.PresentationStyle.NormalObjects == PresentationStyles.Wireframe.NormalObjects; }
      set { SetStyle(value, PresentationStyles.Wireframe, null); }
    }

    public bool IsGhost
    {
      get { return Workspace.PresentationStyle.HiddenObjects == ReferenceObjectState.Ghost; }
      // Passing the current style keeps the normal objects as they are and changes only how hidden
      // objects are drawn.
      set { SetStyle(value, Workspace.PresentationStyle, ReferenceObjectState.Ghost); }
    }

    public bool IsHidden
    {
      get { return Workspace.PresentationStyle.HiddenObjects == ReferenceObjectState.Hidden; }
      set { SetStyle(value, Workspace.PresentationStyle, ReferenceObjectState.Hidden); }
    }

    public IEnumerable<ISelectableEntity> Entities
    {
      // Lazy: each enumeration maps every workspace object again and fills the entity cache as it
      // goes. Objects without model info are skipped.
      get { return Workspace.Objects.Select(GetSelectableEntity).Where(i => i != null); }
    }

    public IEnumerable<ISelectableEntity> EntitiesSortedByIdentifier
    {
      get { return Entities.OrderBy(i => i.Identifier, StringComparer.Ordinal); }
    }

    public IObservableSet<ISelectableEntity> VisibleEntities
    {
      get { return visible; }
    }

    public IObservableSet<ISelectableMarkup> Markups
    {
      get { return markups; }
    }

    public IObservableSet<ISelectableItem> SelectedItems
    {
      get { return selected; }
    }

    public IObservableSet<ISelectableItem> HighlightedItems
    {
      get { return highlighted; }
    }

    public ISelectableEntity GetSelectableEntity(string identifier)
    {
      var referenceObject = Models.GetReferenceObject(identifier);
      return referenceObject == null ? null : GetSelectableEntity(referenceObject);
    }

    public ISelectableEntity GetSelectableEntity(ReferenceObject referenceObject)
    {
      ISelectableEntity entity;
      // Missing model info gives null and is not cached, so a later call for the same object tries
      // again.
      if (!entities.TryGetValue(referenceObject, out entity))
      {
        var modelInfo = Models.GetModelInfo(referenceObject);
        if (modelInfo == null)
          return null;
        entities.Add(referenceObject, entity = new SelectableEntity(referenceObject, modelInfo));
      }

      return entity;
    }

    public ISelectableMarkup GetSelectableMarkup(object dataObject)
    {
      // Data objects are compared with Equals. When several markups carry equal data objects, the
      // first match wins.
      return markups.FirstOrDefault(i => Equals(i.DataObject, dataObject));
    }

    public ISelectableMarkup GetSelectableMarkup(MarkupEntity markup)
    {
      // Matches either the normal or the highlighted markup entity, and only SelectableMarkup
      // items can match.
      return markups.OfType<SelectableMarkup>().FirstOrDefault(i => i.Markup == markup || i.HighlightedMarkup == markup);
    }

    public IEnumerable<DynamicClippingPlane> DynamicClippingPlanes
    {
      get { return clipPlanes.Keys; }
    }

    public void AddDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
    {
      // Adding a plane that is already present does nothing, so each plane has exactly one
      // workspace clip plane.
      if (!clipPlanes.ContainsKey(dynamicClippingPlane))
        clipPlanes.Add(dynamicClippingPlane, Workspace.ClipPlanes.Add(dynamicClippingPlane.Position, dynamicClippingPlane.Direction));
    }

    public void RemoveDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
    {
      IClipPlane clipPlane;
      // A plane that was never added here is ignored.
      if (clipPlanes.TryGetValue(dynamicClippingPlane, out clipPlane))
      {
        clipPlanes.Remove(dynamicClippingPlane);
        Workspace.ClipPlanes.Remove(clipPlane);
      }
    }

    public void ClearDynamicClippingPlanes()
    {
      clipPlanes.Clear();
      Workspace.ClipPlanes.Clear();
    }

    public IEnumerable<MarkupEntity> TemporaryGraphics
    {
      get { return temporary.Keys; }
    }

    public void AddTemporaryGraphics(MarkupEntity markupEntity)
    {
      // Without a type, the Annotation preset is used.
      AddTemporaryGraphics(markupEntity, PresentationStyles.Annotation);
    }

    public void AddTemporaryGraphics(MarkupEntity markupEntity, MarkupEntityType type)
    {
      Tuple<MarkupEntityType, IMarkup> shown;
      // Null is ignored, and re-adding an entity with the type it already has does nothing. With a
      // different type, the old workspace markup is removed and a new one added.
      if (markupEntity == null || temporary.TryGetValue(markupEntity, out shown) && shown.Item1 == type)
        return;

      RemoveTemporaryGraphics(markupEntity);
      temporary.Add(markupEntity, Tuple.Create(type, Workspace.Markups.Add(type, markupEntity)));
    }

    public void RemoveTemporaryGraphics(MarkupEntity markupEntity)
    {
      Tuple<MarkupEntityType, IMarkup> shown;
      if (markupEntity != null && temporary.TryGetValue(markupEntity, out shown))
      {
        temporary.Remove(markupEntity);
        Workspace.Markups.Remove(shown.Item2);
      }
    }

    public void ClearTemporaryGraphics()
    {
      // The keys are copied first because RemoveTemporaryGraphics removes entries from the
      // dictionary being walked.
      foreach (var markupEntity in temporary.Keys.ToArray())
        RemoveTemporaryGraphics(markupEntity);
    }

    private void OnMarkupsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // The event args are not used. The whole set is compared with shownMarkups, removing
      // workspace markups for items that left and adding them for items that joined. Both loops
      // walk arrays so that shownMarkups can change inside them.
      foreach (var markup in shownMarkups.Keys.Where(i => !markups.Contains(i)).ToArray())
      {
        Workspace.Markups.Remove(shownMarkups[markup]);
        shownMarkups.Remove(markup);
      }

      // Only SelectableMarkup items are shown; other ISelectableMarkup implementations stay in the
      // set without a workspace markup.
      foreach (var markup in markups.OfType<SelectableMarkup>().Where(i => !shownMarkups.ContainsKey(i)).ToArray())
        shownMarkups.Add(markup, Workspace.Markups.Add(markup.MarkupEntityType, markup.Markup));
    }

    /// <summary>
    /// Takes the selection, highlight and visibility of the workspace objects and markups into the item sets.
    /// </summary>
    private void Pull()
    {
      if (updating)
        return;

      updating = true;
      try
      {
        var objects = Workspace.Objects;
        // Objects without model info have no entity and are left out of the visible set.
        visible.IntersectUnionWith(objects.Visible.Select(GetSelectableEntity).Where(i => i != null).ToArray());
        // The selected and highlighted sets mix entities with those markups whose workspace markup
        // is selected or highlighted.
        selected.IntersectUnionWith(Items(objects.Selected, Workspace.Markups.Selected));
        highlighted.IntersectUnionWith(Items(objects.Highlighted, Workspace.Markups.Highlighted));
      }
      finally
      {
        updating = false;
      }
    }

    private void Push(Action action)
    {
      if (updating)
        return;

      updating = true;
      try
      {
        action();
      }
      finally
      {
        updating = false;
      }
    }

    /// <summary>
    /// Maps workspace objects to cached entities, and workspace markups back to their
    /// SelectableMarkup keys. Workspace markups not created by OnMarkupsChanged are not found.
    /// </summary>
    private ISelectableItem[] Items(IEnumerable<ReferenceObject> objects, IEnumerable<IMarkup> shown)
    {
      return objects.Select(GetSelectableEntity).Where(i => i != null).Cast<ISelectableItem>()
        .Concat(shownMarkups.Where(i => shown.Contains(i.Value)).Select(i => i.Key)).ToArray();
    }

    private static IEnumerable<ReferenceObject> ReferenceObjects(IEnumerable<ISelectableItem> items)
    {
      // Only entities map to reference objects; markups in the items are skipped here and handled
      // by Shown.
      return items.OfType<ISelectableEntity>().Select(i => i.ReferenceObject).ToArray();
    }

    private IEnumerable<IMarkup> Shown(IEnumerable<ISelectableItem> items)
    {
      // A markup missing from shownMarkups, meaning one not in the markups set, is skipped, so
      // selecting or highlighting it doesn't reach the workspace.
      return items.OfType<SelectableMarkup>().Where(shownMarkups.ContainsKey).Select(i => shownMarkups[i]).ToArray();
    }

    private void SetProjection(ProjectionType projectionType)
    {
      // Copies the current camera with only the projection changed, so position, direction and
      // scale are kept.
      var camera = new Camera(Workspace.Camera) { ProjectionType = projectionType };
      Workspace.Camera.CopyFrom(camera);
      PropertyChanged.Raise(() => Camera);
    }

    /// <summary>
    /// Setting a render mode applies its style: the normal objects of the given style, or the given state of the
    /// hidden objects. Clearing a mode changes nothing, since another mode is set in its place.
    /// </summary>
    private void SetStyle(bool value, IPresentationStyle style, ReferenceObjectState? hiddenObjects)
    {
      if (!value)
        return;

      // For the ghost and hidden modes, style is the current one, so NormalObjects stays as it is.
      var presentationStyle = new PresentationStyle(Workspace.PresentationStyle) { NormalObjects = style.NormalObjects };
      if (hiddenObjects.HasValue)
        presentationStyle.HiddenObjects = hiddenObjects.Value;
      Workspace.PresentationStyle.CopyFrom(presentationStyle);
      // A null property name tells listeners that every property may have changed, since one style
      // change flips several mode flags at once.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(null));
    }
  }
}
