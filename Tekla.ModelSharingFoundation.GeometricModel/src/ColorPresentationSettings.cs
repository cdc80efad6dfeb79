namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// This class contains the color representations for each renderable component of an object.
  /// </summary>
  /// <remarks>
  /// Usually, three renderable components are embedded in an object:
  /// <para>
  /// 1. Surface body, it contains mesh and faces.
  /// </para>
  /// <para>
  /// 2. Edge lines, usually, they are polylines.
  /// </para>
  /// <para>
  /// 3. Rebar center line, which is defined as cylinder.
  /// </para>
  /// </remarks>
  public class ColorPresentationSettings
  {
    /// <summary>
    /// Create color representation for present object.
    /// </summary>
    /// <param name="surfaceColor">color representations for surface body, it contains original color information of mesh and faces.</param>
    /// <param name="edgeLineColor">color representations for edge lines, it contains line.</param>
    /// <param name="rebarColor">color representations for rebar center lines, it contains line.</param>
    public ColorPresentationSettings(ColorPresentationCustomization surfaceColor, ColorPresentationCustomization edgeLineColor, ColorPresentationCustomization rebarColor)
    {
      // None of the three values is checked for null. A null value fails only later, inside
      // ToInteropType.
      SurfaceColor = surfaceColor;
      EdgeLineColor = edgeLineColor;
      RebarColor = rebarColor;
    }

    /// <summary>
    /// Color independent on customization color.
    /// </summary>
    public ColorPresentationCustomization SurfaceColor { get; private set; }

    /// <summary>
    /// Edge color independent on customization color.
    /// </summary>
    public ColorPresentationCustomization EdgeLineColor { get; private set; }

    /// <summary>
    /// Rebar color independent on customization color.
    /// </summary>
    public ColorPresentationCustomization RebarColor { get; private set; }

    internal Data.Interop.ColorPresentationSettings ToInteropType()
    {
      // The three components are passed in the order surface, edge line, rebar. That order must
      // match both the constructor and the interop constructor, or the colours end up on the wrong
      // component.
      return new Data.Interop.ColorPresentationSettings(SurfaceColor.ToInteropType(), EdgeLineColor.ToInteropType(), RebarColor.ToInteropType());
    }
  }
}
