/*
 * Win32 message, key and touch constants plus two user32 imports that ViewportOpenGL uses to
 * decode window messages, and helpers that unpack packed parameters and convert WPF modifiers into
 * MK_ flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Tekla.ModelSharingFoundation.Wpf
{
  internal static class Win32API
  {
    /// <summary>
    /// Message ids matched in ViewportOpenGL.WndProc and its thread message filter.
    /// </summary>
    internal const int WM_SIZE               = 0x05;
    internal const int WM_MOUSEMOVE          = 0x0200;
    internal const int WM_LBUTTONDOWN        = 0x0201;
    internal const int WM_LBUTTONUP          = 0x0202;
    internal const int WM_LBUTTONDBLCLK      = 0x0203;
    internal const int WM_RBUTTONDOWN        = 0x0204;
    internal const int WM_RBUTTONUP          = 0x0205;
    internal const int WM_RBUTTONDBLCLK      = 0x0206;
    internal const int WM_MBUTTONDOWN        = 0x0207;
    internal const int WM_MBUTTONUP          = 0x0208;
    internal const int WM_MBUTTONDBLCLK      = 0x0209;
    internal const int WM_MOUSEWHEEL         = 0x020A;
    internal const int WM_KEYDOWN            = 0x0100;
    internal const int WM_KEYUP              = 0x0101;
    internal const int WM_TOUCH              = 0x0240;
    internal const int WM_GEASTURE           = 0x0119;
    internal const int WM_GESTURENOTIFY      = 0x011A;
    internal const int WM_MOUSEHOVER         = 0x02A1;
    internal const int WM_MOUSELEAVE         = 0x02A3;

    /// <summary>
    /// Compared against the WM_KEYDOWN/WM_KEYUP wParam to pick out Shift and Control.
    /// </summary>
    internal const int VK_SHIFT              = 0x10;
    internal const int VK_CONTROL            = 0x11;

    internal const int MK_SHIFT              = 0x0004;
    internal const int MK_CONTROL            = 0x0008;

    /// <summary>
    /// Bit flags tested against each touch input's Flags; several can be set at once, e.g. 0x0012
    /// is a primary contact going down.
    /// </summary>
    internal const int TOUCHEVENTF_MOVE               = 0x0001;
    internal const int TOUCHEVENTF_DOWN               = 0x0002;
    internal const int TOUCHEVENTF_UP                 = 0x0004;
    internal const int TOUCHEVENTF_INRANGE            = 0x0008;
    internal const int TOUCHEVENTF_PRIMARY            = 0x0010;
    internal const int TOUCHEVENTF_NOCOALESCE         = 0x0020;
    internal const int TOUCHEVENTF_PALM               = 0x0080;

    /// <summary>
    /// Tested against the touch input Mask.
    /// </summary>
    internal const int TOUCHINPUTMASKF_CONTACTAREA    = 0x0004;

    // According to MSDN it is possible to tell if the message was a touch event by comparing the result of the GetMessageExtraInfo function to the MOUSEEVENTF_FROMTOUCH constant.
    internal const uint MOUSEEVENTF_FROMTOUCH = 0xFF515700;

    [DllImport("user32.dll")]
    internal static extern IntPtr SendMessage(IntPtr windowHandle, int msg, IntPtr wp, IntPtr lp);

    /// <summary>
    /// Returns IntPtr.Zero when there is no parent; the caller checks for that before forwarding.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern IntPtr GetParent(IntPtr windowHandle);

    /// <summary>
    /// Takes bits 16–31 and casts to short so the result is signed: a wheel delta of -120, packed
    /// as 0xFF88, comes back as -120.
    /// </summary>
    internal static short GetHighWord(IntPtr word)
    {
      return (short)((word.ToInt64() >> 16));
    }

    /// <summary>
    /// Keeps the low 16 bits, also signed; e.g. lParam 0x00C80064 gives 100 here and 200 from
    /// GetHighWord.
    /// </summary>
    internal static short GetLowWord(IntPtr word)
    {
      return (short)word.ToInt64();
    }

    /// <summary>
    /// Only Shift and Control carry over, so Shift plus Alt gives 4 and Shift plus Control gives
    /// 12.
    /// </summary>
    internal static int WpfToWin32(ModifierKeys modifierKeys)
    {
      int winKeys = 0;

      if (modifierKeys.HasFlag(ModifierKeys.Shift)  ) winKeys |= MK_SHIFT;
      if (modifierKeys.HasFlag(ModifierKeys.Control)) winKeys |= MK_CONTROL;

      return winKeys;
    }
  }
}
