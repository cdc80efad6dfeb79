namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Interaction state of a dynamic clipping plane.
  /// </summary>
  public enum DynamicClippingPlaneState
  {
    Default,
    Selected,
    Dragging,
    // Other names of the states above.
    NotSelected = Default,
    Highlighted = Dragging
  }
}
