using System.Drawing;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Wpf
{
  public interface IViewportProperties
  {
    /// <summary>
    /// Gets mouse position inside the viewport
    /// </summary>
    Vector2 ViewMousePosition { get; }

    /// <summary>
    /// Native pixels, set from the last resize.
    /// </summary>
    Vector2 ViewSize { get; }

    /// <summary>
    /// Write-only; the image is copied when set.
    /// </summary>
    Bitmap BackgroundImage { set; }
  }
}
