namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;
  using System.Windows.Media;
  using System.Windows.Threading;
  using Tekla;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WPF;
  using Tekla.Common.Geometry;
  using Tekla.Common.Geometry.Topology;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.ModelSharingFoundation.GeometricModel;
  using Tekla.ModelSharingFoundation.Wpf;
  using Camera = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera;

  using Segment3 = Tekla.Common.Geometry.Segment3;

  /// <summary>
  /// Holds all per-view input state: button flags, cached picks, tracked contacts and the animation
  /// snapshots. Its handlers read and write these fields without locks, and every event source
  /// wired here is a WPF event or a dispatcher callback.
  /// </summary>
  internal sealed class WorkspaceManipulator : IWorkspaceManipulator
  {
    #region Fields (34)

    /// <summary>
    /// Passed as the tolerance argument to every hit-test and pick call on the view, with one
    /// exception: the rebar pick inside PickOne passes 5.
    /// </summary>
    private const double SnapTolerance = 16;
    /// <summary>
    /// Spans from -MaxValue to MaxValue on every axis. TryGetShortestSegment returns it only when
    /// it also returns false, so callers that check the result never measure a distance from it.
    /// </summary>
    private static readonly Segment3 MaximumSegment = new Segment3(-Vector3.MaxValue, Vector3.MaxValue);

    private readonly View view;
    private readonly WorkspaceCamera camera;
    private readonly WorkspacePicker picker;
    private readonly WorkspaceMarkups markups;
    private readonly WorkspaceClipPlanes clipPlanes;
    private readonly WorkspaceGrids grids;
    private readonly WorkspaceBehaviors behaviors;
    private readonly Workspace workspace;
    /// <summary>
    /// Taken from workspace.Viewport3D in the constructor rather than passed in separately. It
    /// serves as the input source and cursor host whenever no window provider is attached.
    /// </summary>
    private readonly IViewport3D viewport;
    /// <summary>
    /// Observers receive calls in the order they were attached. Add does not check for duplicates,
    /// so an observer attached twice gets every call twice until it is detached twice.
    /// </summary>
    private readonly List<IInputObserver> inputObservers = new List<IInputObserver>();
    /// <summary>
    /// Caches the viewport cursor built for each MouseCursor. It is used only on the viewport route
    /// and is never cleared.
    /// </summary>
    private readonly Dictionary<MouseCursor, int> mouseCursors = new Dictionary<MouseCursor, int>();
    /// <summary>
    /// Keyed by WorkspaceSwitch&lt;T&gt; instances with boxed values. A missing key means the
    /// switch still holds its DefaultValue.
    /// </summary>
    private readonly Dictionary<Object, Object> switches = new Dictionary<Object, Object>();
    /// <summary>
    /// The stopwatch running is the sign that a camera animation is in progress. Rendering reads
    /// its Elapsed time, and reaching the duration resets it.
    /// </summary>
    private readonly Stopwatch cameraAnimation = new Stopwatch();
    /// <summary>
    /// Animation length in seconds. AnimateCamera overwrites it whenever an animation of 50 ms or
    /// longer starts.
    /// </summary>
    private Double cameraAnimationDuration = 1.0;
    /// <summary>
    /// Touch and tool moves collected since the last dispatch. It can hold several entries for the
    /// same contact id, in arrival order.
    /// </summary>
    private readonly IList<TouchPoint> pendingTouchMovePoints = new List<TouchPoint>();
    /// <summary>
    /// The latest point for each contact id currently down. Id -1 is reserved for the synthetic
    /// entry added by IsSensitiveMouse.
    /// </summary>
    private readonly Dictionary<Int32, TouchPoint> touchPoints = new Dictionary<Int32, TouchPoint>();
    /// <summary>
    /// Per-contact pick caches behind GetObjectUnderTouch and GetGeometryUnderTouch. An entry is
    /// removed when its contact goes down or up, and when a batched move starts with that id.
    /// </summary>
    private readonly Dictionary<int, object> objectUnderManipulator = new Dictionary<int, object>();
    private readonly Dictionary<int, GeometryPoint> geometryUnderManipulator = new Dictionary<int, GeometryPoint>();
    /// <summary>
    /// Set by Animate and consumed by the next Rendering call, so several requests within one frame
    /// produce a single Animate notification.
    /// </summary>
    private Boolean animationRequested;
    /// <summary>
    /// The three cameras are copies made by AnimateCamera. The source and target stay fixed for the
    /// whole run, and the interpolated copy is overwritten on each frame.
    /// </summary>
    private Camera cameraAnimationSource;
    private Camera cameraAnimationInterpolated;
    private Camera cameraAnimationTarget;
    /// <summary>
    /// Button flags kept only from the window provider's down and up events. The viewport route
    /// decodes buttons from each event's parameter instead.
    /// </summary>
    private MouseButtons currentMouseButtons;

    private MouseCursor currentMouseCursor;
    /// <summary>
    /// The cached picks below are valid while their flag is true. Mouse moves and camera changes
    /// clear all three flags. Touch and projected moves clear only the geometry and grid flags.
    /// </summary>
    private Object objectUnderMouse;
    private Boolean objectUnderMousePicked;
    private GeometryPoint geometryUnderMouse;
    private Boolean geometryUnderMousePicked;
    private GeometryPoint gridGeometryUnderMouse;
    private Boolean gridGeometryUnderMousePicked;
    /// <summary>
    /// Set by a viewport left double-click so that the next viewport left button-up is swallowed
    /// once, without notifying observers or accepting the picker.
    /// </summary>
    private Boolean ignoreLeftMouseUp;
    /// <summary>
    /// While this is non-null, the window replaces the viewport as the source of cursor, mouse
    /// position, IsMouseOver and Visual.
    /// </summary>
    private Control inputProvider;
    /// <summary>
    /// Set to a contact id only when that contact makes touchPoints hold exactly one entry, and set
    /// to -1 when that contact lifts. While IsSensitiveMouse keeps its -1 entry, a new contact
    /// raises the count to at least 2, so this is not reassigned.
    /// </summary>
    private Int32 primaryManipulator;
    /// <summary>
    /// Non-null while a batched move dispatch is queued. Move handlers check it so that only one
    /// operation is queued at a time.
    /// </summary>
    private DispatcherOperation invokeTouchMoveOperation;

    /// <summary>
    /// Built over the workspace in the constructor. It raises projected down, move and up points
    /// once AttachInputProvider has succeeded on it.
    /// </summary>
    private readonly BoardMessageProcessor smartIntegration;
    private bool _isSensitiveMouse;
    #endregion Fields

    #region Constructors (1)

    /// <summary>
    /// Validates every dependency and stores them. It then applies defaults through the property
    /// setters, so the cursor setter runs with no provider attached. Finally it subscribes to the
    /// workspace element, the camera and every viewport event; those viewport handlers form the
    /// input route used when no window is attached.
    /// </summary>
    public WorkspaceManipulator(View view, WorkspaceCamera camera, WorkspacePicker picker, WorkspaceMarkups markups, WorkspaceClipPlanes clipPlanes, WorkspaceGrids grids, WorkspaceBehaviors behaviors, Workspace workspace)
    {
      #region parameter-validation

      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      if (camera == null)
      {
        throw new ArgumentNullException("camera");
      }

      if (picker == null)
      {
        throw new ArgumentNullException("picker");
      }

      if (markups == null)
      {
        throw new ArgumentNullException("markups");
      }

      if (clipPlanes == null)
      {
        throw new ArgumentNullException("clipPlanes");
      }

      if (grids == null)
      {
        throw new ArgumentNullException("grids");
      }

      if (behaviors == null)
      {
        throw new ArgumentNullException("behaviors");
      }

      if (workspace == null)
      {
        throw new ArgumentNullException("workspace");
      }
      #endregion parameter-validation

      this.view = view;
      // The viewport comes from the workspace rather than from a separate argument.
      this.viewport = workspace.Viewport3D;
      this.camera = camera;
      this.picker = picker;
      this.markups = markups;
      this.clipPlanes = clipPlanes;
      this.grids = grids;
      this.behaviors = behaviors;
      this.workspace = workspace;
      // inputProvider is still null here, so the setter creates a viewport cursor, caches it in
      // mouseCursors and applies it.
      this.MouseCursor = MouseCursors.Default;
      this.IsHighPriority = true;
      // Going through the setter removes any -1 entry from touchPoints, which does nothing on the
      // still-empty dictionary.
      this.IsSensitiveMouse = false;
        smartIntegration = new BoardMessageProcessor(this.workspace);
      // Set up event subscribers before event publishers!
      this.workspace.FrameworkElement.IsVisibleChanged += (s, e) =>
      {
        // NewValue is boxed, so Equals compares it by value. Rendering is attached only while the
        // element is visible, so animation steps and camera commits stop while it is hidden.
        if (Equals(e.NewValue, true))
        {
          CompositionTarget.Rendering += this.Rendering;
        }
        else
        {
          CompositionTarget.Rendering -= this.Rendering;
        }
      };
      // Passing false gates on IsMouseOver, so on this route key releases reach observers only
      // while the mouse is over the view.
      this.workspace.FrameworkElement.KeyUp += (s, e) => this.Invoke(i2 => i2.KeyUp(this.workspace, e.Key, System.Windows.Input.Keyboard.Modifiers), false);
      this.workspace.FrameworkElement.KeyDown += (s, e) =>
      {
        // Observers see the key before the picker reacts to Return, Escape or Tab, and only while
        // the mouse is over the view.
        this.Invoke(i2 => i2.KeyDown(this.workspace, e.Key, System.Windows.Input.Keyboard.Modifiers), false);
        if (this.picker.IsPicking)
        {
          switch (e.Key)
          {
            case Key.Return:
              this.picker.Accept();
              break;
            case Key.Escape:
              this.picker.Cancel();
              break;
            case Key.Tab:
              this.picker.SnapToNextResult();
              // Marking Tab handled stops the routed key from being processed further, such as by
              // keyboard focus navigation.
              e.Handled = true;
              break;
          }
        }
      };
      // A camera change makes the same screen point map to different scene content, so all three
      // cached under-mouse picks must be recomputed on their next read.
      this.camera.Changed += (s, e) =>
      {
        this.objectUnderMousePicked = false;
        this.geometryUnderMousePicked = this.gridGeometryUnderMousePicked = false;
      };
      // Viewport events carry buttons and modifiers packed into an int Parameter, which
      // GetMouseButtons and GetModifierKeys decode from its low word.
      this.viewport.EventMouseHoverBegin += (s, e) => this.Invoke(i => i.MouseHover(this.workspace, e.MousePosition, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMouseLeave += (s, e) => this.Invoke(i => i.MouseLeave(this.workspace, e.MousePosition, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMouseModifierKey += (s, e) => this.Invoke(i => i.MouseModifierKeysChanged(this.workspace, e.MousePosition, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      // The wheel event reports no buttons or modifiers, and its Parameter is passed straight
      // through as the rotation delta.
      this.viewport.EventMouseWheel += (s, e) => this.Invoke(i => i.MouseWheelRotated(this.workspace, e.MousePosition, MouseButtons.None, System.Windows.Input.ModifierKeys.None, e.Parameter), false);
      this.viewport.EventRightMouseButtonDown += (s, e) => this.Invoke(i => i.MouseButtonDown(this.workspace, e.MousePosition, MouseButtons.Right, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventRightMouseButtonUp += (s, e) => this.Invoke(i => i.MouseButtonUp(this.workspace, e.MousePosition, MouseButtons.Right, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventRightMouseButtonDoubleClick += (s, e) => this.Invoke(i => i.MouseButtonDoubleClicked(this.workspace, e.MousePosition, MouseButtons.Right, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMiddleMouseButtonDown += (s, e) => this.Invoke(i => i.MouseButtonDown(this.workspace, e.MousePosition, MouseButtons.Middle, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMiddleMouseButtonUp += (s, e) => this.Invoke(i => i.MouseButtonUp(this.workspace, e.MousePosition, MouseButtons.Middle, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMiddleMouseButtonDoubleClick += (s, e) => this.Invoke(i => i.MouseButtonDoubleClicked(this.workspace, e.MousePosition, MouseButtons.Middle, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventMouseMove += (s, e) =>
      {
        // The caches are cleared before observers run, so an observer that reads ObjectUnderMouse
        // during MouseMoved triggers a fresh pick at the new position.
        this.objectUnderMousePicked = false;
        this.geometryUnderMousePicked = this.gridGeometryUnderMousePicked = false;
        this.Invoke(i => i.MouseMoved(this.workspace, e.MousePosition, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
        if (this.IsMouseOver)
        {
          // On this route the picker is updated whenever the mouse is over the view, whether or
          // not a pick is in progress.
          this.picker.Update(e.MousePosition, e.ViewSize);
        }
      };
      this.viewport.EventLeftMouseButtonDown += (s, e) => this.Invoke(i => i.MouseButtonDown(this.workspace, e.MousePosition, MouseButtons.Left, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      this.viewport.EventLeftMouseButtonUp += (s, e) =>
      {
        // The button-up that follows a double-click is consumed here and the flag is cleared, so
        // the next ordinary click behaves normally.
        if (this.ignoreLeftMouseUp)
        {
          this.ignoreLeftMouseUp = false;
          return;
        }

        this.Invoke(i => i.MouseButtonUp(this.workspace, e.MousePosition, MouseButtons.Left, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
        if (this.IsMouseOver)
        {
          // The picker accepts only after observers have handled the button-up, and only while the
          // mouse is over the view.
          this.picker.Accept();
        }
      };
      this.viewport.EventLeftMouseButtonDoubleClick += (s, e) =>
      {
        // Set before observers run, so the button-up that follows this double-click is swallowed
        // even if an observer changes state.
        this.ignoreLeftMouseUp = true;
        this.Invoke(i => i.MouseButtonDoubleClicked(this.workspace, e.MousePosition, MouseButtons.Left, GetMouseButtons(e.Parameter), GetModifierKeys(e.Parameter)), false);
      };
    }
    #endregion Constructors

    #region Events (1)

    /// <summary>Notifies clients that the workspace has changed.</summary>
    public event EventHandler<ChangedEventArgs> Changed;

    #endregion Events

    #region Properties (7)

    public MouseCursor MouseCursor
    {
      get
      {
        return this.currentMouseCursor;
      }

      set
      {
        // Null and unchanged values are ignored, so setting the same cursor again does not rebuild
        // it.
        if (value != null && this.currentMouseCursor != value)
        {
          if (this.inputProvider != null)
          {
            // MakeTransparent alters the MouseCursor's own bitmap. Every later set of the same
            // cursor works on that already altered bitmap.
            value.CursorBitmap.MakeTransparent(value.TransparentColor);
            var bitmap = new System.Drawing.Bitmap(value.CursorBitmap);
            var cursor = CursorHandler.CreateCursor(bitmap, value.HotSpot.X, value.HotSpot.Y);
            // The copy is disposed as soon as CreateCursor has returned.
            bitmap.Dispose();
            this.inputProvider.Cursor = cursor;
          }
          else
          {
            // Looks the cursor up in mouseCursors through GetOrAdd, with a factory that creates it
            // from the viewport.
            this.viewport.SetCursor(this.mouseCursors.GetOrAdd(value, mouseCursor => this.viewport.CreateCursor(mouseCursor)));
          }

          this.currentMouseCursor = value;
        }
      }
    }
    public Vector2? MousePosition
    {
      get
      {
        // Returns null when the mouse is not over the active source. With a window attached, the
        // position comes from WPF's Mouse.GetPosition relative to that window.
        return this.IsMouseOver ? (this.inputProvider != null ? GetMousePosition(this.inputProvider) : this.viewport.ViewMousePosition) : (Vector2?)null;
      }
    }
    public Object ObjectUnderMouse
    {
      get
      {
        if (!this.objectUnderMousePicked)
        {
          // A null result is cached too. PickOne may also replace the grid's highlighted lines, so
          // reading this property can change highlighting.
          this.objectUnderMouse = this.MousePosition != null ? this.PickOne(this.MousePosition.Value) : null;
          this.objectUnderMousePicked = true;
        }

        return this.objectUnderMouse;
      }
    }
    public GeometryPoint GeometryUnderMouse
    {
      get
      {
        if (!this.geometryUnderMousePicked)
        {
          // The pick result, including null, is cached until the next move or camera change clears
          // the flag.
          this.geometryUnderMouse = MousePosition != null ? this.PickGeometry(MousePosition.Value) : null;
          this.geometryUnderMousePicked = true;
        }

        return this.geometryUnderMouse;
      }
    }

    public GeometryPoint GridGeometryUnderMouse
    {
      get
      {
        // Has its own cache, invalidated together with the one of GeometryUnderMouse.
        if (!this.gridGeometryUnderMousePicked)
        {
          // Starts at null so that a miss or a lost mouse position is cached as null.
          this.gridGeometryUnderMouse = null;
          if (MousePosition != null)
          {
            var gridContext = this.PickGrid(this.MousePosition.Value);
            if (gridContext != null)
            {
              // First throws InvalidOperationException if no grid in workspace.Grids has the hit
              // grid plane.
              var grid = this.workspace.Grids.First(g => g.GridPlane == gridContext.GridPlane);
              // The normal comes from the grid, so it is the grid plane's normal rather than the
              // normal of any surface under the point.
              this.gridGeometryUnderMouse = new GeometryPoint(gridContext.Position, grid.Normal);
            }
          }

          this.gridGeometryUnderMousePicked = true;
        }

        return this.gridGeometryUnderMouse;
      }
    }

    public GeometryPoint GeometryOnMiddlePoint
    {
      get
      {
        // Not cached: each read picks again at the view centre. For example, an 800×600 view picks
        // at (400, 300).
        return this.PickGeometry(new Vector2(this.viewport.ViewSize.X / 2, this.viewport.ViewSize.Y / 2));
      }
    }

    public GeometryPoint GeometryUnderCamera
    {
      get
      {
        // A copy of the current camera keeps its location and projection but looks straight down
        // the world Z axis with +Y up. The pick at the view centre therefore finds what lies
        // directly below the camera.
        var screenCamera = new Camera(this.camera) { Direction = new UnitVector3(0.0, 0.0, -1.0), Up = new UnitVector3(0.0, 1.0, 0.0) };
        return this.view.PickGeometry(screenCamera, new Vector2(this.viewport.ViewSize.X / 2, this.viewport.ViewSize.Y / 2), this.viewport.ViewSize);
      }
    }
    public AxisAlignedBox3 WorldBoundingBox
    {
      // Computed by the view on every read, not cached.
      get { return this.view.CalculateWorldBoundingBox(); }
    }

    /// <summary>Gets the view matrix of the workspace.</summary>
    /// <value>The view matrix of the workspace.</value>
    public Matrix4 ViewMatrix
    {
      get
      {
        var right = this.camera.Right;
        var direction = this.camera.Direction;
        var up = this.camera.Up;
        var translation = this.camera.Location;
        // The four vectors are right, direction, up and location. The first three have w = 0 and
        // the location has w = 1.
        return new Matrix4(
          new Vector4(right.X, right.Y, right.Z, 0),
          new Vector4(direction.X, direction.Y, direction.Z, 0),
          new Vector4(up.X, up.Y, up.Z, 0),
          new Vector4(translation.X, translation.Y, translation.Z, 1));
      }

      set
      {
        var column1 = value.Column1;
        var column2 = value.Column2;
        var column3 = value.Column3;
        // Starting from a copy of the current camera keeps its projection type, view angle and
        // scale. Right is not read back. CopyFrom applies the new direction, up and location in
        // one step.
        this.camera.CopyFrom(
          new Camera(this.camera)
          {
            Direction = new UnitVector3(column1.X, column1.Y, column1.Z),
            Up = new UnitVector3(column2.X, column2.Y, column2.Z),
            Location = new Vector3(column3.X, column3.Y, column3.Z)
          });
      }
    }

    public Vector2 ViewSize
    {
      get { return this.viewport.ViewSize; }
    }

    private Boolean IsMouseOver
    {
      // Follows whichever input route is active: the window once one is attached, otherwise the
      // viewport.
      get { return this.inputProvider != null ? this.inputProvider.IsMouseOver : this.viewport.IsMouseOver; }
    }

    /// <summary>Gets or sets whether manipulator is high priority.</summary>
    /// <value>True if manipulator is high priority.</value>
    public Boolean IsHighPriority { get; set; }

    public bool IsSensitiveMouse
    {
      get { return this._isSensitiveMouse; }
      set
      {
        // Enabling adds a synthetic contact with id -1 at the default Point. touchPoints is then
        // never empty, so batched moves always notify TouchMove. The touch queries for id -1 also
        // find this entry and pick at that point.
        if (value)
        {
          // TryAdd leaves an existing -1 entry unchanged, so enabling twice keeps the first
          // synthetic point.
          this.touchPoints.TryAdd(-1, new TouchPoint(-1, new Point(), ContactType.Touch));
        }
        else
        {
          this.touchPoints.Remove(-1);
        }

        this._isSensitiveMouse = value;
      }
    }

    public UIElement Visual
    {
      get
      {
        // Returns the attached window when there is one, otherwise the workspace element.
        return this.inputProvider ?? this.workspace.FrameworkElement;
      }
    }
    #endregion Properties

    #region Methods (6)

    public void AttachInputObserver(IInputObserver inputObserver)
    {
      if (inputObserver == null)
      {
        throw new ArgumentNullException("inputObserver");
      }

      // No duplicate check is made. Observers receive calls in the order of this list, and always
      // before the behaviors.
      this.inputObservers.Add(inputObserver);
    }

    public void DetachInputObserver(IInputObserver inputObserver)
    {
      if (inputObserver == null)
      {
        throw new ArgumentNullException("inputObserver");
      }

      this.inputObservers.Remove(inputObserver);
    }

    public void AttachInputProvider(Window window)
    {
      if (window == null)
      {
        throw new ArgumentNullException("window");
      }

      // Only one provider can be attached at a time. DeattachInputProvider must run before another
      // window is attached.
      if (this.inputProvider != null)
      {
        throw new InvalidOperationException("Input provider is already attached, you have to deattach it first.");
      }

      // From here on the window's events feed the provider route, and IsMouseOver, MousePosition,
      // Visual and the cursor setter follow the window instead of the viewport.
      this.inputProvider = window;
      this.inputProvider.KeyUp += this.OnKeyUp;
      this.inputProvider.KeyDown += this.OnKeyDown;
      this.inputProvider.MouseEnter += this.OnMouseEnter;
      this.inputProvider.MouseLeave += this.OnMouseLeave;
      this.inputProvider.MouseMove += this.OnMouseMove;
      this.inputProvider.MouseDown += this.OnMouseDown;
      this.inputProvider.MouseUp += this.OnMouseUp;

      this.inputProvider.MouseDoubleClick += this.OnMouseDoubleClick;
      this.inputProvider.MouseWheel += this.OnMouseWheel;

      this.inputProvider.TouchDown += this.OnTouchDown;
      this.inputProvider.TouchMove += this.OnTouchMove;
      this.inputProvider.TouchUp += this.OnTouchUp;

      // Projected points are subscribed only when the board processor accepts the window.
      if (smartIntegration.AttachInputProvider(window))
      {
        smartIntegration.PointDown += this.OnProjectedDown;
        smartIntegration.PointMove += this.OnProjectedMove;
        smartIntegration.PointUp += this.OnProjectedUp;
      }
    }

    public void DeattachInputProvider()
    {
      // Returns quietly when no window is attached, so repeated calls are harmless.
      if (this.inputProvider == null)
      {
        return;
      }

      if (smartIntegration != null)
      {
        // Removing handlers that were never added is a no-op in C#, so this also works when the
        // processor refused the window.
        smartIntegration.PointDown -= this.OnProjectedDown;
        smartIntegration.PointMove -= this.OnProjectedMove;
        smartIntegration.PointUp -= this.OnProjectedUp;
        smartIntegration.DetachInputProvider();
      }
      this.inputProvider.KeyUp -= this.OnKeyUp;
      this.inputProvider.KeyDown -= this.OnKeyDown;
      this.inputProvider.MouseEnter -= this.OnMouseEnter;
      this.inputProvider.MouseLeave -= this.OnMouseLeave;
      this.inputProvider.MouseMove -= this.OnMouseMove;
      this.inputProvider.MouseDown -= this.OnMouseDown;
      this.inputProvider.MouseUp -= this.OnMouseUp;

      this.inputProvider.MouseDoubleClick -= this.OnMouseDoubleClick;
      this.inputProvider.MouseWheel -= this.OnMouseWheel;

      this.inputProvider.TouchDown -= this.OnTouchDown;
      this.inputProvider.TouchMove -= this.OnTouchMove;
      this.inputProvider.TouchUp -= this.OnTouchUp;
      // Clearing the field returns cursor handling, mouse position and IsMouseOver to the
      // viewport.
      this.inputProvider = null;
    }

    private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Window handlers pass true so mouse-over gating is skipped. Otherwise a leave notification
      // could never arrive, because IsMouseOver is already false at that point.
      this.Invoke(i => i.MouseHover(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
    }

    private void OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      // Mousewheel event does not have Y coordinate = MousePosition must be called explicitly.
      this.Invoke(i => i.MouseWheelRotated(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.ModifierKeys.None, e.Delta), true);
    }

    private void OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Double-clicks leave currentMouseButtons unchanged. Buttons that map to None, such as the
      // extra X buttons, are dropped.
      var mouseButton = GetChangedMouseButton(e);
      if (mouseButton != MouseButtons.None)
      {
        this.Invoke(i => i.MouseButtonDoubleClicked(this.workspace, GetMousePosition(this.inputProvider), mouseButton, this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
      }
    }

    private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Touch screen or Wacom tablet causes also mouse events, lets ignore them.
      if (e.StylusDevice != null && e.StylusDevice.TabletDevice != null && e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch)
      {
        return;
      }

      var mouseButton = GetChangedMouseButton(e);
      if (mouseButton != MouseButtons.None)
      {
        // For example, with Left already held, a Right press makes the flags Left|Right, and that
        // combined value is passed to observers.
        this.currentMouseButtons = this.currentMouseButtons | mouseButton;
        this.Invoke(i => i.MouseButtonDown(this.workspace, GetMousePosition(this.inputProvider), mouseButton, this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
      }
    }

    private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Touch screen or Wacom tablet causes also mouse events, lets ignore them.
      if (e.StylusDevice != null && e.StylusDevice.TabletDevice != null && e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch)
      {
        return;
      }

      // Touch-generated mouse moves return earlier without clearing the caches. Real moves clear
      // them before observers run.
      this.objectUnderMousePicked = false;
      this.geometryUnderMousePicked = this.gridGeometryUnderMousePicked = false;
      if (this.picker.IsPicking && this.IsMouseOver)
      {
        // The picker follows the mouse only while a pick is in progress and the mouse is over the
        // window.
        this.picker.Update(GetMousePosition(this.inputProvider), this.viewport.ViewSize);
      }

      this.Invoke(i => i.MouseMoved(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
    }

    private void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Touch screen or Wacom tablet causes also mouse events, lets ignore them.
      if (e.StylusDevice != null && e.StylusDevice.TabletDevice != null && e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch)
      {
        return;
      }

      var mouseButton = GetChangedMouseButton(e);
      if (mouseButton != MouseButtons.None)
      {
        // Clears only the released button. For example, Left|Right with Left released leaves
        // Right.
        this.currentMouseButtons = this.currentMouseButtons & ~mouseButton;
        this.Invoke(i => i.MouseButtonUp(this.workspace, GetMousePosition(this.inputProvider), mouseButton, this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
        // Only a left release over the window accepts a pending pick, and only after observers
        // have handled the release.
        if (mouseButton == MouseButtons.Left && this.IsMouseOver)
        {
          this.picker.Accept();
        }
      }
    }

    private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Reports the position at the time of leaving, together with the buttons still tracked as
      // held.
      this.Invoke(i => i.MouseLeave(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
    }

    /// <summary>
    /// Ctrl and Shift only report a modifier change. Other keys reach observers after the picker
    /// has acted. This is the opposite order to the element's KeyDown.
    /// </summary>
    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Modifier keys are intepreted above.
      if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl || e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
      {
        // The key itself is not forwarded as KeyDown. Observers get the current position, buttons
        // and modifiers instead.
        this.Invoke(i => i.MouseModifierKeysChanged(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
      }
      else
      {
        if (this.picker.IsPicking)
        {
          switch (e.Key)
          {
            case Key.Return:
              this.picker.Accept();
              break;
            case Key.Escape:
              this.picker.Cancel();
              break;
            case Key.Tab:
              this.picker.SnapToNextResult();
              // Marks Tab handled so the window does not process it further once the picker has
              // cycled its snap result.
              e.Handled = true;
              break;
          }
        }

        this.Invoke(i => i.KeyDown(this.workspace, e.Key, System.Windows.Input.Keyboard.Modifiers), true);
      }
    }

    private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Modifier keys are intepreted above.
      if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl || e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
      {
        this.Invoke(i => i.MouseModifierKeysChanged(this.workspace, GetMousePosition(this.inputProvider), this.currentMouseButtons, System.Windows.Input.Keyboard.Modifiers), true);
      }
      else
      {
        // Ctrl and Shift releases arrive only as modifier changes. All other keys are forwarded as
        // KeyUp, with no picker handling.
        this.Invoke(i => i.KeyUp(this.workspace, e.Key, System.Windows.Input.Keyboard.Modifiers), true);
      }
    }

    private void OnTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
    {
      // Touches whose Source is another element inside the window are left for that element.
      if (e.Source != this.inputProvider)
      {
        return;
      }

      // Capture keeps this contact's move and up events coming to the window even after the finger
      // leaves it. If capture fails, the touch is ignored entirely.
      if (this.inputProvider.CaptureTouch(e.TouchDevice))
      {
        // Queued moves are delivered before this down, so observers see events in the order they
        // happened.
        this.DispatchPendingTouchMove(); // If we had pending touch points.
        var touchPoint = e.GetTouchPoint(this.inputProvider);
        var touchDeviceId = e.TouchDevice.Id;
        this.touchPoints[touchDeviceId] = (TouchPoint)touchPoint;
        // Dropping cached picks for this id keeps a reused id from returning a stale pick from an
        // earlier contact.
        this.objectUnderManipulator.Remove(touchDeviceId);
        this.geometryUnderManipulator.Remove(touchDeviceId);
        // For example, finger A down makes the count 1, so A becomes primary. Finger B down makes
        // the count 2, and A stays primary.
        if (this.touchPoints.Count == 1)
        {
          this.primaryManipulator = touchDeviceId;
        }

        // Only the primary contact drives the picker.
        if (this.picker.IsPicking && this.primaryManipulator == touchDeviceId)
        {
          this.picker.Update(touchPoint.Position.AsVector2(this.workspace.FrameworkElement), this.viewport.ViewSize);
        }

        this.Invoke(i => i.TouchDown(this.workspace, (TouchPoint)touchPoint), true);

        e.Handled = true;
      }
    }

    private void OnTouchMove(object sender, System.Windows.Input.TouchEventArgs e)
    {
      var touchDeviceId = e.TouchDevice.Id;
      // Only geometry and grid caches are cleared here. ObjectUnderMouse keeps its cached value
      // across touch moves.
      this.geometryUnderMousePicked = this.gridGeometryUnderMousePicked = false;
      if (this.touchPoints.ContainsKey(touchDeviceId))
      {
        var touchPoint = e.GetTouchPoint(this.inputProvider);
        // A point equal to the stored one is not queued, so a stationary contact adds nothing to
        // the batch.
        if (!((TouchPoint)touchPoint).Equals(this.touchPoints[touchDeviceId]))
        {
          this.touchPoints[touchDeviceId] = (TouchPoint)touchPoint;
          this.pendingTouchMovePoints.Add((TouchPoint)touchPoint);
          if (this.invokeTouchMoveOperation == null)
          {
            // One operation drains the whole queue. It runs at Render priority when IsHighPriority
            // is set, otherwise at Input priority.
            this.invokeTouchMoveOperation = System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)this.DispatchPendingTouchMove, this.IsHighPriority ? DispatcherPriority.Render : DispatcherPriority.Input);
          }
        }

        // Moves from ids that were never recorded on a down are left unhandled.
        e.Handled = true;
      }
    }

    private void OnTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
    {
      var touchDeviceId = e.TouchDevice.Id;
      if (this.touchPoints.ContainsKey(touchDeviceId))
      {
        // Pending moves are flushed before the up, so the last positions reach observers first.
        this.DispatchPendingTouchMove();
        var touchPoint = e.GetTouchPoint(this.inputProvider);
        this.Invoke(i => i.TouchUp(this.workspace, (TouchPoint)touchPoint), true);
        if (this.picker.IsPicking && this.primaryManipulator == touchDeviceId)
        {
          // The picker is accepted after observers have seen the up, and only for the primary
          // contact.
          this.picker.Accept();
        }

        this.touchPoints.Remove(touchDeviceId);
        this.objectUnderManipulator.Remove(touchDeviceId);
        this.geometryUnderManipulator.Remove(touchDeviceId);
        if (this.primaryManipulator == touchDeviceId)
        {
          // For example, with A and B down, A up sets this to -1. If C then touches while B is
          // still down, the count is 2, so no contact is primary until all have lifted and one
          // touches again.
          this.primaryManipulator = -1;
        }

        // Capture is released last, after all state for the contact has been removed.
        this.inputProvider.ReleaseTouchCapture(e.TouchDevice);

        e.Handled = true;
      }
    }

    private void OnProjectedDown(object sender, EventArgs<TouchPoint> e)
    {
      // Events whose sender is not the attached window are ignored. Unlike window touches,
      // projected points are not captured.
      if (sender != this.inputProvider)
      {
        return;
      }

      this.DispatchPendingTouchMove(); // If we had pending touch points.
      var touchDeviceId = e.Value.Identifier;
      // The contact is recorded whatever its type, so later moves and the up are tracked even for
      // types that get no down notification.
      this.touchPoints[touchDeviceId] = e.Value;
      this.objectUnderManipulator.Remove(touchDeviceId);
      this.geometryUnderManipulator.Remove(touchDeviceId);
      if (this.touchPoints.Count == 1)
      {
        this.primaryManipulator = touchDeviceId;
      }

      if (this.picker.IsPicking && this.primaryManipulator == touchDeviceId)
      {
        this.picker.Update(e.Value.Position.AsVector2(this.workspace.FrameworkElement), this.viewport.ViewSize);
      }

      // Touch contacts become touch events, while pen and eraser contacts become tool events. Any
      // other contact type gets no down notification.
      switch (e.Value.Type)
      {
        case ContactType.Touch:
          this.Invoke(i => i.TouchDown(this.workspace, e.Value), true);
          break;
        case ContactType.Eraser:
        case ContactType.Pen:
          this.Invoke(i => i.ToolDown(this.workspace, e.Value), true);
          break;
      }
    }

    private void OnProjectedMove(object sender, EventArgs<TouchPoint> e)
    {
      // No sender check is made here, and as with window touches, only geometry and grid caches
      // are cleared.
      this.geometryUnderMousePicked = this.gridGeometryUnderMousePicked = false;
      var touchDeviceId = e.Value.Identifier;
      // Moves for unknown ids and points equal to the stored one are skipped. Other moves are
      // queued for the same batched dispatch as window touches.
      if (this.touchPoints.ContainsKey(touchDeviceId) && !e.Value.Equals(this.touchPoints[touchDeviceId]))
      {
        this.touchPoints[touchDeviceId] = e.Value;
        this.pendingTouchMovePoints.Add(e.Value);
        if (this.invokeTouchMoveOperation == null)
        {
          this.invokeTouchMoveOperation = System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)this.DispatchPendingTouchMove, this.IsHighPriority ? DispatcherPriority.Render : DispatcherPriority.Input);
        }
      }
    }

    private void OnProjectedUp(object sender, EventArgs<TouchPoint> e)
    {
      var touchDeviceId = e.Value.Identifier;
      if (this.touchPoints.ContainsKey(touchDeviceId))
      {
        this.DispatchPendingTouchMove();
        // The up is routed by contact type as on down. Removing the state and releasing the
        // primary follow the same steps as window touch-up, without releasing capture.
        switch (e.Value.Type)
        {
          case ContactType.Touch:
            this.Invoke(i => i.TouchUp(this.workspace, e.Value), true);
            break;
          case ContactType.Eraser:
          case ContactType.Pen:
            this.Invoke(i => i.ToolUp(this.workspace, e.Value), true);
            break;
        }

        if (this.picker.IsPicking && this.primaryManipulator == touchDeviceId)
        {
          this.picker.Accept();
        }

        this.touchPoints.Remove(touchDeviceId);
        this.objectUnderManipulator.Remove(touchDeviceId);
        this.geometryUnderManipulator.Remove(touchDeviceId);
        if (this.primaryManipulator == touchDeviceId)
        {
          this.primaryManipulator = -1;
        }
      }
    }

    /// <summary>
    /// Delivers queued moves as two lists, touch points and tool points, then clears the queue and
    /// drops any queued operation. It runs both as the queued operation itself and directly from
    /// every down and up.
    /// </summary>
    private void DispatchPendingTouchMove()
    {
      if (this.pendingTouchMovePoints.Any())
      {
        var firstTouchPoint = this.pendingTouchMovePoints.First();
        var touchDeviceId = firstTouchPoint.Identifier;
        // Only the id of the first queued point has its pick caches dropped. The picker position
        // comes from the last queued point. For example, a queue of [A1, B1] with A primary
        // updates the picker with B1.
        this.objectUnderManipulator.Remove(touchDeviceId);
        this.geometryUnderManipulator.Remove(touchDeviceId);
        if (this.picker.IsPicking && this.primaryManipulator == touchDeviceId)
        {
          this.picker.Update(this.pendingTouchMovePoints.Last().Position.AsVector2(this.workspace.FrameworkElement), this.viewport.ViewSize);
        }

        // Where keeps arrival order within each list, so observers see moves for one contact in
        // sequence.
        var pendingTouchPoints = this.pendingTouchMovePoints.Where(p => p.Type == ContactType.Touch).ToList();
        var pendingToolPoints = this.pendingTouchMovePoints.Where(p => p.Type == ContactType.Pen || p.Type == ContactType.Eraser).ToList();
        // TouchMove is sent whenever any contact is tracked, even if the touch list is empty, as
        // in a pen-only batch. ToolMove is sent only when tool points exist.
        if (this.touchPoints.Any())
        {
          this.Invoke(i => i.TouchMove(this.workspace, pendingTouchPoints), true);
        }

        if (pendingToolPoints.Any())
        {
          this.Invoke(i => i.ToolMove(this.workspace, pendingToolPoints), true);
        }

        this.pendingTouchMovePoints.Clear();
      }

      // Called directly from a down or up, this cancels the still-queued run. Abort has no effect
      // on an operation that is already executing, so the queued run reaching here only clears the
      // field.
      if (this.invokeTouchMoveOperation != null)
      {
        this.invokeTouchMoveOperation.Abort();
        this.invokeTouchMoveOperation = null;
      }
    }

    public void Animate()
    {
      // Several calls before the next rendered frame collapse into one picker.Animate and one
      // Animate notification.
      this.animationRequested = true;
    }

    public void AnimateCamera(ICamera target, TimeSpan duration)
    {
      if (target == null)
      {
        throw new ArgumentNullException("target");
      }

      // A running animation is reset whatever happens next. If the target already matches within
      // tolerance, the camera simply stays where the interrupted animation left it.
      var wasAlreadyRunning = this.cameraAnimation.IsRunning;
      if (wasAlreadyRunning)
      {
        this.cameraAnimation.Reset();
      }

      if (!this.camera.EqualsWithTolerance(target))
      {
        // Durations under 50 ms jump straight to the target. An interrupted animation reports the
        // jump as an animation step, otherwise as a plain change.
        if (duration.TotalMilliseconds < 50)
        {
          if (wasAlreadyRunning)
          {
            this.camera.CopyFrom(target, CameraAnimatedEventArgs.Empty);
          }
          else
          {
            this.camera.CopyFrom(target, CameraChangedEventArgs.Empty);
          }
        }
        else
        {
          // For example, 300 ms becomes 0.3. Rendering divides elapsed seconds by this value to
          // get the interpolation factor.
          this.cameraAnimationDuration = duration.TotalSeconds;
          this.cameraAnimationSource = new Camera(this.camera);
          this.cameraAnimationInterpolated = new Camera(this.camera);
          this.cameraAnimationTarget = new Camera(target);
          // Roll is removed only from the stored copy, so the caller's target object is left as it
          // was.
          this.cameraAnimationTarget.PreventRoll();
          // Restart zeroes and starts the stopwatch. The next Rendering call therefore begins at
          // interpolation 0 from the snapshot just taken.
          this.cameraAnimation.Restart();

          if (wasAlreadyRunning)
          {
            this.RaiseChanged(CameraAnimatedEventArgs.Empty);
          }
          else
          {
            this.RaiseChanged(CameraChangedEventArgs.Empty);
          }
        }
      }
    }
    public IDisposable Timeout(Object target, TimeSpan dueTime)
    {
      // Runs on the workspace element's dispatcher, so the Tick and the observer calls happen on
      // that UI thread.
      var timer = new DispatcherTimer(DispatcherPriority.Normal, this.workspace.FrameworkElement.Dispatcher)
        {
          Interval = dueTime
        };
      timer.Tick += delegate
      {
        // Stopping inside the first Tick makes the timer fire once. Observers then receive the
        // target object that was passed in.
        timer.Stop();
        this.Invoke(i => i.Timeout(this.workspace, target), true);
      };
      timer.Start();
      // The returned token wraps a call to timer.Stop, letting the caller cancel before the timer
      // fires. Stopping an already stopped timer does nothing.
      return new DisposableToken(() => timer.Stop());
    }

    public TValue GetSwitch<TValue>(WorkspaceSwitch<TValue> key)
    {
      if (key == null)
      {
        throw new ArgumentNullException("key");
      }

      Object value;
      if (this.switches.TryGetValue(key, out value))
      {
        // The cast cannot mismatch for values stored by SetSwitch, because each key's type
        // parameter fixes the stored type.
        return (TValue)value;
      }

      return key.DefaultValue;
    }

    public void SetSwitch<TValue>(WorkspaceSwitch<TValue> key, TValue value)
    {
      if (key == null)
      {
        throw new ArgumentNullException("key");
      }

      // The value is compared with the effective value, including the default. For example, with
      // default false, setting false stores nothing and notifies no one. Setting true stores it,
      // tells observers and raises Changed. Setting false again then stores an explicit false
      // entry.
      if (!Equals(this.GetSwitch(key), value))
      {
        this.switches[key] = value;
        this.Invoke(i => i.SwitchSet(this.workspace, key, value), true);

        this.RaiseChanged(WorkspaceSwitchChangedEventArgs.Empty);
      }
    }

    /// <summary>Hit tests the model.</summary>
    /// <returns>Hit test results or null if nothing is hit.</returns>
    /// <overloads> <summary>Hit tests the model.</summary> </overloads>
    public ReferenceObjectHitTestContext HitTestObject(Vector2 point)
    {
      // Uses the current camera and view size, with the shared snap tolerance.
      return this.view.HitTestReferenceObject(this.camera, point, this.viewport.ViewSize, SnapTolerance);
    }

    public MarkupEntityHitTestContext HitTestMarkup(Vector2 point)
    {
      return this.view.HitTestMarkupEntity(this.camera, point, this.viewport.ViewSize, SnapTolerance);
    }
    /// <summary>
    /// Picks the nearest candidate by distance from the camera location. Candidates are tested in
    /// the order grid, markup, rebar, reference object, clip plane. Two early returns skip distance
    /// comparison: a grid when transparency is below 1, and any markup that is not a surface.
    /// Reference objects are skipped when a rebar is leading and transparency lies strictly between
    /// 0.5 and 1.
    /// </summary>
    public Object PickOne(Vector2 point)
    {
      // Starting at double.MaxValue lets the first candidate with a finite distance always win.
      var minimumT = double.MaxValue;
      object result = null;
      var gridContext = this.PickGrid(point);
      if (gridContext != null)
      {
        var t = Tekla.Common.Geometry.DistanceVector3.DistanceTo(this.camera.Location, gridContext.Position);
        var grid = this.workspace.Grids.First(g => g.GridPlane == gridContext.GridPlane);
        // Highlighting changes on every grid hit, even when another candidate ends up being
        // returned.
        grid.ReplaceHighlightedLines(gridContext.GridLines);
        // For example, at TransparencyLevel 0.3 a grid hit is returned at once. At 1 the grid must
        // compete on distance.
        if (this.workspace.TransparencyLevel < 1)
        {
          return grid;
        }
        else if (t < minimumT)
            {
                minimumT = t;
                result = grid;
            }
      }

      var markupContext = this.view.HitTestMarkupEntity(this.camera, point, this.viewport.ViewSize, SnapTolerance);
      if (markupContext != null)
      {
        var markup = this.markups.GetMarkup(markupContext.MarkupEntity);
        if (markup != null)
        {
          // Line and point markups win at once, because they are picked before distances are
          // compared. Only surface markups compete by distance.
          if (markupContext.PrimitiveType != MarkupEntityPrimitiveType.Surface)
          {
            return markup;
          }

          var t = Tekla.Common.Geometry.DistanceVector3.DistanceTo(this.camera.Location, markupContext.Position);
          if (t < minimumT)
          {
            minimumT = t;
            result = markup;
          }
        }
      }

      // Uses a tolerance of 5 rather than SnapTolerance.
      var rebarObjects = this.view.PickReinforcingObjects(this.camera, point, this.viewport.ViewSize, 5);

      if (rebarObjects != null && rebarObjects.Any())
      {
        // The clipper is built from the frustum of a box 5 pixels either side of the point. For
        // example, a point at (100, 200) gives the box (95, 195) to (105, 205), and only edge
        // parts inside that box are measured.
        var cameraToMouseRay = this.camera.ViewToWorld(point, this.viewport.ViewSize);
        var left = point - new Vector2(5, 5);
        var right = point + new Vector2(5, 5);
        var clipPlanesArr = this.camera.GetClipPlanes(left, right, this.viewport.ViewSize);
        var clipper = new Clipper(clipPlanesArr.Select(c => c.Plane));
        foreach (var rebarObject in rebarObjects)
        {
          foreach (IEdge3 edge in rebarObject.RebarWire.Edges)
          {
            Segment3 segment;
            if (TryGetShortestSegment(clipper, edge, cameraToMouseRay, out segment))
            {
              // The distance is measured to the NegativeEnd of the shortest segment between the
              // pick ray and the edge.
              var t = Tekla.Common.Geometry.DistanceVector3.DistanceTo(this.camera.Location, segment.NegativeEnd);
              if (t < minimumT)
              {
                minimumT = t;
                result = rebarObject;
              }
            }
          }
        }
      }

      var showObjects = true;
      // For example, at transparency 0.7 with a rebar leading, reference objects are not tested,
      // so the rebar keeps the pick. At 0.5 or 1 they compete normally.
      if (result is RebarGeometry && this.workspace.TransparencyLevel > 0.5 && this.workspace.TransparencyLevel < 1)
      {
        showObjects = false;
      }

      if (showObjects)
      {
        var objectContext = this.HitTestObject(point);
        if (objectContext != null && objectContext.ReferenceObject != null)
        {
          var t = Tekla.Common.Geometry.DistanceVector3.DistanceTo(this.camera.Location, objectContext.Position);
          if (t < minimumT)
          {
            minimumT = t;
            result = objectContext.ReferenceObject;
          }
        }
      }

      var clipPlane = this.PickClipPlane(point);
      if (clipPlane != null)
      {
        // Compares the distance to the plane's Location point, not to where the ray meets the
        // plane.
        var t = Tekla.Common.Geometry.DistanceVector3.DistanceTo(this.camera.Location, clipPlane.Location);
        if (t < minimumT)
        {
          minimumT = t;
          result = clipPlane;
        }
      }

      return result;
    }

    private static bool TryGetShortestSegment(Clipper clipper, IEdge3 edge, Ray3 cameraToMouseRay, out Segment3 shortestSegment)
    {
      // A straight edge is first clipped to the pick box. If nothing of it remains, it falls
      // through to the arc test and then fails.
      var edgeLineSegment = edge as EdgeLineSegment3;
      if (edgeLineSegment != null)
      {
        var clippedSegment = clipper.Clip(edgeLineSegment.Segment);
        if (clippedSegment != null)
        {
          shortestSegment = DistanceRay3.ShortestSegmentTo(cameraToMouseRay, clippedSegment.Value);
          return true;
        }
      }
      var edgeArc = edge as EdgeArc3;
      if (edgeArc != null)
      {
        // An arc counts unless both of its endpoints are culled. Only the endpoints are tested,
        // not the curve between them.
        if (!(clipper.IsCulled(edgeArc.StartPoint) && clipper.IsCulled(edgeArc.EndPoint)))
        {
          shortestSegment = DistanceRay3.ShortestSegmentTo(cameraToMouseRay, edgeArc.Arc);
          return true;
        }
      }

      // An out parameter must be assigned on every path. Callers ignore this value because the
      // method returns false.
      shortestSegment = MaximumSegment;
      return false;
    }

    /// <summary>Picks the markup.</summary>
    /// <param name="point">Mouse position.</param>
    /// <returns>Markup or null if nothing is picked.</returns>
    public IMarkup PickMarkup(Vector2 point)
    {
      // The view picks a markup entity, and the markups collection maps it to its markup.
      return this.markups.GetMarkup(this.view.PickMarkupEntity(this.camera, point, this.viewport.ViewSize, SnapTolerance));
    }

    /// <summary>Picks the markups withing the clip planes.</summary>
    /// <param name="clipPlanes">Clip planes.</param>
    /// <param name="pickingMode">Picking mode.</param>
    /// <returns>List of the markups or empty.</returns>
    public IEnumerable<IMarkup> PickMarkups(IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode)
    {
      // The flag passed is true for CompletelyOrPartiallyInside. Entities with no mapped markup
      // are dropped. The result is lazy, so the view pick runs when the sequence is enumerated.
      return this.view.PickMarkupEntities(this.camera, this.viewport.ViewSize, pickingMode == PickingMode.CompletelyOrPartiallyInside, clipPlanes.Select(clipPlane => new DynamicClippingPlane(clipPlane.Location, clipPlane.Direction)))
        .Select(markupEntity => new { markupEntity, markup = this.markups.GetMarkup(markupEntity) }).Where(markupEntityAndAssocity => markupEntityAndAssocity.markup != null).Select(markupEntityAndAssocity => markupEntityAndAssocity.markup);
    }

    /// <summary>Picks the markups withing the rectangle.</summary>
    /// <param name="upperLeftCorner">Rectangle upper left corner.</param>
    /// <param name="lowerRightCorner">Rectangle lower right corner.</param>
    /// <param name="pickingMode">Picking mode.</param>
    /// <returns>List of the markups or empty.</returns>
    public IEnumerable<IMarkup> PickMarkups(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode)
    {
      // Adds the workspace's own clip planes to the planes of the rectangle's frustum.
      return this.PickMarkups(this.camera.GetClipPlanes(upperLeftCorner, lowerRightCorner, this.viewport.ViewSize).Concat(this.clipPlanes), pickingMode);
    }

    /// <summary>Picks the object.</summary>
    /// <param name="point">Mouse position.</param>
    /// <returns>Object or null if nothing is picked.</returns>
    public ReferenceObject PickObject(Vector2 point)
    {
      return this.view.PickReferenceObject(this.camera, point, this.viewport.ViewSize, SnapTolerance);
    }

    /// <summary>Picks the objects withing the clip planes.</summary>
    /// <param name="clipPlanes">Clip planes.</param>
    /// <param name="pickingMode">Picking mode.</param>
    /// <returns>List of the objects or empty.</returns>
    public IEnumerable<ReferenceObject> PickObjects(IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode)
    {
      // The flag passed is true for CompletelyInside. Each IClipPlane is converted to a view
      // clipping plane from its location and direction.
      return this.view.PickReferenceObjects(this.camera, this.viewport.ViewSize, pickingMode == PickingMode.CompletelyInside, clipPlanes.Select(clipPlane => new DynamicClippingPlane(clipPlane.Location, clipPlane.Direction)));
    }

    /// <summary>Picks the all objects visible in the view.</summary>
    /// <returns>List of the objects or empty.</returns>
    public IEnumerable<ReferenceObject> PickObjects()
    {
      // Uses the whole view, from (0, 0) to ViewSize. Unlike the rectangle overload, it does not
      // add the workspace clip planes.
      return this.PickObjects(this.camera.GetClipPlanes(new Vector2(0, 0), this.viewport.ViewSize, this.viewport.ViewSize), PickingMode.CompletelyOrPartiallyInside);
    }

    /// <summary>Picks the objects withing the rectangle.</summary>
    /// <param name="upperLeftCorner">Rectangle upper left corner.</param>
    /// <param name="lowerRightCorner">Rectangle lower right corner.</param>
    /// <param name="pickingMode">Picking mode.</param>
    /// <returns>List of the objects or empty.</returns>
    public IEnumerable<ReferenceObject> PickObjects(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode)
    {
      return this.PickObjects(this.camera.GetClipPlanes(upperLeftCorner, lowerRightCorner, this.viewport.ViewSize).Concat(this.clipPlanes), pickingMode);
    }

    /// <summary>Picks the rebar object.</summary>
    /// <param name="point">Mouse position.</param>
    /// <returns>RebarObject or null if nothing is picked.</returns>
    public IEnumerable<RebarGeometry> PickRebarObjects(Vector2 point)
    {
      // Passes SnapTolerance, whereas the rebar pass inside PickOne uses 5.
      return this.view.PickReinforcingObjects(this.camera, point, this.viewport.ViewSize, SnapTolerance);
    }

    /// <summary>Picks the clip plane.</summary>
    /// <param name="point">Mouse position.</param>
    /// <returns>Clip plane or null if nothing is picked.</returns>
    public IClipPlane PickClipPlane(Vector2 point)
    {
      var plane = this.view.PickDynamicClippingPlane(this.camera, point, this.viewport.ViewSize, SnapTolerance);
      // Maps the view's plane back to the matching workspace clip plane through Equals, and
      // returns null when none matches.
      return this.clipPlanes.FirstOrDefault(i => i.Equals(plane));
    }

    public GridHitTestContext PickGrid(Vector2 point)
    {
      return this.view.PickGridLines(this.camera, point, this.viewport.ViewSize, SnapTolerance);
    }

    /// <summary>Picks the geometry.</summary>
    /// <param name="point">Mouse position.</param>
    /// <returns>Position and normal of the surface.</returns>
    public GeometryPoint PickGeometry(Vector2 point)
    {
      // Uncached; GeometryUnderMouse caches results from this method.
      return this.view.PickGeometry(this.camera, point, this.viewport.ViewSize);
    }

    /// <summary>Picks the geometry at the middle of the viewport.</summary>
    /// <param name="camera">The camera to use instead of the current camera.</param>
    /// <returns>Position and normal of the surface.</returns>
    public GeometryPoint PickGeometry(ICamera camera)
    {
      // Uses the given camera at the centre of the current view size, leaving the workspace camera
      // untouched.
      return this.view.PickGeometry(camera, new Vector2(this.viewport.ViewSize.X / 2, this.viewport.ViewSize.Y / 2), this.viewport.ViewSize);
    }
    public object GetObjectUnderTouch(int manipulatorId)
    {
      // Cached per contact through GetOrAdd. The factory returns null for an id with no tracked
      // point. Downs, ups and batched moves drop the entry so the next call picks again.
      return this.objectUnderManipulator.GetOrAdd(manipulatorId, finger => this.touchPoints.TryGetValue(finger, out var touchPoint) ? this.PickOne(touchPoint.Position.AsVector2(this.workspace.FrameworkElement)) : null);
    }
    public GeometryPoint GetGeometryUnderTouch(int manipulatorId)
    {
      // Works like GetObjectUnderTouch, but uses geometryUnderManipulator and PickGeometry.
      return this.geometryUnderManipulator.GetOrAdd(manipulatorId, finger => this.touchPoints.TryGetValue(finger, out var touchPoint) ? this.PickGeometry(touchPoint.Position.AsVector2(this.workspace.FrameworkElement)) : null);
    }
    public GeometryPoint GetGridGeometryUnderTouch(int manipulatorId)
    {
      // Unlike the other touch queries, this is not cached and picks again on every call.
      var gridContext = this.touchPoints.TryGetValue(manipulatorId, out var touchPoint) ? this.PickGrid(touchPoint.Position.AsVector2(this.workspace.FrameworkElement)) : null;
      if (gridContext == null)
      {
        return null;
      }

      // Like GridGeometryUnderMouse, it pairs the hit position with the grid's normal, and First
      // throws if no grid has the hit plane.
      var grid = this.workspace.Grids.First(g => g.GridPlane == gridContext.GridPlane);
      return new GeometryPoint(gridContext.Position, grid.Normal);
    }

    /// <summary>Gets the projection point of a 3D point.</summary>
    /// <param name="point">Point to project.</param>
    /// <returns>Projected point in pixel coordinates.</returns>
    public Vector2 WorldToView(Vector3 point)
    {
      return this.camera.WorldToView(point, this.viewport.ViewSize);
    }

    /// <summary>Gets the pick ray of the point.</summary>
    /// <param name="point">Point to get pick ray of.</param>
    /// <returns>Pick ray of the given point.</returns>
    public Ray3 ViewToWorld(Vector2 point)
    {
      return this.camera.ViewToWorld(point, this.viewport.ViewSize);
    }

    /// <summary>Passes the input to the attached observers and to the behaviors.</summary>
    /// <param name="processInput">Action that delivers the input to an observer.</param>
    /// <param name="ignoreIsMouseOver">True to deliver the input even when the mouse is not over the view.</param>
    public void Invoke(Action<IInputObserver> processInput, bool ignoreIsMouseOver = false)
    {
      // With ignoreIsMouseOver false, nothing is delivered while the mouse is outside the active
      // source. The viewport route relies on this gating. Window handlers pass true.
      if (ignoreIsMouseOver || this.IsMouseOver)
      {
        this.inputObservers.ForEach(processInput);
        // The behaviors always receive the call after every observer.
        processInput(this.behaviors);
      }
    }

    #endregion Methods

    #region Event Handling (1)

    /// <summary> On rendering </summary>
    private void Rendering(object sender, EventArgs e)
    {
      // The request is cleared before the notifications, so a call to Animate made during them
      // schedules the next frame.
      if (this.animationRequested)
      {
        this.animationRequested = false;
        this.picker.Animate();
        this.Invoke(i => i.Animate(this.workspace), true);
      }

      if (this.cameraAnimation.IsRunning)
      {
        var elapsed = this.cameraAnimation.Elapsed.TotalSeconds;
        // While elapsed time is below the duration, the frame is interpolated. Otherwise the else
        // branch stops the stopwatch and lands exactly on the target.
        if (this.cameraAnimationSource != null && this.cameraAnimationTarget != null && this.cameraAnimationInterpolated != null && elapsed < this.cameraAnimationDuration)
        {
          // For example, 0.25 s into a 1 s animation gives 0.25. Min caps the factor at 1.
          var interpolator = Math.Min(elapsed / this.cameraAnimationDuration, 1);
          var direction = this.cameraAnimationTarget.Location - this.cameraAnimationSource.Location;
          // The straight-line distance between the source and target locations. It decides whether
          // the swing path applies, and its half becomes the swing radius.
          var zomVelocity = direction.Length;

          var interpolatedLocation = this.cameraAnimationSource.Location.Lerp(this.cameraAnimationTarget.Location, interpolator);
          // Lerping two unit directions yields a vector that is not unit length. It is normalized
          // further down.
          var interpolatedDirection = this.cameraAnimationSource.Direction.Lerp(this.cameraAnimationTarget.Direction, interpolator);

          // The swing path is considered only when the camera actually moves more than 0.01.
          if (zomVelocity > 0.01)
          {
            // For rotation around camera target instead of camera location
            var dotProduct = this.cameraAnimationSource.Direction.Dot(this.cameraAnimationTarget.Direction);
            // These measure how far each direction tilts toward the world Z axis.
            var sourceDotZ = Math.Abs(this.cameraAnimationSource.Direction.Dot(Vector3.UnitZ));
            var targetDotZ = Math.Abs(this.cameraAnimationTarget.Direction.Dot(Vector3.UnitZ));

            // The swing applies when both directions are mostly horizontal and nearly opposite.
            // For example, source (1, 0, 0) and target (-1, 0, 0) give a dot product of -1 and Z
            // tilts of 0.
            if (sourceDotZ < 0.5 && targetDotZ < 0.5 && dotProduct < -0.9)
            {
              // Render camera from rotated position! 

              // Calculate zoom center as 2D point
              var originVector2 = new Vector2(this.cameraAnimationSource.Location.X, this.cameraAnimationSource.Location.Y);
              // Only X and Y are swung. Z keeps its linearly interpolated value.
              var targetVector2 = new Vector2(this.cameraAnimationTarget.Location.X, this.cameraAnimationTarget.Location.Y);
              // The swing centre is the XY midpoint between the source and target locations.
              var zoomCenterOld = (originVector2 + targetVector2) / 2;

              var sourceDirection = this.cameraAnimationSource.Direction;
              var targetDirection = this.cameraAnimationTarget.Direction;

              // Rotate between source and target location with interpolation value around zoom center
              var dist = zomVelocity / 2;
              // If the two locations share X and Y, this offset is zero and normalization fails.
              // The frame then returns early, skipping the camera update and Commit.
              var sourceLocationRelative = originVector2 - zoomCenterOld;
              UnitVector2 sourceLocationRelativeNorm;
              if (!sourceLocationRelative.TryGetNormalized(out sourceLocationRelativeNorm))
              {
                return;
              }

              // The difference between the horizontal headings. For example, source (1, 0) has
              // heading 0 and target (-1, 0.01) has heading nearly π, giving a difference of
              // nearly π.
              var angleDiff = Math.Atan2(targetDirection.Y, targetDirection.X) - Math.Atan2(sourceDirection.Y, sourceDirection.X);

              // The direction turns by a fraction of the heading difference.
              var sinAngle = Math.Sin(angleDiff * interpolator);
              var cosAngle = Math.Cos(angleDiff * interpolator);
              // The location turns half a circle, in the heading difference's sense, around the
              // centre. At interpolator 1 it lands opposite the start, which is the target's XY
              // position when both locations share Z.
              var sinAngle2 = Math.Sin(Math.Sign(angleDiff) * Math.PI * interpolator);
              var cosAngle2 = Math.Cos(Math.Sign(angleDiff) * Math.PI * interpolator);

              // Camera Roll
              interpolatedDirection.X = cosAngle * sourceDirection.X - sinAngle * sourceDirection.Y;
              // Rotates the source direction's XY by the partial angle, a standard 2D rotation.
              interpolatedDirection.Y = sinAngle * sourceDirection.X + cosAngle * sourceDirection.Y;

              // Camera Location
              interpolatedLocation.X = zoomCenterOld.X + (cosAngle2 * sourceLocationRelativeNorm.X - sinAngle2 * sourceLocationRelativeNorm.Y) * dist;
              // The unit offset from the centre is rotated by the half-turn angle and scaled by
              // dist.
              interpolatedLocation.Y = zoomCenterOld.Y + (sinAngle2 * sourceLocationRelativeNorm.X + cosAngle2 * sourceLocationRelativeNorm.Y) * dist;
            }
          }

          // Camera Up-vector
          UnitVector3 interpolatedDirectionNorm;
          // A zero interpolated direction cannot be normalized. The frame then returns without
          // updating or committing.
          if (!interpolatedDirection.TryGetNormalized(out interpolatedDirectionNorm))
          {
            return;
          }

          var newUp = Vector3.Zero;

          var cameraTargetDirNormalized = this.cameraAnimationTarget.Direction;
          // A target looking almost straight along Z, with X and Y both below 0.001, has no usable
          // horizontal heading, so up is taken from the lerped up vectors instead.
          if (Math.Abs(cameraTargetDirNormalized.X) < 0.001 && Math.Abs(this.cameraAnimationTarget.Direction.Y) < 0.001)
          {
            var interpolatedUp = this.cameraAnimationSource.Up.Lerp(this.cameraAnimationTarget.Up, interpolator);
            var groundPlane = new Plane3(interpolatedDirectionNorm, Vector3.Zero);
            // Projecting onto the plane through the origin perpendicular to the direction keeps up
            // perpendicular to the view direction.
            newUp = groundPlane.ClosestPointTo(interpolatedUp);
          }
          else
          {
            // Make world Z-vector the guide for up-vector (to prevent odd rapidly changing camera twist problem!) 
            var zVector = Vector3.UnitZ;
            // d × (Z × d) is Z with its component along d removed, scaled by the squared length of
            // d. It is zero when d is parallel to Z.
            newUp = interpolatedDirection.Cross(zVector.Cross(interpolatedDirection));
          }

          // The fallback uses the horizontal part of the source-to-target movement, negated when
          // that movement goes down. If that is also zero, normalization below fails and the frame
          // returns.
          if (newUp.Length < 0.001)
          {
            // To avoid a problem when camera rotated to straight up/down
            newUp = interpolatedDirection.Cross(new Vector3(Math.Sign(direction.Z) * direction.X, Math.Sign(direction.Z) * direction.Y, 0).Cross(interpolatedDirection));
          }
          UnitVector3 newUpNorm;
          if (!newUp.TryGetNormalized(out newUpNorm))
          {
            return;
          }
          // it's not matter what type was the camera. Will be the same as target type.
          this.cameraAnimationInterpolated.Location = interpolatedLocation;
          // The normalized direction is stored, not the raw interpolated one.
          this.cameraAnimationInterpolated.Direction = interpolatedDirectionNorm;
          this.cameraAnimationInterpolated.Up = newUpNorm;
          this.cameraAnimationInterpolated.ProjectionType = this.cameraAnimationTarget.ProjectionType;
          // View angle and scale change linearly. For example, going from 10 to 30 at interpolator
          // 0.25 gives 15.
          this.cameraAnimationInterpolated.ViewAngle = this.cameraAnimationSource.ViewAngle + ((this.cameraAnimationTarget.ViewAngle - this.cameraAnimationSource.ViewAngle) * interpolator);
          this.cameraAnimationInterpolated.ViewScale = this.cameraAnimationSource.ViewScale + ((this.cameraAnimationTarget.ViewScale - this.cameraAnimationSource.ViewScale) * interpolator);

          // Frames are reported as animation steps, not as plain camera changes.
          this.camera.CopyFrom(this.cameraAnimationInterpolated, CameraAnimatedEventArgs.Empty);
        }
        else
        {
          // Reset stops the stopwatch, so later frames skip this block until AnimateCamera
          // restarts it.
          this.cameraAnimation.Reset();
          if (this.cameraAnimationTarget != null)
          {
            // Copying the exact target camera removes any interpolation leftover on the last
            // frame.
            this.camera.CopyFrom(this.cameraAnimationTarget, CameraAnimatedEventArgs.Empty);
          }
        }
      }

      // Runs on every visible frame, animated or not, unless an early return above skipped it.
      this.camera.Commit();
    }

    #endregion Event Handling

    #region Others (2)
    private static short LoWord(int wParam)
    {
      // Keeps the low 16 bits as a signed short. For example, 0x00010009 gives 9.
      return (short)(wParam & 0xffff);
    }

    private static short HiWord(int wParam)
    {
      // Shifts the high 16 bits down. For example, 0x00780000 gives 0x78, which is 120.
      return (short)(wParam >> 16);
    }

    private static Vector2 GetMousePosition(UIElement control)
    {
      var point = Mouse.GetPosition(control);
      // The WPF point is converted through AsVector2 with the same element.
      return point.AsVector2(control);
    }

    private static MouseButtons GetMouseButtons(int wParam)
    {
      // Only the low word's flag bits matter. For example, 0x0011 yields Left|Middle, and bit 0x04
      // or 0x08 adds no button.
      var mkParam = LoWord(wParam);
      var buttons = MouseButtons.None;
      if ((mkParam & 0x01) == 0x01)
      {
        buttons |= MouseButtons.Left;
      }

      if ((mkParam & 0x02) == 0x02)
      {
        buttons |= MouseButtons.Right;
      }

      if ((mkParam & 0x10) == 0x10)
      {
        buttons |= MouseButtons.Middle;
      }

      return buttons;
    }

    private static MouseButtons GetChangedMouseButton(MouseButtonEventArgs eventArgs)
    {
      // Wacom Intuos 4 pen 1st button can be configured as middle mouse button.
      if (IsStylusInverted(eventArgs))
      {
        // An inverted stylus is always reported as Middle, whichever button WPF says changed.
        return MouseButtons.Middle;
      }

      switch (eventArgs.ChangedButton)
      {
        case MouseButton.Left:
          return MouseButtons.Left;
        case MouseButton.Right:
          return MouseButtons.Right;
        case MouseButton.Middle:
          return MouseButtons.Middle;
        default:
          // The extra X buttons map to None, and the callers drop None.
          return MouseButtons.None;
      }
    }

    /// <summary>
    /// Not all Wacom tools has an eraser. In this case the inverted pen is converted to middle button.
    /// N-trig doesn't report stylus status as inverted except on WM_POINTER messages.
    /// </summary>
    /// <param name="eventArgs">Mouse button event args.</param>
    /// <returns>True if the stylus is inverted.</returns>
    private static bool IsStylusInverted(MouseButtonEventArgs eventArgs)
    {
      // Inversion counts only for devices of the Stylus tablet type. Touch devices never report
      // Middle by this path.
      return eventArgs.StylusDevice != null && eventArgs.StylusDevice.TabletDevice != null &&
             eventArgs.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus && eventArgs.StylusDevice.Inverted;
    }

    private static System.Windows.Input.ModifierKeys GetModifierKeys(int wParam)
    {
      // Only Control (0x08) and Shift (0x04) are decoded. For example, 0x000C gives Control|Shift,
      // and Alt is never reported on this route.
      var mkParam = LoWord(wParam);
      var keys = System.Windows.Input.ModifierKeys.None;
      if ((mkParam & 0x08) == 0x08)
      {
        keys |= System.Windows.Input.ModifierKeys.Control;
      }

      if ((mkParam & 0x04) == 0x04)
      {
        keys |= System.Windows.Input.ModifierKeys.Shift;
      }

      return keys;
    }

    /// <summary>
    /// Raises the event.
    /// </summary>
    private void RaiseChanged(ChangedEventArgs eventArgs)
    {
      // In this class only AnimateCamera and SetSwitch call this.
      this.Changed.Raise(this, eventArgs);
    }
    #endregion Others (2)
  }
}
