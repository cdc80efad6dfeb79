using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using System.Linq;
using Point = System.Windows.Point;

namespace Tekla.ModelSharingFoundation.Wpf
{
  /// <summary>
  /// Hosts a native viewport window inside WPF and turns its Win32 messages into viewport events;
  /// also filters thread messages so wheel input reaches the right window.
  /// </summary>
  public class ViewportOpenGL : HwndHost, IViewport3D, IViewportSettings
  {
    /// <summary>
    /// Subscribes to the thread message filter for the life of the control; Dispose(true) removes
    /// it, so skipping disposal keeps the handler attached.
    /// </summary>
    public ViewportOpenGL(ViewBinding viewBinding)
    {
      ViewSize = new Vector2();
      zkitViewport3D = new Data.Interop.ZKitViewport3D { ViewBinding = viewBinding.InternalBinding };

      ComponentDispatcher.ThreadFilterMessage += HandleMessages;
    }

    private readonly Data.Interop.ZKitViewport3D zkitViewport3D;
    /// <summary>
    /// Remembered so the cursor chosen before the native window exists can be applied once
    /// BuildWindowCore creates it.
    /// </summary>
    private int currentCursor;

    public event EventHandler<MouseEventArgs> EventMouseModifierKey;
    public event EventHandler<MouseEventArgs> EventMouseMove;
    public event EventHandler<MouseEventArgs> EventMouseWheel;
    public event EventHandler<MouseEventArgs> EventLeftMouseButtonDown;
    public event EventHandler<MouseEventArgs> EventLeftMouseButtonUp;
    public event EventHandler<MouseEventArgs> EventLeftMouseButtonDoubleClick;
    public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDown;
    public event EventHandler<MouseEventArgs> EventMiddleMouseButtonUp;
    public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDoubleClick;
    public event EventHandler<MouseEventArgs> EventRightMouseButtonDown;
    public event EventHandler<MouseEventArgs> EventRightMouseButtonUp;
    public event EventHandler<MouseEventArgs> EventRightMouseButtonDoubleClick;
    public event EventHandler<MouseEventArgs> EventMouseHoverBegin;
    public event EventHandler<MouseEventArgs> EventMouseLeave;
    public event EventHandler<MultitouchEventArgs> EventMultitouch;

    #region IViewportProperties

    public bool IsMouseOver { get; private set; }

    /// <summary>
    /// Gets mouse position inside the viewport
    /// </summary>
    public Vector2 ViewMousePosition { get; private set; }

    public Vector2 ViewSize { get; private set; }

    /// <summary>
    /// Copies the bitmap pixel by pixel into rows indexed [y][x]; a 640x480 image gives 480 rows of
    /// 640 colors. GetPixel makes large images slow to set.
    /// </summary>
    public Bitmap BackgroundImage
    {
      set
      {
        int ImageWidth = value.Width;
        int ImageHeight = value.Height;
        var iBkBitmap = new System.Drawing.Color[ImageHeight][];
        for (int y = 0; y < ImageHeight; y++)
        {
          iBkBitmap[y] = new System.Drawing.Color[ImageWidth];
          for (int x = 0; x < ImageWidth; x++)
          {
            var pixelColor = value.GetPixel(x, y);
            iBkBitmap[y].SetValue(pixelColor, x);
          }
        }
        zkitViewport3D.SetBackgroundTable(iBkBitmap);
      }
    }

    #endregion

    #region IViewportCamera

    /// <summary>
    /// Set to orthogonal or perspective projection
    /// </summary>
    /// <param name="projectionType">Orthogonal or Perspective</param>
    public void SetProjectionType(ProjectionType projectionType)
    {
      // Any projection value other than these two leaves the current mode unchanged.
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
    /// Sets camera position location, direction and up vector
    /// </summary>
    /// <param name="location">Position location</param>
    /// <param name="direction">Direction</param>
    /// <param name="upVector">Up vector</param>
    public void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector)
    {
      zkitViewport3D.SetCameraOrientation(location, direction, upVector);
    }

    /// <summary>
    /// Sets viewing scale (for orthogonal _viewport) or distance from viewing point (for perspective)
    /// </summary>
    /// <param name="viewScale">View scale</param>
    public void SetCameraViewScale(double viewScale)
    {
      zkitViewport3D.SetCameraViewScale(viewScale);
    }

    /// <summary>
    /// Sets viewing angle for perspective view
    /// </summary>
    /// <param name="viewAngle">View angle</param>
    public void SetCameraViewAngle(double viewAngle)
    {
      zkitViewport3D.SetCameraViewAngle(viewAngle);
    }

    #endregion

    #region IViewportCursor

    /// <summary>
    /// Sets current OS cursor
    /// </summary>
    /// <param name="cursorId">Cursor id</param>
    public void SetCursor(int cursorId)
    {
      // Stored as well as applied so a rebuilt window gets the same cursor back.
      currentCursor = cursorId;
      zkitViewport3D.SetCursor(cursorId);
    }

    /// <summary>
    /// Creates cursor object from bitmap given containing color key
    /// Colour key is color that will be transparent. 
    /// </summary>
    /// <param name="hotSpotX">x</param>
    /// <param name="hotSpotY">y</param>
    /// <param name="bitmap">cursor bitmap</param>
    /// <param name="colorKeyRed">color key red</param>
    /// <param name="colorKeyGreen">color key green</param>
    /// <param name="colorKeyBlue">color key blue</param>
    /// <returns>handle to new cursor</returns>
    public int CreateCursorFromBitmap(int hotSpotX, int hotSpotY, Bitmap bitmap, int colorKeyRed, int colorKeyGreen, int colorKeyBlue)
    {
      // Alpha is fully opaque here; only the RGB values must match for a pixel to become
      // transparent. FromArgb throws if any channel is outside 0 to 255.
      System.Drawing.Color colKey = System.Drawing.Color.FromArgb(colorKeyRed, colorKeyGreen, colorKeyBlue);
      return zkitViewport3D.CreateCursorFromBitmap(hotSpotX, hotSpotY, bitmap, colKey);
    }

    public int LoadCursor(string fileName)
    {
      return zkitViewport3D.CreateCursorFromFile(fileName);
    }

    /// <summary>
    /// Create Cursor based on IBitmap 
    /// More cursors might be in enum later on
    /// </summary>
    /// <param name="bitmapCursor">bitmap cursor</param>
    /// <returns>cursor id</returns>
    public int CreateCursor(BitmapCursor bitmapCursor)
    {
      // Maps the public enum onto the interop enum one by one; a value added to BitmapCursor
      // without a case here throws.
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

        // SizeWestEast is passed to the native side as SizeWestEast.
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
          throw new ArgumentOutOfRangeException("bitmapCursor");
      }
    }

    public void SetCustomCursorLines(System.Collections.Generic.IEnumerable<Segment3> customCursorLines)
    {
      zkitViewport3D.SetCustomCursorLines(customCursorLines);
    }

    #endregion

    #region IViewportSettings

    /// <summary>
    /// Only meaningful after the window is built; set from the native touch registration result.
    /// </summary>
    public bool IsMultitouchFound { get; private set; }

    /// <summary>
    /// Read only when the window is built, so changing it afterwards has no effect until the window
    /// is rebuilt.
    /// </summary>
    public bool MultitouchEnabled { get; set; }

    public bool PartialScreenRefresh
    {
      get { return zkitViewport3D.PartialScreenRefresh; }
      set { zkitViewport3D.PartialScreenRefresh = value; }
    }

    public bool SoftwareRendering
    {
      get { return zkitViewport3D.SoftwareRendering; }
      set { zkitViewport3D.SoftwareRendering = value; }
    }

    public bool PreemptiveRendering
    {
      get { return zkitViewport3D.PreemptiveRendering; }
      set { zkitViewport3D.PreemptiveRendering = value; }
    }

    public bool UseDx11Rendering
    {
      get { return zkitViewport3D.UseDX11Rendering; }
      set { zkitViewport3D.UseDX11Rendering = value; }
    }

    public GraphicsInterface GraphicsInterface
    {
      // Always OpenGL for this class, whatever UseDx11Rendering is set to.
      get { return GraphicsInterface.OpenGL_1_1; }
    }

    #endregion



    protected override void OnRender(DrawingContext drawingContext)
    {
      zkitViewport3D.OnRender();
    }

    protected override HandleRef BuildWindowCore(HandleRef hwndParent)
    {
      HandleRef handle = zkitViewport3D.CreateZKitView(hwndParent);
      // Touch registration happens here because it needs the native window handle just created.
      if (MultitouchEnabled)
      {
        // don't require multitouch (fine & coarse) -> RegisterTouchWindow(false, true)
        IsMultitouchFound = zkitViewport3D.RegisterTouchWindow(false, true) != 0;
      }
      else
      {
        IsMultitouchFound = false;
      }

      // Reapplies any cursor set before the window existed.
      zkitViewport3D.SetCursor(currentCursor);

      return handle;
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    {
      // Unregisters only when registration succeeded, matching BuildWindowCore.
      if (IsMultitouchFound)
      {
        zkitViewport3D.UnregisterTouchWindow();
      }

      zkitViewport3D.DestroyZKitView();
    }

    /// <summary>
    /// The native wrapper and the thread filter are released only on explicit disposal, not from
    /// the finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ComponentDispatcher.ThreadFilterMessage -= HandleMessages;

        zkitViewport3D.Dispose(); // has to be disposed only if called by user codes and not by the garbage collection
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Messages are never marked handled except WM_TOUCH with a listener, and the return value is
    /// always zero.
    /// </summary>
    protected override IntPtr WndProc(IntPtr windowHandle, int msg, IntPtr paramW, IntPtr paramL, ref bool handled)
    {
      switch (msg)
      {
        case Win32API.WM_MOUSEMOVE    :
          // Mouse messages carry client coordinates in native pixels, low word X and high word Y,
          // sign extended for negative values.
          IsMouseOver = true;
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          if (EventMouseMove != null) EventMouseMove(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_MOUSEWHEEL:
          //The low-order word of wParam has flags like (MK_CONTROL, MK_SHIFT)
          //The high-order word contains the distance the wheel is rotated
          //The paramL low-order word contains the X-coordinate of the pointer, relative to the upper-left corner of the screen
          //The paramL high-order word contains the Y-coordinate of the pointer, relative to the upper-left corner of the screen
          Point mouseLocation = new Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          Point localMouseLocation;
          if (IsMouseOverViewport(mouseLocation, out localMouseLocation))
          {
            ViewMousePosition = new Vector2(localMouseLocation.X, localMouseLocation.Y);
            // do not duplicate wheel event when using multitouch
            if (EventMouseWheel != null && !IsTouchMessage("WM_MOUSEWHEEL")) EventMouseWheel(this, new MouseEventArgs(Win32API.GetHighWord(paramW), ViewMousePosition, ViewSize));
          }

          break;

        case Win32API.WM_LBUTTONDOWN  :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate LBUTTONDOWN event when using multitouch
          if (EventLeftMouseButtonDown != null && !IsTouchMessage("WM_LBUTTONDOWN")) EventLeftMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));

          // Also raised as a WPF routed event so WPF handlers see the click that the native window
          // consumed.
          var e = new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, MouseButton.Left)
          {
            RoutedEvent = MouseLeftButtonDownEvent
          };

          RaiseEvent(e);
          break;

        case Win32API.WM_LBUTTONUP    :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate LBUTTONUP event when using multitouch
          if (EventLeftMouseButtonUp != null && !IsTouchMessage("WM_LBUTTONUP")) EventLeftMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_LBUTTONDBLCLK:
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate LBUTTONDBLCLK event when using multitouch
          if (EventLeftMouseButtonDoubleClick != null && !IsTouchMessage("WM_LBUTTONDBLCLK")) EventLeftMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_MBUTTONDOWN  :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate MBUTTONDOWN event when using multitouch
          if (EventMiddleMouseButtonDown != null && !IsTouchMessage("WM_MBUTTONDOWN")) EventMiddleMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_MBUTTONUP    :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate MBUTTONUP event when using multitouch
          if (EventMiddleMouseButtonUp != null && !IsTouchMessage("WM_MBUTTONUP")) EventMiddleMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));

          break;

        case Win32API.WM_MBUTTONDBLCLK:
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate MBUTTONDBLCLK event when using multitouch
          if (EventMiddleMouseButtonDoubleClick != null && !IsTouchMessage("WM_MBUTTONDBLCLK")) EventMiddleMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_RBUTTONDOWN  :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate RBUTTONDOWN event when using multitouch
          if (EventRightMouseButtonDown != null && !IsTouchMessage("WM_RBUTTONDOWN")) EventRightMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));

          break;

        case Win32API.WM_RBUTTONUP    :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate RBUTTONUP event when using multitouch
          if (EventRightMouseButtonUp != null && !IsTouchMessage("WM_RBUTTONUP")) EventRightMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_RBUTTONDBLCLK:
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate RBUTTONDBLCLK event when using multitouch
          if (EventRightMouseButtonDoubleClick != null && !IsTouchMessage("WM_RBUTTONDBLCLK")) EventRightMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_MOUSEHOVER   :
          ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          // do not duplicate MOUSEHOVER event when using multitouch
          if (EventMouseHoverBegin != null && !IsTouchMessage("WM_MOUSEHOVER")) EventMouseHoverBegin(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_MOUSELEAVE   :
          // Keeps the last known position, so the leave event reports where the pointer was last
          // seen.
          IsMouseOver = false;
          // do not duplicate MOUSELEAVE event when using multitouch
          if (EventMouseLeave != null && !IsTouchMessage("WM_MOUSELEAVE")) EventMouseLeave(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
          break;

        case Win32API.WM_SIZE         :
          // ViewSize is zero until the first WM_SIZE arrives, so wheel hit tests fail before then.
          ViewSize = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
          zkitViewport3D.OnSize(ViewSize);
          break;

        case Win32API.WM_TOUCH        :
          if (EventMultitouch != null)
          {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/dd317334.aspx
            // Windows Touch assigns each touch point on the digitizer a unique identifier (by means of the dwID member of the TOUCHINPUT structure).
            // This identification persists until the user removes the contact point.
            int inputsCount = Win32API.GetLowWord(paramW);
            var inputs = zkitViewport3D.GetTouchInputs(paramL, inputsCount);
            var multitouchInputs = new System.Collections.Generic.List<MultitouchInput>();

            foreach (var input in inputs)
            {
              // Touch coordinates arrive in hundredths of a screen pixel, e.g. 123456 means
              // 1234.56, and are mapped into local native pixels.
              Point screenInPixel = this.PointFromScreen(new Point(input.X / 100.0, input.Y / 100.0));
              Point pointInPixels = TransformToNativePixels(screenInPixel);
              var screenPoint = new Vector2(pointInPixels.X, pointInPixels.Y);

              // Contact size uses the same hundredths scaling but stays unconverted.
              var contactPoint = new Vector2(input.ContactX / 100.0, input.ContactY / 100.0);
              var multitouchInput = new MultitouchInput(
                input.Id,
                screenPoint,
                contactPoint,
                ViewSize,
                (input.Mask & Win32API.TOUCHINPUTMASKF_CONTACTAREA) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_MOVE   ) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_DOWN   ) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_UP     ) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_INRANGE) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_PRIMARY) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_NOCOALESCE) != 0,
                (input.Flags & Win32API.TOUCHEVENTF_PALM)   != 0);

              multitouchInputs.Add(multitouchInput);
            }

            var multitouchEventArgs = new MultitouchEventArgs(multitouchInputs);
            EventMultitouch(this, multitouchEventArgs);

            // Marking it handled stops default processing only when someone listens to touch
            // events.
            handled = true;
          }

          break;

        // Falls through without marking handled and does nothing else.
        case Win32API.WM_GESTURENOTIFY   :
          // Disable Windows Touch Gestures
          // 1) Press and hold for right-click
          // 2) Slide to Scroll
          // 3) Pinch to Zoom
          // 4) Rotate
          break;
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// The string argument is not used; the answer comes only from the extra info of the current
    /// message.
    /// </summary>
    private bool IsTouchMessage(string fromWhere)
    {
      bool isTouch = false;

      if (zkitViewport3D != null)
      {
        var extraInfo = zkitViewport3D.GetMessageExtraInfo();
        // Info from MSDN: Windows uses the lower 24 bits. In the Windows 7 operating system and Windows Server 2008 R2, if the message was synthesized by touch, bit 7 is set; it is clear for the pen. If the message has been synthesized, bit 31 will be set.
        // https://msdn.microsoft.com/en-gb/library/windows/desktop/dd940436(v=vs.85).aspx    
        if ((extraInfo & 0xFFFFFF80) == (Win32API.MOUSEEVENTF_FROMTOUCH | 0x80)) isTouch = true;
      }

      return isTouch;
    }

    /// <summary>
    /// OpenGL needs an HwndHost for the rendering.
    /// OpenGL viewport is created as separate window,
    /// and the window keep getting the focus from the parent window even though it does not handle mouse events.
    /// Some parts of the viewport are covered by the WPF components.
    /// Route mouse and keyboard events to windows under the viewport.
    /// </summary>
    private void HandleMessages(ref System.Windows.Interop.MSG msg, ref bool handled)
    {
      switch (msg.message)
      {
        case Win32API.WM_KEYDOWN      : 
        case Win32API.WM_KEYUP        :
          // Modifier changes are forwarded only while the pointer is over the viewport.
          if (IsMouseOver)
          {
            int virtKeyCode = msg.wParam.ToInt32();
            if ((virtKeyCode == Win32API.VK_SHIFT || virtKeyCode == Win32API.VK_CONTROL) &&   // only shift and control keys are handled
                EventMouseModifierKey != null)
            {
              // Reports the modifier state after the key changes, in MK_ flag form.
              EventMouseModifierKey(this, new MouseEventArgs(Win32API.WpfToWin32(Keyboard.Modifiers), ViewMousePosition, ViewSize));
            }
          }
          break;

        case Win32API.WM_MOUSEWHEEL   :
        {
          // A wheel message under the pointer is redirected to the viewport even when another
          // window has focus.
          if (IsMouseOverViewport(new System.Windows.Point(msg.pt_x, msg.pt_y))) // pt_x, pt_y are in screen coordinates
          {
            msg.hwnd = Handle;
          }
          else
          {
            // When the viewport has focus but the pointer is elsewhere, the wheel goes to the
            // parent so the WPF content under the pointer scrolls.
            if (msg.hwnd == Handle) // focus is on the viewport
            {
              IntPtr parent = Win32API.GetParent(Handle); // transfer focus from the Opengl viewport window to the parent window
              if (parent != IntPtr.Zero)
              {
                Win32API.SendMessage(parent, msg.message, msg.wParam, msg.lParam);
                handled = true;
              }
              
            }
          }
        }
          break;
      }
    }

    private bool IsMouseOverViewport(Point point)
    {
      Point local;
      return IsMouseOverViewport(point, out local);
    }

    /// <param name="screenPoint">Screen coordinates in Device Independent Units</param>
    private bool IsMouseOverViewport(Point screenPoint, out Point point)
    {
      if (IsVisible)
      {
        // Converts Device Independent Units (DIU) into Native Pixels
        var localPos = this.PointFromScreen(screenPoint);
        point = TransformToNativePixels(localPos);

        // Edges are exclusive: a point at 0 or exactly at ViewSize counts as outside.
        if (point.X > 0 && point.X < ViewSize.X && point.Y > 0 && point.Y < ViewSize.Y) return true;
      }

      // A hidden viewport or a point outside it yields false and the default point.
      point = default(System.Windows.Point);
      return false;
    }

    /// <summary>
    /// Converts the native pixel coordinates packed in paramL into Device Independent Units (DIU)
    /// </summary>
    private Vector2 TransformToDiu(IntPtr paramL)
    {
      var presentationSource = PresentationSource.FromVisual(this);
      if (presentationSource?.CompositionTarget != null)
      {
        var nativePixelPoint = new System.Windows.Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));


        //  TransformFromDevice describes the transformation from native pixels
        //  into the device independent pixels used by WPF.
        Matrix fromDeviceMatrix = presentationSource.CompositionTarget.TransformFromDevice;
        var point = fromDeviceMatrix.Transform(nativePixelPoint);
        return new Vector2(point.X, point.Y);
      }
      else
      {
        // Fails when the control is not attached to a presentation source, e.g. before it is
        // shown.
        throw new NullReferenceException("no composition target");
      }
    }

    /// <summary>
    /// Converts Device Independent Units (DIU) into Native Pixels
    /// </summary>
    private System.Windows.Point TransformToNativePixels(System.Windows.Point duiPoint)
    {
      var presentationSource = PresentationSource.FromVisual(this);
      if (presentationSource?.CompositionTarget != null)
      {
        //  TransformToDevice describes the transformation from device independent pixels used by WPF into the native pixels.
        return presentationSource.CompositionTarget.TransformToDevice.Transform(duiPoint);
      }
      else
      {
        // Same rule as TransformToDiu: callers must run only while the control is connected.
        throw new NullReferenceException("no composition target");
      }
    }
  }
}
