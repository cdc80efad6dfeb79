namespace Tekla.Reviewer.Services
{
  using Tekla.Common.Geometry;

  /// <summary>
  /// Base of the items a viewport shows, selects and highlights.
  /// </summary>
  public abstract class SelectableItem : ISelectableItem
  {
    public virtual string Identifier
    {
      get { return null; }
    }

    public abstract AxisAlignedBox3 BoundingBox { get; protected set; }

    public bool IsVisible { get; set; }

    public bool IsSelected { get; set; }

    public bool IsHighlighted { get; set; }
  }
}
