namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Display state of a reference object; combined states are separate values, not flags.
  /// </summary>
  public enum ReferenceObjectState
  {
    Default,
    Highlighted,
    Selected,
    HighlightedSelected,
    Wireframe,
    Hidden,
    Transparent,
    Ghost,
    WireframeHighlighted,
    WireframeSelected,
    WireframeHighlightedSelected,
    TransparentHighlighted,
    TransparentSelected,
    TransparentHighlightedSelected
  }
}
