namespace Tekla.Reviewer.Services
{
  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.ModelSharingFoundation.GeometricModel;

  /// <summary>
  /// A markup shown for a data object (an issue, a note, a measurement), with the markup it shows while highlighted.
  /// </summary>
  public class SelectableMarkup : SelectableItem, ISelectableMarkup
  {
    public SelectableMarkup(MarkupEntity markup, MarkupEntityType markupEntityType, object dataObject, MarkupEntity highlightedMarkup = null)
    {
      Markup = markup;
      MarkupEntityType = markupEntityType;
      DataObject = dataObject;
      HighlightedMarkup = highlightedMarkup ?? markup;
      if (markup.Position.HasValue)
      {
        Vector3 position = markup.Position.Value;
        BoundingBox = new AxisAlignedBox3(position, position);
      }
    }

    public MarkupEntity Markup { get; private set; }

    public MarkupEntity HighlightedMarkup { get; private set; }

    public MarkupEntityType MarkupEntityType { get; private set; }

    public object DataObject { get; private set; }

    public override AxisAlignedBox3 BoundingBox { get; protected set; }
  }
}
