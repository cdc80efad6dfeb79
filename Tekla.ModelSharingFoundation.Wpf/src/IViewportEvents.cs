/*
 * Mouse, modifier-key and touch notifications a viewport raises from native window messages;
 * ViewportOpenGL skips mouse messages that Windows synthesized from touch.
 */
using System;

namespace Tekla.ModelSharingFoundation.Wpf
{
  public interface IViewportEvents
  {
    /// <summary>
    /// Raised on Shift or Control key down or up while the mouse is over the viewport, with the
    /// modifier state as Win32 MK_ flags.
    /// </summary>
    event EventHandler<MouseEventArgs> EventMouseModifierKey;
    event EventHandler<MouseEventArgs> EventMouseMove;
    /// <summary>
    /// In ViewportOpenGL the wheel arguments carry the signed wheel delta where other mouse events
    /// carry key-state flags.
    /// </summary>
    event EventHandler<MouseEventArgs> EventMouseWheel;
    event EventHandler<MouseEventArgs> EventLeftMouseButtonDown;
    event EventHandler<MouseEventArgs> EventLeftMouseButtonUp;
    event EventHandler<MouseEventArgs> EventLeftMouseButtonDoubleClick;
    event EventHandler<MouseEventArgs> EventMiddleMouseButtonDown;
    event EventHandler<MouseEventArgs> EventMiddleMouseButtonUp;
    event EventHandler<MouseEventArgs> EventMiddleMouseButtonDoubleClick;
    event EventHandler<MouseEventArgs> EventRightMouseButtonDown;
    event EventHandler<MouseEventArgs> EventRightMouseButtonUp;
    event EventHandler<MouseEventArgs> EventRightMouseButtonDoubleClick;
    event EventHandler<MouseEventArgs> EventMouseHoverBegin;
    event EventHandler<MouseEventArgs> EventMouseLeave;

    /// <summary>
    /// One event carries every touch point of a single WM_TOUCH message.
    /// </summary>
    event EventHandler<MultitouchEventArgs> EventMultitouch;
  }
}
