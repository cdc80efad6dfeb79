/*
 * Names the line widths a markup entity can use. The names after LineWidth8 are aliases that reuse
 * the values of the four width members, so Thin, Narrow and Invisible all equal LineWidth1.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public enum MarkupEntityLineWidth
  {
    LineWidth1,
    LineWidth2,
    LineWidth4,
    LineWidth8,
    // Other names of the widths above.
    Thin = LineWidth1,
    Narrow = LineWidth1,
    Invisible = LineWidth1,
    Medium = LineWidth2,
    Thick2 = LineWidth2,
    Thick = LineWidth4
  }
}
