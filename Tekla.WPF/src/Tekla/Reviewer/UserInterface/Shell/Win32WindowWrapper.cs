/*
 * Wraps a WPF window's native handle as a Windows Forms IWin32Window, so Windows Forms APIs that
 * take an owner window can use it.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Tekla.Reviewer.UserInterface.Shell
{
    public class Win32WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr _hwnd;

        public Win32WindowWrapper(Window mainWindow)
        {
            // get the window handle
            var wih = new WindowInteropHelper(mainWindow);
            // The handle is read once here and is never refreshed afterwards.
            _hwnd = wih.Handle;
        }

        public IntPtr Handle => _hwnd;
    }
}
