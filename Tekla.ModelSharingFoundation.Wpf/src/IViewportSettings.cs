/*
 * Rendering and multitouch switches; ViewportOpenGL reads MultitouchEnabled only when its native
 * window is built.
 */
namespace Tekla.ModelSharingFoundation.Wpf
{
  public interface IViewportSettings
  {
    bool MultitouchEnabled { get; set; }
    bool IsMultitouchFound { get; }
    bool PartialScreenRefresh { get; set; }
    bool SoftwareRendering { get; set; }
    bool PreemptiveRendering { get; set; }
    bool UseDx11Rendering { get; set; }
  }
}
