namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// The complete color, including the alpha component, comes from the original color defined in the model.
  /// </summary>
  public class ColorPresentationOriginal : ColorPresentationByAdjustment
  {
    /// <summary>
    /// Constructs color presentation with original color.
    /// </summary>
    public ColorPresentationOriginal()
      : base(ColorAdjustment.PassThrough, ColorAdjustment.PassThrough)
    {
    }
  }
}
