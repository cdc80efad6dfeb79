using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;
using Tekla.ModelSharingFoundation.GeometricModel;
using Point = System.Windows.Point;
using Vector2 = Tekla.Common.Geometry.Vector2;
using ViewBinding = Tekla.ModelSharingFoundation.GeometricModel.ViewBinding;

namespace Tekla.ModelSharingFoundation.Wpf
{
    /// <summary>
    /// Tekla.ModelSharingFoundation.Wpf.Viewport3D provides interface for showing 3D content of models in WPF
    /// </summary>
    public class Viewport3D : HwndHost
    {
        /// <summary>
        /// Bit mask tested against the extra info of the current message to tell mouse messages
        /// that Windows synthesized from touch input apart from real mouse input.
        /// </summary>
        private const uint MOUSEEVENTF_FROMTOUCH = 0xFF515700;

        private readonly ZKitViewport3D zkitViewport3D;
        private int currentCursor;

        /// <summary>
        /// Tekla.ModelSharingFoundation.Wpf.Viewport3D constructor
        /// </summary>
        /// <param name="viewBinding">An instance of Tekla.ModelSharingFoundation.GeometricModel.ViewBinding</param>
        public Viewport3D(ViewBinding viewBinding)
        {
            zkitViewport3D = new ZKitViewport3D();
            zkitViewport3D.ViewBinding = viewBinding.InternalBinding;
            ViewSize = new Vector2();
            // This is a thread-wide filter, so every message on this thread passes through
            // HandleMessages until Dispose removes the handler. Without that removal the
            // dispatcher keeps this control alive.
            ComponentDispatcher.ThreadFilterMessage += HandleMessages;
        }

        /// <summary>
        /// Event for indicating when Shift/Control key is pressed/released over the 3D view.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseModifierKey;

        /// <summary>
        /// Event for indicating mouse movement over the 3D view.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseMove;

        /// <summary>
        /// Event for indicating mouse wheel movement over the 3D view.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseWheel;

        /// <summary>
        /// Left mouse button down inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonDown;

        /// <summary>
        /// Left mouse button down and up inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonUp;

        /// <summary>
        /// Left mouse button double click inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonDoubleClick;

        /// <summary>
        /// Middle mouse button down inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDown;

        /// <summary>
        /// Middle mouse button down and up inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonUp;

        /// <summary>
        /// Middle mouse button double click inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDoubleClick;

        /// <summary>
        /// Right mouse button down inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonDown;

        /// <summary>
        /// Right mouse button down and up inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonUp;

        /// <summary>
        /// Right mouse button double click inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonDoubleClick;

        /// <summary>
        /// Mouse hover begin inside the 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseHoverBegin;

        /// <summary>
        /// Mouse leaves 3D view event.
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseLeave;

        /// <summary>
        /// Multitouch event.
        /// </summary>
        public event EventHandler<MultitouchEventArgs> EventMultitouch;

        /// <summary>
        /// Multitouch enabled/disabled.
        /// </summary>
        public bool MultitouchEnabled { get; set; }

        /// <summary>
        /// Property to indicate if multitouch support has found in machine
        /// </summary>
        public bool IsMultitouchFound { get; private set; }

        /// <summary>
        /// Gets if the cursor's location is within the current 3D view or not.
        /// </summary>
        public bool IsMouseOver { get; private set; }

        /// <summary>
        /// Gets the mouse position relative to the 3D view in device-side pixel coordinates.
        /// </summary>
        public Vector2 ViewMousePosition { get; private set; }

        /// <summary>
        /// Gets the current view size in device-side pixel coordinates.
        /// </summary>
        public Vector2 ViewSize { get; private set; }

        /// <summary>
        /// Forces partial screen refresh.
        /// </summary>
        public bool PartialScreenRefresh
        {
            get { return zkitViewport3D.PartialScreenRefresh; }
            set { zkitViewport3D.PartialScreenRefresh = value; }
        }

        /// <summary>
        /// Forces software rendering.
        /// </summary>
        public bool SoftwareRendering
        {
            get { return zkitViewport3D.SoftwareRendering; }
            set { zkitViewport3D.SoftwareRendering = value; }
        }

        /// <summary>
        /// Disables preemptive rendering.
        /// </summary>
        public bool PreemptiveRendering
        {
            get { return zkitViewport3D.PreemptiveRendering; }
            set { zkitViewport3D.PreemptiveRendering = value; }
        }

        /// <summary>
        /// Change projection type between orthogonal and perspective.
        /// </summary>
        /// <param name="projectionType">The projection type</param>
        public void SetProjectionType(ProjectionType projectionType)
        {
            // Only the two known projection values change the mode. Any other value leaves the
            // projection as it was.
            if (projectionType == ProjectionType.Orthogonal)
            {
                zkitViewport3D.SetOrthogonalMode();
            }
            if (projectionType == ProjectionType.Perspective)
            {
                zkitViewport3D.SetPerspectiveMode();
            }
        }

        /// <summary>
        /// Sets camera orientation.
        /// </summary>
        /// <param name="location">Location where camera is put</param>
        /// <param name="direction">Camera direction</param>
        /// <param name="upVector">Up direction of camera</param>
        public void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector)
        {
            zkitViewport3D.SetCameraOrientation(location, direction, upVector);
        }

        /// <summary>
        /// Set camera view area size in orthogonal projection.
        /// </summary>
        /// <param name="viewScale">Camera view height in world units</param>
        public void SetCameraViewScale(double viewScale)
        {
            zkitViewport3D.SetCameraViewScale(viewScale);
        }

        /// <summary>
        /// Set camera view angle in perspective projection.
        /// </summary>
        /// <param name="viewAngle">Vertical view angle</param>
        public void SetCameraViewAngle(double viewAngle)
        {
            zkitViewport3D.SetCameraViewAngle(viewAngle);
        }

        /// <summary>
        /// Sets the cursor in the viewport.
        /// </summary>
        /// <param name="cursorId">The Id of the cursor returned from CreateCustomCursor</param>
        public void SetCursor(int cursorId)
        {
            // The id is stored so that BuildWindowCore can apply it again when the native window
            // is created.
            currentCursor = cursorId;
            zkitViewport3D.SetCursor(cursorId);
        }

        /// <summary>
        /// Create a custom cursor from a bitmap.
        /// </summary>
        /// <param name="hotSpotX">Horisontal offset of the cursor hot spot from cursor's top-left corner</param>
        /// <param name="hotSpotY">Vertical offset of the cursor hot spot from cursor's top-left corner</param>
        /// <param name="bitmap">The bitmap of the cursor</param>
        /// <param name="colorKeyRed">Red component of the color key</param>
        /// <param name="colorKeyGreen">Green component of the color key</param>
        /// <param name="colorKeyBlue">Blue component of the color key</param>
        /// <returns>The Id of the cursor</returns>
        public int CreateCursorFromBitmap(int hotSpotX, int hotSpotY, System.Drawing.Bitmap bitmap, int colorKeyRed,
            int colorKeyGreen, int colorKeyBlue)
        {
            // Alpha is always 255. Color.FromArgb throws when any component is outside 0–255.
            System.Drawing.Color colorKey = System.Drawing.Color.FromArgb(colorKeyRed, colorKeyGreen, colorKeyBlue);
            return zkitViewport3D.CreateCursorFromBitmap(hotSpotX, hotSpotY, bitmap, colorKey);
        }

        /// <summary>
        /// Create a custom cursor from file.
        /// </summary>
        /// <param name="fileName">
        /// A path to a cursor file (maximum size is <code>GetNumberOfAvailableCustomCursors</code>)
        /// </param>
        /// <returns>The Id of the cursor</returns>
        public int LoadCursor(string fileName)
        {
            return zkitViewport3D.CreateCursorFromFile(fileName);
        }

        /// <summary>
        /// Create a cursor from a bitmap cursor
        /// </summary>
        /// <param name="bitmapCursor">The bitmap cursor</param>
        /// <returns>The Id of the cursor</returns>
        public int CreateCursor(BitmapCursor bitmapCursor)
        {
            // The public enum is mapped one by one onto the interop enum, so the two can be
            // numbered differently. A value with no case here throws.
            switch (bitmapCursor)
            {
                case BitmapCursor.ApplicationStarting:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ApplicationStarting);
                case BitmapCursor.Cross:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.Cross);
                case BitmapCursor.Hand:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.Hand);
                case BitmapCursor.Help:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.Help);
                case BitmapCursor.IBeam:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.IBeam);
                case BitmapCursor.SlashedCircle:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SlashedCircle);
                case BitmapCursor.SizeAll:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SizeAll);
                case BitmapCursor.SizeNorthEastSouthWest:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SizeNorthEastSouthWest);
                case BitmapCursor.SizeNorthSouth:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SizeNorthSouth);
                case BitmapCursor.SizeNorthWestSouthEast:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SizeNorthWestSouthEast);
                case BitmapCursor.SizeWestEast:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.SizeWestEast);
                case BitmapCursor.Wait:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.Wait);
                case BitmapCursor.ZKitHand:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ZKitHand);
                case BitmapCursor.ZKitHandClosed:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ZKitHandClosed);
                case BitmapCursor.ZKitCircle:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ZKitCircle);
                case BitmapCursor.ZKitCross:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ZKitCross);
                case BitmapCursor.ZKitNone:
                    return zkitViewport3D.CreateCursor(Data.Interop.BitmapCursor.ZKitNone);
                default:
                    throw new ArgumentOutOfRangeException(@"bitmapCursor");
            }
        }

        /// <summary>
        /// Sets custom cursor lines shown when the cursor is over the 3D view. 
        /// The coordinate values are transformed values (/world->view->projection->device) 
        /// but not yet divided by w (/normalize coordinates).
        /// </summary>
        /// <param name="customCursorLines">
        /// A collection of line segments
        /// </param>
        public void SetCustomCursorLines(IEnumerable<Segment3> customCursorLines)
        {
            zkitViewport3D.SetCustomCursorLines(customCursorLines);
        }

        /// <summary>
        /// Renders the 3D Graphics (this method is called by the WPF framework)
        /// </summary>
        /// <param name="drawingContext">A context used by WPF for the control</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            zkitViewport3D.OnRender();
        }

        /// <summary>
        /// Builds the 3D graphics window (called by Win32 framework)
        /// </summary>
        /// <param name="hwndParent">A handle to a window that will be the parent of this window</param>
        /// <returns>A HandleRef object representing the Win32 window object</returns>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            var hwnd = zkitViewport3D.CreateZKitView(hwndParent);
            // MultitouchEnabled is read only here, so it must be set before the window is built.
            // Changing it later has no effect until the window is rebuilt.
            if (MultitouchEnabled)
            {
                // A zero result from registration is treated as no touch support.
                // IsMultitouchFound then stays false, so DestroyWindowCore will not unregister.
                IsMultitouchFound = zkitViewport3D.RegisterTouchWindow(false, true) != 0;
            }
            else
            {
                IsMultitouchFound = false;
            }

            // SetCursor may be called before the native view exists, or the window may be rebuilt.
            // Reapplying the remembered id keeps the chosen cursor. Before any SetCursor call the
            // id is the default zero.
            zkitViewport3D.SetCursor(currentCursor);
            return hwnd;
        }

        /// <summary>
        /// Destroys the 3D graphics window
        /// </summary>
        /// <param name="hwnd">A handle to the Win32 window object</param>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Unregister only when registration succeeded, which keeps the two calls paired.
            if (IsMultitouchFound)
            {
                zkitViewport3D.UnregisterTouchWindow();
            }
            // The native view is destroyed after touch is unregistered, because unregistering
            // needs the window to still exist.
            zkitViewport3D.DestroyZKitView();
        }

        /// <summary>
        /// Disposes the Viewport3D object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handler first stops HandleMessages from reaching the native
                // viewport after it is disposed.
                ComponentDispatcher.ThreadFilterMessage -= HandleMessages;
                zkitViewport3D.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles a message in the message filter (called by the Win32 framework)
        /// </summary>
        /// <param name="windowHandle">A handle to a window associated with the message</param>
        /// <param name="msg">The message sent to the control</param>
        /// <param name="paramW">W parameter of the message</param>
        /// <param name="paramL">L parameter of the message</param>
        /// <param name="handled">A flag indicating whether the message was handled by the control or not</param>
        /// <returns>The result of the message</returns>
        protected override IntPtr WndProc(IntPtr windowHandle, int msg, IntPtr paramW, IntPtr paramL, ref bool handled)
        {

            switch (msg)
            {
                case 5: // WM_SIZE:
                    // Low word is the client width and high word the height, in device pixels. The
                    // bounds checks and event arguments rely on this value.
                    ViewSize = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    break;

                case 512: // WM_MOUSEMOVE:
                    {
                        // No WM_MOUSEENTER exists, so any movement marks the pointer as over the
                        // view until WM_MOUSELEAVE clears it.
                        IsMouseOver = true;
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventMouseMove != null)
                        {
                            EventMouseMove(this,
                                new MouseEventArgs((int)paramW, ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 522: // WM_MOUSEWHEEL:
                    {
                        // Unlike the other mouse messages, the wheel message carries screen
                        // coordinates. It is converted and bounds-checked before it is used.
                        Point point = new Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        Point screenPoint;
                        if (IsMouseOverViewport(point, out screenPoint))
                        {
                            ViewMousePosition = new Vector2(screenPoint.X, screenPoint.Y);
                            if (EventMouseWheel != null && !IsTouchMessage("WM_MOUSEWHEEL"))
                            {
                                // The wheel delta is the high word of wParam, not the key state
                                // flags passed by the other mouse events.
                                EventMouseWheel(this,
                                    new MouseEventArgs(Win32API.GetHighWord(paramW), ViewMousePosition, ViewSize));
                            }
                        }
                        break;
                    }
                case 513: // WM_LBUTTONDOWN:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventLeftMouseButtonDown != null && !IsTouchMessage("WM_LBUTTONDOWN"))
                        {
                            EventLeftMouseButtonDown(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }

                        // A WPF routed MouseLeftButtonDown is also raised, so WPF handlers on this
                        // element and its ancestors see the click. This is raised even for
                        // touch-originated presses, unlike the custom event.
                        var mouseDevice = InputManager.Current.PrimaryMouseDevice;
                        var mouseargs = new MouseButtonEventArgs(mouseDevice, 0, MouseButton.Left);
                        mouseargs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
                        RaiseEvent(mouseargs);
                        break;
                    }
                case 514: // WM_LBUTTONUP:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventLeftMouseButtonUp != null && !IsTouchMessage("WM_LBUTTONUP"))
                        {
                            EventLeftMouseButtonUp(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 515: // WM_LBUTTONDBLCLK:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventLeftMouseButtonDoubleClick != null && !IsTouchMessage("WM_LBUTTONDBLCLK"))
                        {
                            EventLeftMouseButtonDoubleClick(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 519: // WM_MBUTTONDOWN:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventMiddleMouseButtonDown != null && !IsTouchMessage("WM_MBUTTONDOWN"))
                        {
                            EventMiddleMouseButtonDown(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 520: // WM_MBUTTONUP:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventMiddleMouseButtonUp != null && !IsTouchMessage("WM_MBUTTONUP"))
                        {
                            EventMiddleMouseButtonUp(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 521: // WM_MBUTTONDBLCLK:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventMiddleMouseButtonDoubleClick != null && !IsTouchMessage("WM_MBUTTONDBLCLK"))
                        {
                            EventMiddleMouseButtonDoubleClick(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 516: // WM_RBUTTONDOWN:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventRightMouseButtonDown != null && !IsTouchMessage("WM_RBUTTONDOWN"))
                        {
                            EventRightMouseButtonDown(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 517: // WM_RBUTTONUP:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventRightMouseButtonUp != null && !IsTouchMessage("WM_RBUTTONUP"))
                        {
                            EventRightMouseButtonUp(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 518: // WM_RBUTTONDBLCLK:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventRightMouseButtonDoubleClick != null && !IsTouchMessage("WM_RBUTTONDBLCLK"))
                        {
                            EventRightMouseButtonDoubleClick(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 0x02A1: // WM_MOUSEHOVER:
                    {
                        ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                        if (EventMouseHoverBegin != null && !IsTouchMessage("WM_MOUSEHOVER"))
                        {
                            EventMouseHoverBegin(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 0x02A3: // WM_MOUSELEAVE:
                    {
                        // The position is not updated here, so the leave event carries the last
                        // known position inside the view.
                        IsMouseOver = false;
                        if (EventMouseLeave != null && !IsTouchMessage("WM_MOUSELEAVE"))
                        {
                            EventMouseLeave(this,
                                new MouseEventArgs(((int)paramW), ViewMousePosition, ViewSize));
                        }
                        break;
                    }
                case 0x0240:  // WM_TOUCH
                    {
                        if (EventMultitouch != null)
                        {
                            // The low word of wParam is the number of touch points that paramL
                            // describes.
                            var touchCount = Win32API.GetLowWord(paramW);
                            var touchInputs = zkitViewport3D.GetTouchInputs(paramL, touchCount);
                            var inputs = new List<MultitouchInput>();
                            foreach (var touchInput in touchInputs)
                            {
                                // WM_TOUCH reports screen coordinates in hundredths of a pixel.
                                // For example, X = 51250 is screen pixel 512.5. The point is then
                                // made local to this control and scaled to device pixels, so it
                                // matches ViewSize and the mouse coordinates.
                                var touchPosScreen = PointFromScreen(new Point(touchInput.X / 100.0, touchInput.Y / 100.0));
                                var native = TransformToNativePixels(touchPosScreen);
                                var position = new Vector2(native.X, native.Y);
                                // Contact size uses the same hundredths-of-a-pixel units, but it
                                // is only scaled and never made relative to the control.
                                var contactArea = new Vector2(touchInput.ContactX / 100.0, touchInput.ContactY / 100.0);
                                // The mask bit and the flag bits are passed to MultitouchInput as
                                // separate booleans, in the order its constructor expects.
                                // Reordering them swaps their meanings.
                                inputs.Add(new MultitouchInput(touchInput.Id, position, contactArea,
                                    ViewSize,
                                        (touchInput.Mask & 0x04) != 0,
                                        (touchInput.Flags & 0x01) != 0,
                                        (touchInput.Flags & 0x02) != 0,
                                        (touchInput.Flags & 0x04) != 0,
                                        (touchInput.Flags & 0x08) != 0,
                                        (touchInput.Flags & 0x10) != 0,
                                        (touchInput.Flags & 0x20) != 0,
                                        (touchInput.Flags & 0x80) != 0
                                    ));
                            }

                            var me = new MultitouchEventArgs(inputs);

                            EventMultitouch(this, me);
                            // The message is marked handled only when someone listens. With no
                            // subscriber, touch falls through to default processing, which may
                            // turn it into mouse messages.
                            handled = true;
                        }
                        break;
                    }
            }
            // Zero is always returned. The handled flag alone decides whether default processing
            // still runs.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Is the "touch" based message.
        /// </summary>
        /// <param name="fromWhere"></param>
        /// <returns></returns>
        private bool IsTouchMessage(string fromWhere)
        {
            bool isTouch = false;
            if (zkitViewport3D != null)
            {
                // The extra info belongs to the message currently being processed, so this is
                // meaningful only while WndProc handles that message.
                uint extraInfoMask = zkitViewport3D.GetMessageExtraInfo();
                if ((extraInfoMask & 0xFFFFFF80) == (MOUSEEVENTF_FROMTOUCH | 0x80))
                {
                    isTouch = true;
                }
            }
            return isTouch;
        }

        /// <summary>
        /// Handles a message in the message filter (called by the Win32 framework)
        /// </summary>
        /// <param name="msg">The message sent to the control</param>
        /// <param name="handled">A flag indicating whether the message was handled by the control or not</param>
        private void HandleMessages(ref MSG msg, ref bool handled)
        {
            int message = msg.message;
            switch (message)
            {
                case 256: // WM_KEYDOWN:
                case 257: // WM_KEYUP:
                    // Modifier events are reported only while the pointer is over the view, as
                    // tracked by mouse move and mouse leave.
                    if (IsMouseOver == false)
                    {
                        break;
                    }
                    var key = msg.wParam.ToInt32();
                    if (key == 0x10 || key == 0x11) // VK_SHIFT or VK_CONTROL
                    {
                        // The state of both modifiers is read from the keyboard rather than from
                        // the key in the message. On release, the remaining state is reported; for
                        // example, releasing Shift while Ctrl is held gives Ctrl only.
                        int mkey = 0;
                        mkey |= Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ? (int)MouseModifierKey.Shift : 0;
                        mkey |= Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? (int)MouseModifierKey.Ctrl : 0;
                        if (EventMouseModifierKey != null)
                        {
                            EventMouseModifierKey(this, new MouseEventArgs(mkey, ViewMousePosition, ViewSize));
                        }
                    }
                    break;

                // Wheel messages go to the focused window, not to the window under the cursor.
                // When the pointer is over this viewport the message is redirected here, so
                // scrolling works without focus.
                case 522:	// WM_MOUSEWHEEL
                    {
                        if (IsMouseOverViewport(new Point(msg.pt_x, msg.pt_y)))
                        {
                            msg.hwnd = Handle;
                        }
                        else
                        {
                            // If the wheel was aimed at this window but the pointer is outside it,
                            // the message is passed to the parent and swallowed here, so
                            // surrounding WPF content can scroll instead.
                            if (msg.hwnd == Handle)
                            {
                                IntPtr hParent = Win32API.GetParent(Handle);
                                if (hParent != IntPtr.Zero)
                                {
                                    Win32API.SendMessage(hParent, msg.message, msg.wParam, msg.lParam);
                                    handled = true;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        private bool IsMouseOverViewport(Point point)
        {
            Point notIneterestedForNow;
            return IsMouseOverViewport(point, out notIneterestedForNow);
        }

        private bool IsMouseOverViewport(Point point, out Point screenPoint)
        {
            // When the control is hidden, the point is never transformed, so no composition target
            // is needed, and the result is false with a zero point.
            if (IsVisible)
            {
                var local = PointFromScreen(point);
                screenPoint = TransformToNativePixels(local);

                // The bounds are strict. With ViewSize 800x600, the points (0, 10) and (800, 10)
                // count as outside, and (1, 10) as inside.
                if ((screenPoint.X > 0) && (screenPoint.X < ViewSize.X) && (screenPoint.Y > 0) && (screenPoint.Y < ViewSize.Y))
                {
                    return true;
                }
            }
            // The out value is zero whenever the result is false.
            screenPoint = new Point();
            return false;
        }

        private Vector2 TransformToDiu(IntPtr paramL)
        {
            // This is the reverse of TransformToNativePixels: physical pixels taken from lParam
            // are converted to device-independent units.
            var source = PresentationSource.FromVisual(this);
            if (source != null && source.CompositionTarget != null)
            {
                var pixels = new Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                var matrix = source.CompositionTarget.TransformFromDevice;
                var diu = matrix.Transform(pixels);
                return new Vector2(diu.X, diu.Y);
            }
            throw new NullReferenceException("no composition target");
        }

        private Point TransformToNativePixels(Point duiPoint)
        {
            // This is valid only while the control is attached to a presentation source with a
            // composition target. Otherwise it throws.
            var source = PresentationSource.FromVisual(this);
            if (source != null && source.CompositionTarget != null)
            {
                // This converts device-independent units to physical pixels. For example, at 150%
                // scaling the point (100, 40) becomes (150, 60).
                var matrix = source.CompositionTarget.TransformToDevice;
                var device = matrix.Transform(duiPoint);
                return device;
            }
            throw new NullReferenceException("no composition target");
        }

    }
}
