namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Display state of a markup entity.
  /// </summary>
  public enum MarkupEntityState
  {
    Normal,
    Highlighted,
    Selected
  }
}
