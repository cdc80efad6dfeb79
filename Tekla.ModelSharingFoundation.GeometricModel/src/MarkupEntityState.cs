namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Display state of a markup entity.
  /// </summary>
  public enum MarkupEntityState
  {
    Normal,
    Highlighted,
    Selected,
    // Other names of the states above.
    Default = Normal,
    NormalDefault = Normal,
    Active = Highlighted
  }
}
