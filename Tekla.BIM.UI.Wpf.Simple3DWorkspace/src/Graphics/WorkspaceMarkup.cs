using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
  /// <summary>
  /// An entity in this workspace.
  /// </summary>
  internal class WorkspaceMarkup : IMarkup, IEquatable<IMarkup>
  {
    /// <summary>
    /// The type of this markup.
    /// </summary>
    public MarkupEntityType Type { get; private set; }

    /// <summary>
    /// The markup entity for normal view.
    /// </summary>
    private readonly MarkupEntity normal;

    #region Construction

    /// <summary>
    /// Initializes a new instance of the type.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="normal">The markup.</param>
    public WorkspaceMarkup(
      MarkupEntityType type,
      MarkupEntity normal)
    {
      if (normal == null)
      {
        throw new ArgumentNullException("normal");
      }

      // The color is always taken from the type's normal presentation, whatever the state.
      this.Color = type.NormalPresentation.Segment3Material.MarkupColor;
      this.normal = normal;

      this.Type = type;
      // A new markup starts hidden, so GetMarkupEntity returns null until State is set to a
      // visible value.
      this.State = VisualState.Hidden;

      // The box is computed once here, so later changes to the entity's segments do not update it.
      this.BoundingBox = this.CalculateBoundingBox();
    }

    #endregion

    #region IEntityItem implementation

    /// <inheritdoc/>
    public MarkupEntity GetMarkupEntity()
    {
      return GetMarkupEntity(this.State);
    }

    /// <inheritdoc/>
    public MarkupEntity GetMarkupEntity(VisualState state)
    {
      // Only the four visible states return the entity; hidden and any other state return null.
      switch (state)
      {
        case VisualState.Visible:
        case VisualState.VisibleHighlighted:
        case VisualState.VisibleSelected:
        case VisualState.VisibleHighlightedSelected:
          return normal;
        default:
          return null;
      }
    }

    #endregion

    #region IItem implementation

    /// <inheritdoc/>
    public override bool Equals(object other)
    {
      // This is reference equality, since no operator overload applies; two markups are equal only
      // if they are the same instance.
      return this == other;
    }

    /// <inheritdoc/>
    public bool Equals(IMarkup other)
    {
      return this == other;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      // The per-instance hash never changes and fits the reference equality above.
      return this.hashCode;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Calculates the bounding box of this entity.
    /// </summary>
    /// <returns>The bounding box.</returns>
    private AxisAlignedBox3 CalculateBoundingBox()
    {
      return CalculateBoundingBox(this.MarkupEntities);
    }

    private static AxisAlignedBox3 CalculateBoundingBox(IEnumerable<MarkupEntity> markupEntities)
    {
      // Each entity adds its position as a point-sized box and then the boxes of its 3D segment
      // sets. With no position and no segments, the invalid starting box is returned.
      return
          markupEntities.Aggregate(
              WorkspaceExtensions.InvalidBoundingBox,
              (boundingBox, markupEntity) =>
              {
                PositionVector? position = markupEntity.Position;
                if (position != null)
                {
                  boundingBox = boundingBox.CreateMergedWith(new AxisAlignedBox3((Vector3)position.Value, (Vector3)position.Value));
                }

                var markups = markupEntity as MarkupEntityMultiMaterial;
                if (markups != null && markups.Segments3IdCollection != null)
                {
                  foreach (int id in markups.Segments3IdCollection)
                  {
                    boundingBox = boundingBox.MergeWith(markups.GetSegments3(id).CalculateBoundingBox());
                  }
                }

                return boundingBox;
              });
    }

    #endregion

    #region Attributes
    /// <summary>
    /// Gets or sets state of the item.
    /// </summary>
    public VisualState State { get; set; }

    /// <summary>
    /// Gets the color of this markup.
    /// </summary>
    protected System.Drawing.Color Color { get; private set; }

    /// <inheritdoc/>
    public AxisAlignedBox3 BoundingBox { get; private set; }

    /// <summary>
    /// Gets or sets the entity represented by this item.
    /// </summary>
    public object DataObject { get; set; }
    #endregion

    #region Helpers

    /// <summary>
    /// Gets the collection of markup entities.
    /// </summary>
    private IEnumerable<MarkupEntity> MarkupEntities
    {
      get
      {
        yield return normal;
      }
    }

    private static int _nextHashCode = 1;
    /// <summary>
    /// The atomic increment gives every instance a distinct value even when instances are built on
    /// several threads. The first instance gets 2.
    /// </summary>
    private readonly int hashCode = System.Threading.Interlocked.Increment(ref _nextHashCode);
    #endregion
  }
}
