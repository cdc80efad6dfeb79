/*
 * Keeps a count markup for each selectable entity that has associated TPrimitive items, labelled
 * with how many are attached. RebuildCache recreates every markup from the association manager
 * when associations change or models load or unload. UpdateVisibility then trims each markup to
 * primitives not in HiddenPrimitives, rebuilds markups whose count or position changed, and fills
 * the observable Items set with markups of visible entities. Changes to visible entities, hidden
 * primitives, IsEnabled and model relocation trigger UpdateVisibility, and derived classes supply
 * the per-entity counter and the markup info.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;
using Tekla.Diagnostics;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.WPF;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel
{
  [System.Diagnostics.DebuggerDisplay("Count = {_visibleMarkupItems.Count}/{_markupItems.Count}")]
  public abstract class PrimitiveMarkups<TPrimitive>
    : BindingSource, IPrimitiveMarkups<TPrimitive>, IPartImportsSatisfiedNotification
  {
    private static readonly Vector2 _textOffset = new Vector2( -18, -5 );
    private readonly MarkupEntityType _markupEntityType;
    private readonly Vector3 _positionOffset;
    /// <summary>
    /// Every markup currently built, visible or not; Items exposes only the subset held in
    /// _visibleMarkupItems.
    /// </summary>
    private readonly HashSet<ISelectableMarkup> _markupItems = new HashSet<ISelectableMarkup>();
    private readonly ObservableSet<ISelectableMarkup> _visibleMarkupItems = new ObservableSet<ISelectableMarkup>();
    /// <summary>
    /// Primitives excluded from the counts; any change to this set reruns UpdateVisibility through
    /// HiddenPrimitivesChanged.
    /// </summary>
    private readonly ObservableSet<TPrimitive> _hiddenPrimitives = new ObservableSet<TPrimitive>();
    private bool _enabled;

    protected PrimitiveMarkups( MarkupEntityType markupEntityType, Vector3 markupOffset )
    {
      _markupEntityType = markupEntityType;
      _positionOffset = markupOffset;

      _hiddenPrimitives.CollectionChanged += HiddenPrimitivesChanged;
    }

    public void OnImportsSatisfied()
    {
      // Entity visibility and relocation only change which markups show or where they sit, so they
      // update visibility; association and model changes alter the markups themselves and need a
      // full rebuild.
      ViewContext.VisibleEntities.AddCollectionChangedHandler((c, d) => UpdateVisibility());
      AssociationManager.CollectionChanged += (c, d) => RebuildCache();
      ModelList.AllLoaded += (s, e) => RebuildCache();
      ModelList.Unloaded += (s, e) => RebuildCache();
      ModelRelocation.Relocated += (s, e) => UpdateVisibility();
    }

    #region IPrimitiveMarkups<TPrimitive> Members

    public bool IsEnabled
    {
      get { return _enabled; }
      set
      {
        if ( _enabled != value )
        {
          _enabled = value;
          RaisePropertyChanged( "IsEnabled" );

          UpdateVisibility();
        }
      }
    }

    public IObservableSet<TPrimitive> HiddenPrimitives
    {
      get { return _hiddenPrimitives; }
    }

    #endregion

    #region IMarkupsSource Members

    public System.Collections.Generic.IEnumerable<ISelectableMarkup> Items
    {
      get { return _visibleMarkupItems; }
    }

    #endregion

    protected abstract System.Collections.Generic.IEnumerable<TPrimitive> GetAllPrimitives();
    protected abstract void SetSelectableEntityCounter( ISelectableEntity entity, int counter );
    protected abstract IMarkupInfo CreateMarkupInfo( ISelectableEntity primary,
      System.Collections.Generic.IEnumerable<TPrimitive> primitives, System.Collections.Generic.IEnumerable<ISelectableEntity> entities );

    private void HiddenPrimitivesChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
      RaisePropertyChanged( "HiddenPrimitives" );
      UpdateVisibility();
    }

    private System.Collections.Generic.IEnumerable<ISelectableEntity> GetAllEntities()
    {
      return ViewContext.Entities;
    }

    private void UpdateVisibility()
    {
      using ( new PerformanceTracer( "PrimitiveMarkups.UpdateVisibility" ) )
      {
        if ( IsEnabled )
        {
          var newMarkup = new HashSet<ISelectableMarkup>();
          var removedMarkup = new HashSet<ISelectableMarkup>();
          var visibleMarkup = new HashSet<ISelectableMarkup>();

          // A markup is replaced when its visible primitive count or its position differs from the
          // one it was built with; e.g. an entity with 3 primitives, 1 of them hidden, gives 2 ≠
          // 3, so a markup labelled 2 is built, and the next pass compares 2 with 2 and keeps it.
          foreach ( ISelectableMarkup markup in _markupItems )
          {
            // Markups must carry a non-null IMarkupInfo here, because its PrimaryEntity is read
            // without a check.
            IMarkupInfo markupInfo = GetMarkupInfo( markup );
            ISelectableEntity entity = markupInfo.PrimaryEntity;

            ISet<TPrimitive> visiblePrimitives = AssociationManager.GetAssociations<TPrimitive>( entity ).ToHashSet();
            visiblePrimitives.ExceptWith( _hiddenPrimitives );

            // Computed the same way as in CreateMarkup, so a moved bounding box gives a different
            // position and forces a rebuild.
            var position = new PositionVector( entity.BoundingBox.Center + _positionOffset );

            ISelectableMarkup newItem = markup;
            if ( visiblePrimitives.Count != markupInfo.Primitives.OfType<object>().Count() || !position.Equals( markupInfo.Position ) )
            {
              removedMarkup.Add( markup );
              ISet<ISelectableEntity> relatedEntities = visiblePrimitives.SelectMany( primitive => AssociationManager.GetAssociations<ISelectableEntity>( primitive as Primitive ) ).ToHashSet();
              newItem = CreateMarkup( entity, visiblePrimitives, relatedEntities );
              newMarkup.Add( newItem );
            }
            // An entity whose primitives are all hidden keeps its markup in _markupItems but
            // leaves the visible set.
            if ( entity.IsVisible && visiblePrimitives.Count > 0 )
            {
              visibleMarkup.Add( newItem );
            }
          }

          _markupItems.ExceptWith( removedMarkup );
          _markupItems.UnionWith( newMarkup );
          // Intersect then union leaves markups that stay visible in place and only removes stale
          // ones and adds new ones; e.g. {A,B} with visibleMarkup {B,C} becomes {B} and then
          // {B,C}.
          _visibleMarkupItems.IntersectWith( visibleMarkup );
          _visibleMarkupItems.UnionWith( visibleMarkup );
        }
        else
          _visibleMarkupItems.Clear();
        RaisePropertyChanged( "Items" );
      }
    }

    private void RebuildCache()
    {
      using ( new PerformanceTracer( "PrimitiveMarkups.RebuildCache" ) )
      {
        var newAssociations = new HashSet<ISelectableMarkup>();
        var visibleAssociations = new HashSet<ISelectableMarkup>();

        // Cleared first so markups from the previous build never stay visible.
        _visibleMarkupItems.Clear();

        foreach ( ISelectableEntity entity in GetAllEntities() )
        {
          var associatedPrimitives = AssociationManager.GetAssociations<TPrimitive>( entity );
          int counter = associatedPrimitives.Count();

          SetSelectableEntityCounter( entity, counter );

          // Entities with no associated primitives still get their counter set to zero but get no
          // markup.
          if ( counter > 0 )
          {
            ISet<ISelectableEntity> light = associatedPrimitives.SelectMany( primitive => AssociationManager.GetAssociations<ISelectableEntity>( primitive as Primitive ) ).ToHashSet();
            var item = CreateMarkup( entity, associatedPrimitives, light );
            newAssociations.Add( item );
            if ( entity.IsVisible )
            {
              visibleAssociations.Add( item );
            }
          }
        }

        // Intersect then union makes the set hold exactly the new markups.
        _markupItems.IntersectWith( newAssociations );
        _markupItems.UnionWith( newAssociations );

        // The rebuild counts all associations and ignores hidden primitives, so UpdateVisibility
        // runs afterwards to subtract them; it also raises the Items change.
        if ( IsEnabled )
        {
          _visibleMarkupItems.UnionWith( visibleAssociations );

          UpdateVisibility();
        }
        else
          RaisePropertyChanged( "Items" );
      }
    }

    private SelectableMarkup CreateMarkup( ISelectableEntity selectableEntity,
      System.Collections.Generic.IEnumerable<TPrimitive> primitives,
      System.Collections.Generic.IEnumerable<ISelectableEntity> entities )
    {
      var position = new PositionVector( selectableEntity.BoundingBox.Center + _positionOffset );
      var markupEntity = new MarkupEntityMultiMaterial( position );
      // The label is the number of primitives passed in, which after UpdateVisibility is only the
      // visible ones.
      markupEntity.AddMarkupText( position, _textOffset, string.Format( "{0}", primitives.Count() ) );

      IMarkupInfo markupInfo = CreateMarkupInfo( selectableEntity, primitives, entities );

      return new SelectableMarkup( markupEntity, _markupEntityType, markupInfo );
    }

    [Import]
    public IAssociationManager AssociationManager { private get; set; }

    [Import]
    public Models.ModelList ModelList { private get; set; }

    [Import]
    public Models.ModelRelocation ModelRelocation { private get; set; }

    [Import]
    public IViewportContext ViewContext { private get; set; }

    protected virtual IMarkupInfo GetMarkupInfo( ISelectableMarkup markup )
    {
      return markup.DataObject as IMarkupInfo;
    }
  }
}
