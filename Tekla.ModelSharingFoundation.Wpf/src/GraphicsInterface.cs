namespace Tekla.ModelSharingFoundation.Wpf
{
  /// <summary>
  /// Numeric values are explicit and are not to be renumbered.
  /// </summary>
  public enum GraphicsInterface
  {
    /// <summary>
    /// OpenGl
    /// </summary>
    OpenGL_1_1  = 0,
    /// <summary>
    /// DirectX
    /// </summary>
    DirectX_10_0 = 1
  }
}
