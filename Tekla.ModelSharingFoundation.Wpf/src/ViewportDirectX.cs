using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Primitives;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.InteropDx;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Wpf
{
    /// <summary>
    /// Implements the view port using DirectX for graphical operations
    /// </summary>
    public class ViewportDirectX : HwndHost, IViewport3D
    {
        #region Definitions
        
        /// <summary>
        /// Possible visualization presentations
        /// </summary>
        public enum Presentations
        {
            /// <summary>
            /// Basic presentation (no transparency)
            /// </summary>
            Basic = 0,

            /// <summary>
            /// Default presentation with transparency support
            /// </summary>
            Default = 1,

            /// <summary>
            /// Transparent presentation for screenshots
            /// </summary>
            Transparent = 2
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Possible visualization presentations
        /// </summary>
        public Presentations Presentation
        {
            get { return (Presentations)ViewDX.Presentation; }
            set { ViewDX.Presentation = (int)value; }
        }

        /// <summary>
        /// Captures the viewport as an image
        /// </summary>
        /// <param name="size">The size of the requested image</param>
        /// <param name="camera">The camera that should be used for capturing. Uses the current camera if null.</param>
        /// <returns>The captured image</returns>
        public System.Drawing.Image Capture(System.Drawing.Size size, Camera camera = null)
        {
            lock (renderLock)
            {
                // Drawing engine is not thread safe, so rendering must be frozen when access to other thread
                freezRendering = true;
   
                // A null camera changes nothing, so the capture is taken with the camera the view
                // already has.
                this.ChangeCamera(camera);

                // The image is captured while the temporary camera is applied. Swapping this line with
                // the restore below would capture from the normal view instead.
                var image = ViewDX.Capture(size.Width, size.Height);

                // The stored currentCamera is reapplied only when a different camera was used for the
                // capture. With a null camera the view was never changed, so there is nothing to
                // restore.
                this.ChangeCamera(camera != null ? currentCamera : null);

                // Rendering resumes here, and the next Render tick can draw again.
                freezRendering = false;

                return image;
            }
        }
        #endregion

        #region IViewport3D

        #region Events
#pragma warning disable CS0067

        /// <summary>
        /// Event fired when a modifier key is pressed (Shift, Alt, etc.)
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseModifierKey;

        /// <summary>
        /// Event fired when the mouse has moved 
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseMove;

        /// <summary>
        /// Event fired when the mouse wheel has moved
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseWheel;

        /// <summary>
        /// Event fired when the left mouse button has been pressed
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonDown;

        /// <summary>
        /// Event fired when the left mouse button has been released
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonUp;

        /// <summary>
        /// Event fired when an object has been left clicked twice
        /// </summary>
        public event EventHandler<MouseEventArgs> EventLeftMouseButtonDoubleClick;

        /// <summary>
        /// Event fired when the middle mouse button has been pressed
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDown;

        /// <summary>
        /// Event fired when the middle mouse button has been released
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonUp;

        /// <summary>
        /// Event fired when an object has been middle clicked twice
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMiddleMouseButtonDoubleClick;

        /// <summary>
        /// Event fired when the right mouse button has been pressed
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonDown;

        /// <summary>
        /// Event fired when the right mouse button has been released
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonUp;

        /// <summary>
        /// Event fired when an object has been right clicked twice
        /// </summary>
        public event EventHandler<MouseEventArgs> EventRightMouseButtonDoubleClick;

        /// <summary>
        /// Event fired when the mouse cursor position is kept still
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseHoverBegin;

        /// <summary>
        /// Event fired when the mouse has left the view port
        /// </summary>
        public event EventHandler<MouseEventArgs> EventMouseLeave;

        /// <summary>
        /// Event fired when multitouch state has changed.
        /// </summary>
        public event EventHandler<MultitouchEventArgs> EventMultitouch;

#pragma warning restore CS0067
        #endregion

        #region Properties
        /// <summary>
        /// Gets the used GraphicsInterface (currently always DirectX 10.0)
        /// </summary>
        public GraphicsInterface GraphicsInterface
        {
            // The interface is reported as fixed; no other graphics interface is ever returned.
            get { return GraphicsInterface.DirectX_10_0; }
        }

        /// <summary>
        /// True if mouse is over the view port, false otherwise
        /// </summary>
        public bool IsMouseOver { get; private set; }

        /// <summary>
        /// Mouse position at the last mouse event.
        /// </summary>
        public Vector2 ViewMousePosition { get; private set; }

        /// <summary>
        /// The client size of the view port,
        /// </summary>
        public Vector2 ViewSize { get; private set; }

        /// <summary>
        /// Setter for a bitmap to be drawn as the background image. Currently not used.
        /// </summary>
        public System.Drawing.Bitmap BackgroundImage
        {
            set
            {
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the camera projection type.
        /// </summary>
        /// <param name="projectionType">The new camera projection type.</param>
        public void SetProjectionType(ProjectionType projectionType)
        {
            // The setting is always stored in currentCamera, even before the DirectX view exists.
            // BuildWindowCore and OnWindowPositionChanged then reapply it through ChangeCamera.
            currentCamera.SetProjectionType(projectionType);
            if (viewDx != null)
            {
                // Only Orthogonal and Perspective are passed on to the view. Any other value is
                // stored in currentCamera but does not change the view.
                if (projectionType == ProjectionType.Orthogonal)
                {
                    ViewDX.SetOrthogonal();
                }
                if (projectionType == ProjectionType.Perspective)
                {
                    ViewDX.SetPerspective();
                }
            }

            Refresh();
        }

        /// <summary>
        /// Sets the position and orientation of the camera.
        /// </summary>
        /// <param name="location">The new location of the camera.</param>
        /// <param name="direction">The new direction of the camera.</param>
        /// <param name="upVector">The up vector of the camera.</param>
        public void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector)
        {
            // The orientation is stored first so that it survives until the view is created.
            currentCamera.SetCameraOrientation(location, direction, upVector);
            if (viewDx != null)
                ViewDX.SetCameraOrientation(location, direction, upVector);

            Refresh();
        }

        /// <summary>
        /// Sets the field of view in the (x, y) directions. Note that the field of view
        /// must be set after the ViewSize is set, otherwise it will be ignored.
        /// </summary>
        /// <param name="viewScale">Field of view in x and y directions.</param>
        public void SetCameraViewScale(double viewScale)
        {
            // The view scale is kept in currentCamera, so it is reapplied whenever the window is
            // rebuilt or moved.
            currentCamera.SetCameraViewScale(viewScale);
            if (viewDx != null)
                ViewDX.SetCameraViewScale(viewScale);

            Refresh();
        }

        /// <summary>
        /// Sets the field of view in the (x, y) directions. Note that the field of view
        /// must be set after the ViewSize is set, otherwise it will be ignored.
        /// </summary>
        /// <param name="viewAngle">Field of view in rad.</param>
        public void SetCameraViewAngle(double viewAngle)
        {
            // The view angle is also kept in currentCamera and applied to the view only once it
            // exists.
            currentCamera.SetCameraViewAngle(viewAngle);
            if (viewDx != null)
                ViewDX.SetCameraViewAngle(viewAngle);

            Refresh();
        }

        /// <summary>
        /// Sets the cursor.
        /// </summary>
        /// <param name="cursorId">The identifier of the cursor.</param>
        public void SetCursor(int cursorId)
        {
        }

        /// <summary>
        /// Creates a cursor from the bitmap data. 
        /// </summary>
        /// <param name="hotSpotX">x Position of the hot spot in the bitmap.</param>
        /// <param name="hotSpotY">y Position of the hot spot in the bitmap.</param>
        /// <param name="bitmap">The bitmap for the cursor. Size at most 32 x 32.</param>
        /// <param name="colorKeyRed">The red component of the bitmap color in hexadecimal for the transparent color.</param>
        /// <param name="colorKeyGreen">The green component of the bitmap color in hexadecimal for the transparent color.</param>
        /// <param name="colorKeyBlue">The blue component of the bitmap color in hexadecimal for the transparent color.</param>
        /// <returns>Identifies the created cursor.</returns>
        public int CreateCursorFromBitmap(int hotSpotX, int hotSpotY, System.Drawing.Bitmap bitmap, int colorKeyRed, int colorKeyGreen, int colorKeyBlue)
        {
            return 0;
        }

        /// <summary>
        /// Loads a cursor from .ani or .cur file.
        /// </summary>
        /// <param name="fileName">File name of the ani or cor -file</param>
        /// <returns>Cursord id</returns>
        public int LoadCursor(string fileName)
        {
            return 0;
        }

        /// <summary>
        /// Creates a cursor from bitmaps. Bitmaps are given as an array. Bitmaps in the array 
        /// are indexed from top left to right and then each row from top to bottom (i.e. 
        /// small spritesheet). 
        /// </summary>
        /// <param name="bitmapCursor">The bitmap cursor</param>
        /// <returns>The index of the cursor</returns>
        public int CreateCursor(BitmapCursor bitmapCursor)
        {
            return 0;
        }

        /// <summary>
        /// Creates a custom cursor from the given lines.
        /// </summary>
        /// <param name="customCursorLines">The lines to create the cursor from</param>
        public void SetCustomCursorLines(IEnumerable<Segment3> customCursorLines)
        {
        }

        #endregion

        #endregion

        private readonly View view;

        private readonly Dictionary<ReferenceFile, ReferenceFileProperties> referenceFiles = new Dictionary<ReferenceFile, ReferenceFileProperties>();

        private IDisposable windowDx;
        private IDisposable engineDx;
        private IDisposable viewDx;

        private TransactionHandler transactionHandler;

        private bool refresh;

        private readonly Camera currentCamera = new Camera();

        private DateTime lastRender = DateTime.Now;

        private bool freezRendering;

        private readonly object renderLock = new object();

        public ViewportDirectX(View view)
        {
            this.ViewSize = default(Vector2);
            this.Focusable = true;
            this.view = view;
        }

        /// <summary>
        /// Initializes the ViewportDirectX.
        /// </summary>
        /// <returns>True if the DirectX engine was initialized, false otherwise</returns>
        public bool Initialize()
        {
            engineDx = new EngineDX();
            return EngineDX.Initialize();
        }
        
        /// <summary>
        /// WindowDx member cast to WindowDX
        /// </summary>
        private WindowDX WindowDX
        {
            get
            {
                return (WindowDX)windowDx;
            }
        }

        /// <summary>
        /// EngineDx member cast to EngineDX
        /// </summary>
        private EngineDX EngineDX
        {
            get
            {
                return (EngineDX)engineDx;
            }
        }

        /// <summary>
        /// viewDx member cast to viewDX
        /// </summary>
        private ViewDX ViewDX
        {
            get
            {
                return (ViewDX)viewDx;
            }
        }
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // A window destroyed after an earlier build (e.g. when reparented) released its engine,
            // so the rebuilt window gets a new one; the content is loaded into it below.
            if (engineDx == null && transactionHandler != null)
                Initialize();
            if (EngineDX == null || !EngineDX.IsInitialized)
                throw new Exception("DirectX engine not initialized");

            
            windowDx = new WindowDX();

            HandleRef hostHandle = WindowDX.Create(hwndParent);
            // Each side is at least 100 pixels, because ActualWidth and ActualHeight can still be
            // zero before layout. For example, a width of 0 becomes 100. WM_SIZE later resizes the
            // view to the real client size.
            viewDx = EngineDX.CreateView(WindowDX, Math.Max((int)ActualWidth, 100), Math.Max((int)ActualHeight, 100));

            // The world bounding box is set before any content is loaded. OnModelGeometryChanged
            // sets it again after the set of files changes.
            ViewDX.SetWorldSize(view.CalculateWorldBoundingBox());
           
            // Calling HandleMessages here ensures that mouse wheel (and others) messages always are routed to the main window
            // and not to a popup window, even if the mouse is over the popup window.  

            ComponentDispatcher.ThreadFilterMessage += HandleMessages;
            // Drawing is driven by WPF's per-frame Rendering callback, not by WM_PAINT.
            CompositionTarget.Rendering += Render;

            // Content is loaded on a background task so that the window appears at once. The
            // loader calls Refresh after each batch, so the model appears piece by piece.
            Task.Factory.StartNew(() =>
            {
                AddContent(view.ReferenceFiles);
            });

            // The handler is attached after the initial load has started. The first change
            // notification therefore finds the files that AddContent has already registered.
            view.OnModelGeometryChanged += OnModelGeometryChanged;

            // Render does nothing until this handler exists, even though the window and view are
            // already built.
            transactionHandler = new TransactionHandler(view, EngineDX, ViewDX);
            
            // This applies any camera settings that were made before the view existed. Until now
            // they were held only in currentCamera.
            this.ChangeCamera(currentCamera);
            
            Refresh();

            return hostHandle;
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // BuildWindowCore attaches these again for a rebuilt window.
            ComponentDispatcher.ThreadFilterMessage -= HandleMessages;
            CompositionTarget.Rendering -= Render;
            view.OnModelGeometryChanged -= OnModelGeometryChanged;
            if (viewDx != null)
            {
                // The view is released before the engine that created it, and the window is
                // released last.
                viewDx.Dispose();
                viewDx = null;
            }
            if (engineDx != null)
            {
                engineDx.Dispose();
                engineDx = null;
            }
            if (windowDx != null)
            {
                windowDx.Dispose();
                windowDx = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are detached on every path, including finalization. This stops static
            // WPF events from holding this instance or calling into released DirectX objects.
            ComponentDispatcher.ThreadFilterMessage -= HandleMessages;
            CompositionTarget.Rendering -= Render;
            view.OnModelGeometryChanged -= OnModelGeometryChanged;

            if (disposing)
            {
                // The same release order as DestroyWindowCore is used. The null checks make a
                // second release harmless.
                if (viewDx != null)
                {
                    viewDx.Dispose();
                    viewDx = null;
                }
                if (engineDx != null)
                {
                    engineDx.Dispose();
                    engineDx = null;
                }
                if (windowDx != null)
                {
                    windowDx.Dispose();
                    windowDx = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override IntPtr WndProc(IntPtr windowHandle, int msg, IntPtr paramW, IntPtr paramL, ref bool handled)
        {
            switch (msg)
            {
                case Win32API.WM_MOUSEMOVE:
                    IsMouseOver = true;
                    // The low and high words of lParam hold the client-area x and y as signed
                    // shorts, in device pixels.
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    var callback = EventMouseMove;
                    if (callback != null)
                        callback(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MOUSEWHEEL:
                    // Point (x, y) for WM_MOUSEWHEEL is in screen coordinates and not client area coordinates as in other messages

                    var wheelPoint = new Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    Point screenPoint;

                    // Only process the wheel messages when the mouse is over the directx view
                    if (IsMouseOverViewport(wheelPoint, out screenPoint))
                    {
                        ViewMousePosition = new Vector2(screenPoint.X, screenPoint.Y);
                        if (EventMouseWheel != null && !IsTouchMessage("WM_MOUSEWHEEL"))
                            EventMouseWheel(this, new MouseEventArgs(Win32API.GetHighWord(paramW), ViewMousePosition, ViewSize));
                    }
                    break;

                case Win32API.WM_LBUTTONDOWN:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventLeftMouseButtonDown != null && !IsTouchMessage("WM_LBUTTONDOWN"))
                        EventLeftMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));

                    // Raise a WPF even so that WPF does not emulate that a popup has been activated / deactivated
                    MouseButtonEventArgs newEvent = new MouseButtonEventArgs(
                        InputManager.Current.PrimaryMouseDevice, 0, MouseButton.Left) 
                        {RoutedEvent = MouseLeftButtonDownEvent};
                    this.RaiseEvent(newEvent);

                    break;

                case Win32API.WM_LBUTTONUP:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventLeftMouseButtonUp != null && !IsTouchMessage("WM_LBUTTONUP"))
                        EventLeftMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_LBUTTONDBLCLK:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventLeftMouseButtonDoubleClick != null && !IsTouchMessage("WM_LBUTTONDBLCLK"))
                        EventLeftMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MBUTTONDOWN:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventMiddleMouseButtonDown != null && !IsTouchMessage("WM_MBUTTONDOWN"))
                        EventMiddleMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MBUTTONUP:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventMiddleMouseButtonUp != null && !IsTouchMessage("WM_MBUTTONUP"))
                        EventMiddleMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MBUTTONDBLCLK:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventMiddleMouseButtonDoubleClick != null && !IsTouchMessage("WM_MBUTTONDBLCLK"))
                        EventMiddleMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_RBUTTONDOWN:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventRightMouseButtonDown != null && !IsTouchMessage("WM_RBUTTONDOWN"))
                        EventRightMouseButtonDown(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_RBUTTONUP:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventRightMouseButtonUp != null && !IsTouchMessage("WM_RBUTTONUP"))
                        EventRightMouseButtonUp(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_RBUTTONDBLCLK:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventRightMouseButtonDoubleClick != null && !IsTouchMessage("WM_RBUTTONDBLCLK"))
                        EventRightMouseButtonDoubleClick(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MOUSEHOVER:
                    ViewMousePosition = new Vector2(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
                    if (EventMouseHoverBegin != null && !IsTouchMessage("WM_MOUSEHOVER"))
                        EventMouseHoverBegin(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_MOUSELEAVE:
                    // WM_MOUSELEAVE does not update the position, so the event carries the last
                    // known position.
                    IsMouseOver = false;
                    if (EventMouseLeave != null && !IsTouchMessage("WM_MOUSELEAVE"))
                        EventMouseLeave(this, new MouseEventArgs(paramW.ToInt32(), ViewMousePosition, ViewSize));
                    break;

                case Win32API.WM_SIZE:               
                    short width = Win32API.GetLowWord(paramL);
                    short height = Win32API.GetHighWord(paramL);
                    // ViewSize is kept in device pixels. IsMouseOverViewport compares against it
                    // after converting to native pixels.
                    ViewSize = new Vector2(width, height);
                    // WM_SIZE can arrive only after BuildWindowCore has created the view. The
                    // resize and a redraw are applied together.
                    ViewDX.Resize(width, height);
                    Refresh();
                    break;

                case 0x011A:
                    // Message WM_GESTURENOTIFY is not handled. 
                    break;

                case Win32API.WM_TOUCH:
                    // Message WM_TOUCH retrieves information about touch activity. 
                    break;

            }
            return IntPtr.Zero;
        }

        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            // Moving or resizing the host reapplies the whole stored camera, then requests a
            // redraw.
            this.ChangeCamera(currentCamera);
            Refresh();
            base.OnWindowPositionChanged(rcBoundingBox); 
        }

        /// <summary>
        /// if ViewDX and transactionHandler are initialized, calls transactionHandler.Update() and ViewDX.Render().
        /// </summary>
        private void Render(object sender, EventArgs e)
        {
            lock (renderLock)
            {
                // Capture sets freezRendering while it swaps cameras. Nothing is drawn before
                // BuildWindowCore has created the view and the transaction handler.
                if (freezRendering || viewDx == null || transactionHandler == null)
                    return;
            
                // Read updated values and update them storage
                if (transactionHandler.Update())
                    refresh = true;

                if (refresh)
                {
                    // Rendering is throttled so that at most one frame is drawn every 15 ms, which is
                    // roughly 66 frames per second; CompositionTarget.Rendering can fire more often
                    // than that.
                    if ((DateTime.Now - lastRender).TotalMilliseconds > 15)
                    {
                        lastRender = DateTime.Now;
                        // The refresh flag is cleared only when ViewDX.Render reports success. A frame
                        // that fails, or is skipped by the throttle, keeps the flag set, so drawing is
                        // retried on the next Rendering tick.
                        refresh =! ViewDX.Render();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes/initiates the rendering
        /// </summary>
        private void Refresh()
        {
            refresh = true;
        }

        private void ChangeCamera(Camera camera)
        {
            if (camera != null)
            {
                if (camera.ProjectionType == ProjectionType.Orthogonal)
                {
                    ViewDX.SetOrthogonal();
                }
                else
                {
                    ViewDX.SetPerspective();
                }

                ViewDX.SetCameraOrientation(camera.Location, camera.Direction, camera.Up);
                ViewDX.SetCameraViewAngle(camera.ViewAngle);
                ViewDX.SetCameraViewScale(camera.ViewScale);
            }
        }
        private void AddContent(IEnumerable<ReferenceFile> referenceFiles)
        {
            // Add content asynchronously. That way content is seen sooner if
            // there are heavy files
            foreach (var file in referenceFiles)
            {
                // The file's properties are recorded before its drawables are inserted.
                // OnModelGeometryChanged compares against this entry to detect changes.
                var props = view.ReferenceFileProperties[file];
                this.referenceFiles[file] = props;

                var tml = view.GetDrawableTriMeshes(file);
                // Meshes are grouped by material, and each group is inserted in one call. The
                // meshes are disposed right after insertion, so they must not be used again once
                // the engine has them.
                foreach (var tmlBatch in tml.ToLookup(d => d.Material).Select(group => group.ToList()))
                {
                    this.EngineDX.InsertDrawableTriMeshes(tmlBatch, props);
                    foreach (var trimesh in tmlBatch)
                        trimesh.Dispose();

                    // A refresh is requested after every material batch, so large files show
                    // partial content while they load.
                    Refresh();
                }

                var rebars = view.GetRebarGeometries(file);
                // The rebar geometries are copied into a new dictionary before they are handed to
                // the engine.
                var visibleRebars = rebars.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                this.EngineDX.InsertDrawableRebars(visibleRebars);

                Refresh();
            }
        }
        
        private void UpdateContent(List<ReferenceFile> referenceFiles)
        {           
            foreach (var file in referenceFiles)
            {
                // Get updated properties
                var props = view.ReferenceFileProperties[file];

                // Objects are grouped by their material, so each distinct material needs only one
                // SetObjectColor call covering all of its objects.
                foreach (var updatedMaterial in
                    from o in props.MaterialsByReferenceObject
                    group o by o.Value)
                {
                    // Get identifiers of updated objects from EngineDx
                    var ids = this.EngineDX.GetIdentifiers(from kvp in updatedMaterial 
                        select kvp.Key);

                    // Update material in EngineDX
                    this.ViewDX.SetObjectColor(updatedMaterial.Key.SurfaceColor, ids);

                    Refresh();
                }
                              
                //Update stored properties
                this.referenceFiles[file] = props;
            }
            Refresh();
        }

        private void OnModelGeometryChanged(object sender, EventArgs e)
        {
            var newRefFiles = this.view.ReferenceFiles.ToList();
            // These are files that were shown before but are no longer in the view. Files whose
            // transform changed are added to this list below, so they are removed and reloaded.
            var oldRefFiles = this.referenceFiles.Keys.Except(newRefFiles).ToList();

            // Update fileslist
            foreach (var removed in oldRefFiles)
                referenceFiles.Remove(removed);
            var filesToAdd = new List<ReferenceFile>();

            foreach (var newRefFile in newRefFiles)
            {
                if (referenceFiles.ContainsKey(newRefFile))
                {
                    var oldProps = referenceFiles[newRefFile];
                    var newProps = view.ReferenceFileProperties[newRefFile];
                    // The same properties instance means nothing changed for this file. A new
                    // instance with the same transform is left in the dictionary, and
                    // UpdateContent recolours it.
                    if (!ReferenceEquals(newProps, oldProps))
                    {
                        if (!newProps.Transform.Equals(oldProps.Transform))
                        {
                            // A changed transform cannot be applied in place. The file's drawables
                            // are removed and then inserted again with the new properties.
                            oldRefFiles.Add(newRefFile);
                            filesToAdd.Add(newRefFile);
                        }
                    }
                }
                else
                {
                    // New files are registered here before loading, so a later notification does
                    // not add them twice.
                    referenceFiles.Add(newRefFile, view.ReferenceFileProperties[newRefFile]);
                    filesToAdd.Add(newRefFile);
                }
            }

            // Remove old ref files and their objects
            EngineDX.RemoveDrawables(
                oldRefFiles.SelectMany(r => r.ReferenceObjectCollection).ToList()
                );

            this.Refresh();
            // Only files that are not about to be reloaded are recoloured. Reloaded files receive
            // their colours when they are inserted.
            this.UpdateContent(this.referenceFiles.Keys.Except(filesToAdd).ToList());

            // Update content asynchronously
            Task.Factory.StartNew(() =>
            {
                AddContent(filesToAdd);
            });

            // The world size is recalculated at once, even though the new content is still loading
            // on the background task.
            this.ViewDX.SetWorldSize(this.view.CalculateWorldBoundingBox());
        }

        private bool IsTouchMessage(string fromWhere)
        {
            return false;
        }

        private void HandleMessages(ref MSG msg, ref bool handled)
        {
            // Mouse wheel messages are handled here because they are not always routed to the wheel callback 
            // if a popup window is active.
            const int WmKeyDown = 0x0100;
            const int WmKeyUp = 0x0101;
            const int WmMouseWheel = 0x020A;

            switch (msg.message)
            {
                case WmKeyDown:
                case WmKeyUp:
                    if (IsMouseOver)
                    {
                        var keyCode = msg.wParam.ToInt32();
                        // 0x10 and 0x11 are the virtual-key codes for Shift and Control. Other
                        // keys are ignored, and these keys are reported only while the mouse is
                        // over the view.
                        if (keyCode == 0x10 /* Shift */ || keyCode == 0x11 /* Control */)
                        {
                            var callback = EventMouseModifierKey;
                            if (callback != null)
                                callback(this, new MouseEventArgs(Win32API.WpfToWin32(Keyboard.Modifiers), ViewMousePosition, ViewSize));
                        }
                    }
                    break;

                case WmMouseWheel:
                    // The message is redirected to this window because some drivers post wheel
                    // messages straight to the queue with another target window.
                    if (IsMouseOverViewport(new Point(msg.pt_x, msg.pt_y)))
                        msg.hwnd = Handle; // Needed to receive the correct wheel messages (Intellimouse driver and others that insert windows messages directly to the message queue)
                    else
                        if (msg.hwnd == Handle) // Forward received wheel message to the parent window if this is a popup
                        {
                            IntPtr parentHwnd = Win32API.GetParent(Handle);
                            if (parentHwnd != IntPtr.Zero)
                            {
                                // SendMessage is synchronous, and marking the message handled
                                // stops it from also being dispatched to this window.
                                Win32API.SendMessage(parentHwnd, msg.message, msg.wParam, msg.lParam);
                                handled = true;
                            }
                        }
                    break;
            }
        }

        private bool IsMouseOverViewport(Point point)
        {
            Point screenPoint;
            return IsMouseOverViewport(point, out screenPoint);
        }

        private bool IsMouseOverViewport(Point point, out Point screenPoint)
        {
                if (IsVisible)
                {
                    // The screen point is first converted to device-independent units relative to
                    // this control, then back to device pixels so it can be compared with
                    // ViewSize.
                    var modelPoint = PointFromScreen(point);        
                    screenPoint = TransformToNativePixels(modelPoint);

                    // The bounds are strict, so a point on the left or top edge, such as x = 0,
                    // counts as outside.
                    if (screenPoint.X > 0 && screenPoint.X < ViewSize.X
                    && screenPoint.Y > 0 && screenPoint.Y < ViewSize.Y)
                        return true;
                }

                // When the mouse is outside the view or the control is hidden, the out point is
                // the origin and false is returned.
                screenPoint = new Point();
                return false;
        }

        private Vector2 TransformToDiu(IntPtr paramL)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource == null || presentationSource.CompositionTarget == null)
            {
                // This throws when the control is not connected to a presentation source, for
                // example before it is shown.
                throw new NullReferenceException("no composition target");
            }
            
            System.Windows.Point nativePixels = new System.Windows.Point(Win32API.GetLowWord(paramL), Win32API.GetHighWord(paramL));
            System.Windows.Media.Matrix transformFromDevice = presentationSource.CompositionTarget.TransformFromDevice;

            // Transform  position of native pixels into device-independent pixels
            System.Windows.Point diuPoint = transformFromDevice.Transform(nativePixels);

            return new Vector2(diuPoint.X, diuPoint.Y);
        }

        private System.Windows.Point TransformToNativePixels(System.Windows.Point duiPoint)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource == null || presentationSource.CompositionTarget == null)
            {
                throw new NullReferenceException("no composition target");
            }
            
            // Transform position of device-independent pixels into native pixels
            System.Windows.Point pixels = presentationSource.CompositionTarget.TransformToDevice.Transform(duiPoint);
            return pixels;
        }     
    }
}
