using System;

namespace Tekla.ModelSharingFoundation.Wpf
{
  /// <summary>
  /// Viewport provides scene visualization. Takes visualization library source scene
  /// and uses it as scene database for visualization. Viewport can be used as part of 
  /// WPF application, as stand alone window or inside Win32 applications as child window.
  /// </summary>
  public interface IViewport3D  : IViewportProperties, IViewportEvents, IViewportCamera, IViewportCursor, IDisposable
  {
    /// <summary>
    /// Reports which native API renders the viewport.
    /// </summary>
    GraphicsInterface GraphicsInterface { get; }
    /// <summary>
    /// True between a mouse move and a mouse leave inside the viewport.
    /// </summary>
    bool IsMouseOver { get; }
  }
}
