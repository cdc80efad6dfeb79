namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Color representation of the original colors of geometries through OpenGl calls.
  /// </summary>
  public abstract class ColorPresentationCustomization
  {
    /// <summary>
    /// Each subclass supplies its own interop form, and ColorPresentationSettings calls this on all
    /// three of its components.
    /// </summary>
    internal abstract Data.Interop.ColorPresentationCustomization ToInteropType();

    protected ColorPresentationCustomization()
    {
    }
  }
}
