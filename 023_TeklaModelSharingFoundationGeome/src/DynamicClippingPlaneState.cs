namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Interaction state of a dynamic clipping plane.
  /// </summary>
  public enum DynamicClippingPlaneState
  {
    Default,
    Selected,
    Dragging
  }
}
