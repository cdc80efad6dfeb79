namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Color presentation of each component of the model objects is defined by adjustment of their original colors, the colors defined in the model.
  /// </summary>
  public class ColorPresentationByAdjustment : ColorPresentationCustomization
  {
    /// <summary>
    /// Constructs color presentation by adjustment
    /// </summary>
    /// <param name="colorComponents">color adjustment for red, green and blue components of the original colors</param>
    /// <param name="alphaComponent">color adjustment for the alpha component of the original color</param>
    public ColorPresentationByAdjustment(ColorAdjustment colorComponents, ColorAdjustment alphaComponent)
    {
      // One adjustment is shared by red, green and blue, while alpha is adjusted separately. That
      // split lets a state change only transparency, as the presets in ColorPresentations do.
      ColorComponents = colorComponents;
      AlphaComponent = alphaComponent;
    }

    /// <summary>
    /// color adjustment for red, green and blue components of the color
    /// </summary>
    public ColorAdjustment ColorComponents { get; set; }

    /// <summary>
    /// color adjustment for the alpha component of the color
    /// </summary>
    public ColorAdjustment AlphaComponent { get; set; }

    internal override Data.Interop.ColorPresentationCustomization ToInteropType()
    {
      // Each component is converted to its interop form whenever this is called; no converted
      // value is kept.
      return new Data.Interop.ColorPresentationByAdjustment(ColorComponents.ToInteropType(), AlphaComponent.ToInteropType());
    }
  }
}
