namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Flags enum, so values combine bitwise: Left | Right is 3. Each member must stay a distinct
    /// power of two, and None = 0 is the value with no button pressed.
    /// </summary>
    [Flags]
    public enum MouseButtons {
        /// <summary>
        /// Zero means no buttons; testing HasFlag(None) is true for every value, so check for None
        /// with equality instead.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4
    }

    /// <summary>
    /// Interface to control manipulators of a 3D workspace.
    /// </summary>
    public interface IWorkspaceManipulator {
        /// <summary>
        /// Registers given input observers.
        /// </summary>
        /// <param name="inputObserver">Input observer instance.</param>
        void AttachInputObserver(IInputObserver inputObserver);

        /// <summary>
        /// Unregisters given input observer.
        /// </summary>
        /// <param name="inputObserver">Input observer instance.</param>
        void DetachInputObserver(IInputObserver inputObserver);

        /// <summary>
        /// Attaches the input provider.
        /// </summary>
        /// <param name="window">Window whose touch input will be handled.</param>
        void AttachInputProvider(Window window);

        /// <summary>
        /// Deattaches the input provider.
        /// </summary>
        void DeattachInputProvider();

        /// <summary>
        /// Drives the workspace animation step; the contract says nothing about the timing or
        /// threading of each call.
        /// </summary>
        void Animate();

        /// <summary>
        /// Moves the current camera toward the target camera over the given duration. The interface
        /// does not say what a zero or negative duration does, or what happens if a new animation
        /// starts before the last one ends.
        /// </summary>
        void AnimateCamera(ICamera target, TimeSpan duration);

        /// <summary>
        /// Arms a timeout for the target after dueTime. Disposing the returned handle is the only
        /// way this contract offers to release it, so callers should keep the handle for as long as
        /// the timeout matters.
        /// </summary>
        IDisposable Timeout(object target, TimeSpan dueTime);

        /// <summary>
        /// Gets the value of the specified key.
        /// </summary>
        /// <typeparam name="TValue">Type of the value</typeparam>
        /// <param name="key">Specific key. Used for identification of the workspace-switch.</param>
        /// <returns>Value</returns>
        TValue GetSwitch<TValue>(WorkspaceSwitch<TValue> key);

        /// <summary>
        /// Sets the value of the specified key.
        /// </summary>
        /// <typeparam name="TValue">Type of the value</typeparam>
        /// <param name="key">Specific key. Used for identification of the workspace-switch.</param>
        /// <param name="value">New value of the key.</param>
        void SetSwitch<TValue>(WorkspaceSwitch<TValue> key, TValue value);

        /// <summary>
        /// Performs a hit test to graphical reference objects at the specified point in the working space.
        /// </summary>
        /// <param name="point"> The specified point in the working space.</param>
        /// <returns>If no such object, the hittest result will be null.</returns>
        ReferenceObjectHitTestContext HitTestObject(Vector2 point);

        /// <summary>
        /// Performs a hit test to graphical markups at the specified point in the working space.
        /// </summary>
        /// <param name="point"> The specified point in the working space.</param>
        /// <returns>If no such markup, the hittest result will be null.</returns>
        MarkupEntityHitTestContext HitTestMarkup(Vector2 point);

        /// <summary>
        /// Returns object rather than a single type because the hit can be of more than one kind,
        /// for example a reference object or a markup. Callers must type-test the result, and
        /// should expect null when nothing is hit, as the other pick methods do.
        /// </summary>
        object PickOne(Vector2 point);

        /// <summary>
        /// Returns the markup located at the specified point if there is any located
        /// at the specified point.
        /// </summary>
        /// <param name="point">The specified point in the working space.</param>
        /// <returns> The markup. Return null if the markup is not found.</returns>
        IMarkup PickMarkup(Vector2 point);

        /// <summary>
        /// Return a list of markups according to picking mode and clip planes.
        /// </summary>
        /// <param name="clipPlanes">The clip plane set form which the markups are picked.</param>
        /// <param name="pickingMode">Completely inside mode or intersect mode.</param>
        /// <returns>A list of markups picked with specified conditions.</returns>
        IEnumerable<IMarkup> PickMarkups(IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode);

        /// <summary>
        /// Return a list of markups located in the box within which upperLeftCorner position indicates top left
        /// bottom and LowerRightCorner position indicates lower right corner in viewport coordinate.
        /// </summary>
        /// <param name="upperLeftCorner">Position of the upper left corner of the rectangle box.</param>
        /// <param name="lowerRightCorner">Position of the lower right corner of the rectangle box.</param>
        /// <param name="pickingMode">Picking mode.</param>
        /// <returns>A list of markups located.</returns>
        IEnumerable<IMarkup> PickMarkups(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode);

        /// <summary>
        /// Returns the reference object located at the specified point if there is any located
        /// at the specified point.
        /// </summary>
        /// <param name="point">The specified point in the working space.</param>
        /// <returns> The reference object. Return null if the object is not found.</returns>
        ReferenceObject PickObject(Vector2 point);

        /// <summary>
        /// Gets the list of reference objects located in the specified clip plane set.
        /// </summary>
        /// <param name="clipPlanes">Clip plane set in which the objects will be got.</param>
        /// <param name="pickingMode">Indicate the location of the objects.</param>
        /// <returns>Objects located in the space specified by clip plane set and picking mode.</returns>
        IEnumerable<ReferenceObject> PickObjects(IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode);

        /// <summary>
        /// Gets all objects currently in the scene.
        /// </summary>
        /// <returns>The object list.</returns>
        IEnumerable<ReferenceObject> PickObjects();

        /// <summary>
        /// Return a list of objects within a box with upperLeftCorner is the top left coner and lowerRightCorner is
        /// the bottom right corner of the box in viewport coodinate.
        /// </summary>
        /// <param name="upperLeftCorner">The position of the upper left corner of the box.</param>
        /// <param name="lowerRightCorner">The position of the lower right corner of the box.</param>
        /// <param name="pickingMode">Indicate the location of the objects.</param>
        /// <returns>Reference objects within a specified box.</returns>
        IEnumerable<ReferenceObject> PickObjects(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode);

        /// <summary>
        /// Returns the clip plane located at the specified point if there is any located
        /// at the specified point.
        /// </summary>
        /// <param name="point">The specified point in the working space.</param>
        /// <returns> The clip plane. Return null if the clip plane is not found.</returns>
        IClipPlane PickClipPlane(Vector2 point);

        /// <summary>
        /// Gets the geometry located at the specified point in workspace. Does not return grids.
        /// Search only through visualizations of loaded reference files and geometric markups.
        /// </summary>
        /// <param name="point">The specified point in the working space.</param>
        /// <returns> The geometry. Return null if no geometry is not found.</returns>
        GeometryPoint PickGeometry(Vector2 point);

        /// <summary>
        /// Gets the geometry located at the center of the screen. Does not return grids.
        /// Search only through visualizations of loaded reference files and geometric markups.
        /// </summary>
        /// <param name="camera">Camera whose viewport dimensions are used.</param>
        GeometryPoint PickGeometry(ICamera camera);

        /// <summary>
        /// Gets the reference object currently under the manipulator.
        /// Manipulator could be a mouse or a touch (identified by an argument id).
        /// </summary>
        /// <param name="manipulatorId">Id of the touch manipulator. -1 for mouse cursor.</param>
        /// <returns></returns>
        object GetObjectUnderTouch(int manipulatorId);

        /// <summary>
        /// Gets the geometry currently under the manipulator.
        /// Manipulator could be a mouse or a touch (identified by an argument id).
        /// </summary>
        /// <param name="manipulatorId">Id of the touch manipulator. -1 for mouse cursor.</param>
        /// <returns></returns>
        GeometryPoint GetGeometryUnderTouch(int manipulatorId);

        /// <summary>
        /// Gets the grid geometry currently under the touch manipulator identified by the argument id.
        /// </summary>
        /// <param name="manipulatorId">Id of the touch manipulator.</param>
        /// <returns>The point on the grid and the grid's normal, or null when no grid is under it.</returns>
        GeometryPoint GetGridGeometryUnderTouch(int manipulatorId);

        /// <summary>
        /// Transforms a 3D point in 3D-world into a 2D point in viewport-world.
        /// </summary>
        /// <param name="point">3D point</param>
        /// <returns>2D point</returns>
        Vector2 WorldToView(Vector3 point);

        /// <summary>
        /// Maps a 2D point (of viewport) to a 3D ray (in the 3d-world).
        /// </summary>
        /// <param name="point">2d point</param>
        /// <returns></returns>
        Ray3 ViewToWorld(Vector2 point);

        /// <summary>
        /// Cursor shape over the viewport. It is settable, so whatever sets it last wins, and
        /// several input observers writing it can overwrite one another.
        /// </summary>
        MouseCursor MouseCursor { get; set; }

        /// <summary>
        /// Current position of the mouse-cursor (null if not within the viewport).
        /// </summary>
        Vector2? MousePosition { get; }

        /// <summary>
        /// Gets the reference object currently under the mouse cursor.
        /// </summary>
        object ObjectUnderMouse { get; }

        /// <summary>
        /// Gets the geometry currently under the mouse cursor.
        /// </summary>
        GeometryPoint GeometryUnderMouse { get; }

        /// <summary>
        /// Gets the geometry currently under the mouse cursor.
        /// </summary>
        GeometryPoint GridGeometryUnderMouse { get; }

        /// <summary>
        /// Gets the geometry currently on camera's middle point.
        /// </summary>
        GeometryPoint GeometryOnMiddlePoint { get; }

        /// <summary>
        /// Gets the geometry currently under the camera.
        /// </summary>
        GeometryPoint GeometryUnderCamera { get; }

        /// <summary>
        /// Gets the world (3D) bounding box of the currently visible objects within a workspace.
        /// </summary>
        AxisAlignedBox3 WorldBoundingBox { get; }

        /// <summary>
        /// Gets or sets the view matrix to manipulate the camera.
        /// </summary>
        Matrix4 ViewMatrix { get; set; }

        /// <summary>
        /// Gets the view size of the manipulator.
        /// </summary>
        Vector2 ViewSize { get; }

        /// <summary>
        /// Gets the visual that acts as canvas for touch input from the window.
        /// </summary>
        UIElement Visual { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has high priority.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is high priority; otherwise, <c>false</c>.
        /// </value>
        bool IsHighPriority { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sensitive for mouse input.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is sensitive to mouse input; otherwise, <c>false</c>.
        /// </value>
        bool IsSensitiveMouse { get; set; }
    }
}
