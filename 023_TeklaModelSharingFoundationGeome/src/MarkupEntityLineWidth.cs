namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Line width choices for markup entities.
  /// </summary>
  public enum MarkupEntityLineWidth
  {
    LineWidth1,
    LineWidth2,
    LineWidth4,
    LineWidth8
  }
}
