namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Display state of a dynamic clipping plane.
    /// </summary>
    public enum DynamicClippingPlaneState
    {
        Default,
        Selected,
        Dragging
    }
}
