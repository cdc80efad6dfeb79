using System.Drawing;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Color presentation of each component of the model objects will be the same for all model objects with <see cref="ColorPresentationFixed"/>.
  /// The original colors of geometries are replaced by the same color.
  /// </summary>
  public class ColorPresentationFixed : ColorPresentationCustomization
  {
    /// <summary>
    /// Constructs color presentation with fixed color
    /// </summary>
    /// <param name="color">expected color of all geometries</param>
    public ColorPresentationFixed(Color color)
    {
      // The whole Color, alpha included, replaces the model colour. For example, Color.FromArgb(0,
      // 0, 0, 0) gives a fully transparent black.
      Color = color;
    }

    /// <summary>
    /// expected color of all geometries
    /// </summary>
    public Color Color { get; private set; }

    internal override Data.Interop.ColorPresentationCustomization ToInteropType()
    {
      return new Data.Interop.ColorPresentationFixed(Color);
    }
  }
}
