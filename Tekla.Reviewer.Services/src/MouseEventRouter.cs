/*
 * Turns the raw mouse events raised by a Viewport3D into interactor input events. The constructor
 * subscribes one handler to each of twelve viewport mouse events, and Dispose removes the same
 * twelve, so Dispose is what stops forwarding and lets the viewport drop its references to the
 * router. Each handler checks that its arguments are MouseEventArgs, reads Shift and Ctrl from the
 * event's Parameter through KeyboardState, and passes the event kind, the stored camera, the mouse
 * position and the view size to the interactor's InputDeviceEventHandler. The wheel handler also
 * adds a scroll amount derived from Parameter.
 */
namespace Tekla.Reviewer.Services
{
    using System;
    using ModelSharingFoundation.Interactor;
    using ModelSharingFoundation.Wpf;

    /// <summary>
    /// Internal class for routing mouse events.
    /// </summary>
    internal class MouseEventRouter : IDisposable
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseEventRouter"/> class.
        /// </summary>
        /// <param name="viewport3D">The Viewport 3D.</param>
        /// <param name="interactor">Interactor.</param>
        /// <param name="camera">The Interactor camera implementation.</param>
        internal MouseEventRouter(Viewport3D viewport3D, Interactor interactor, IInteractorCamera camera)
        {
            // These are kept for the router's lifetime; the camera goes unchanged into every
            // forwarded event.
            _viewport3D = viewport3D;
            _interactor = interactor;
            _interactorCamera = camera;

            // Forwarding starts as soon as the router is constructed. Each subscription here has a
            // matching removal in Dispose, and a handler added without one would keep running
            // after Dispose.
            _viewport3D.EventMouseModifierKey += MouseModifierKeyEventHandler;
            _viewport3D.EventMouseMove += MouseMoveEventHandler;
            _viewport3D.EventMouseLeave += MouseLeaveEventHandler;
            _viewport3D.EventMouseWheel += MouseWheelEventHandler;

            _viewport3D.EventLeftMouseButtonDown += LeftMouseButtonDownEventHandler;
            _viewport3D.EventLeftMouseButtonUp += LeftMouseButtonUpEventHandler;
            _viewport3D.EventMiddleMouseButtonDown += MiddleMouseButtonDownEventHandler;
            _viewport3D.EventMiddleMouseButtonUp += MiddleMouseButtonUpEventHandler;
            _viewport3D.EventLeftMouseButtonDoubleClick += LeftMouseButtonDoubleClickEventHandler;

            // Right button events, including double click, are forwarded the same way as the left
            // ones; no button is filtered here.
            _viewport3D.EventRightMouseButtonDown += RightMouseButtonDownEventHandler;
            _viewport3D.EventRightMouseButtonUp += RightMouseButtonUpEventHandler;
            _viewport3D.EventRightMouseButtonDoubleClick += RightMouseButtonDoubleClickEventHandler;
        }

        /// <summary>
        /// Dispose of everything.
        /// </summary>
        public void Dispose()
        {
            // Removes exactly the handlers added in the constructor; it only detaches and does not
            // dispose the viewport or the interactor.
            _viewport3D.EventMouseModifierKey -= MouseModifierKeyEventHandler;
            _viewport3D.EventMouseMove -= MouseMoveEventHandler;
            _viewport3D.EventMouseLeave -= MouseLeaveEventHandler;
            _viewport3D.EventMouseWheel -= MouseWheelEventHandler;

            _viewport3D.EventLeftMouseButtonDown -= LeftMouseButtonDownEventHandler;
            _viewport3D.EventLeftMouseButtonUp -= LeftMouseButtonUpEventHandler;
            _viewport3D.EventMiddleMouseButtonDown -= MiddleMouseButtonDownEventHandler;
            _viewport3D.EventMiddleMouseButtonUp -= MiddleMouseButtonUpEventHandler;
            _viewport3D.EventLeftMouseButtonDoubleClick -= LeftMouseButtonDoubleClickEventHandler;

            _viewport3D.EventRightMouseButtonDown -= RightMouseButtonDownEventHandler;
            _viewport3D.EventRightMouseButtonUp -= RightMouseButtonUpEventHandler;
            _viewport3D.EventRightMouseButtonDoubleClick -= RightMouseButtonDoubleClickEventHandler;
        }

        #endregion

        #region MouseEventHandlers

        /// <summary>
        /// Mouse modifier key event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MouseModifierKeyEventHandler(object sender, EventArgs eventArgs)
        {
            // The handler signature takes EventArgs, so the concrete type is checked here; any
            // other type throws instead of forwarding a partial event.
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            // KeyboardState is built from the integer Parameter and supplies the Shift and Ctrl
            // flags used below.
            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // ModifierKeysChanged lets the interactor react to Shift or Ctrl alone, and position
            // and view size are still included, so the event is as complete as a move.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.ModifierKeysChanged,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            // The router, not the viewport, is passed as sender; the original sender argument is
            // not used by any handler.
            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Mouse move event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MouseMoveEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                // The throw happens inside the viewport's event dispatch, so it propagates to the
                // code that raised the event.
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            // Modifier state is sent with every move, so the interactor has current Shift and Ctrl
            // values even between ModifierKeysChanged events.
            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.MouseMove,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            // A new arguments object is created and forwarded for each move; the router keeps
            // nothing between calls.
            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Mouse leave event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MouseLeaveEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // MouseLeave still carries the position and view size the viewport reports with it, so
            // the interactor receives a full event rather than a bare notification.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.MouseLeave,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Mouse wheel event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MouseWheelEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // Uses the wheel-specific argument type, whose extra value is Parameter divided by 120
            // as a double: +240 gives 2.0, and -60 gives -0.5 instead of being truncated to 0 by
            // integer division.
            var interactorInputDeviceMouseWheelEventArgs =
                new InteractorInputDeviceMouseWheelEventArgs(
                    InputDeviceEventType.MouseWheel,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl,
                    mouseEventArgs.Parameter / 120d);

            // The wheel arguments go through the same InputDeviceEventHandler entry as every other
            // event; the event type tells the interactor to read the scroll amount.
            _interactor.InputDeviceEventHandler(this, interactorInputDeviceMouseWheelEventArgs);
        }

        /// <summary>
        /// Left mouse button double click event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LeftMouseButtonDoubleClickEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // Forwarded as its own LeftButtonDoubleClick type; any pairing with the down and up
            // events is left to the interactor.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.LeftButtonDoubleClick,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Left mouse button down event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LeftMouseButtonDownEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // Down and up are forwarded as separate events, and the router keeps no press state,
            // so only the interactor can recognise a drag.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.LeftButtonDown,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Left mouse button up event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LeftMouseButtonUpEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // An up event is forwarded even if this router never saw the matching down, since
            // nothing here pairs them.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.LeftButtonUp,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Middle mouse button down event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MiddleMouseButtonDownEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // The middle button gets no special treatment here; what it triggers is decided by the
            // interactor from the MiddleButtonDown type.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.MiddleButtonDown,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Middle mouse button up event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void MiddleMouseButtonUpEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // MiddleButtonUp closes whatever the interactor started on MiddleButtonDown; the
            // router itself tracks nothing.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.MiddleButtonUp,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Right mouse button double click event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void RightMouseButtonDoubleClickEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // Right double click is forwarded as its own RightButtonDoubleClick type, like the
            // left one.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.RightButtonDoubleClick,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Right mouse button down event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void RightMouseButtonDownEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // Shift and Ctrl are forwarded with the press, so a modified right click reaches the
            // interactor with its modifiers.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.RightButtonDown,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }

        /// <summary>
        /// Right mouse button up event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void RightMouseButtonUpEventHandler(object sender, EventArgs eventArgs)
        {
            var mouseEventArgs = eventArgs as MouseEventArgs;
            if (mouseEventArgs == null)
            {
                throw new ArgumentException("invalid EventArgs type", "eventArgs");
            }

            var keyState = new KeyboardState((int)mouseEventArgs.Parameter);

            // RightButtonUp is forwarded like the other button releases, with the current position
            // and modifier state.
            var interactorInputDeviceEventArgs =
                new InteractorInputDeviceEventArgs(
                    InputDeviceEventType.RightButtonUp,
                    _interactorCamera,
                    mouseEventArgs.MousePosition,
                    mouseEventArgs.ViewSize,
                    keyState.Shift,
                    keyState.Ctrl);

            _interactor.InputDeviceEventHandler(this, interactorInputDeviceEventArgs);
        }
        #endregion Event handlers

        /// <summary>
        /// Kept so Dispose removes the handlers from the same viewport they were added to.
        /// </summary>
        private readonly Viewport3D _viewport3D;

        /// <summary>
        /// Receives every forwarded event through InputDeviceEventHandler.
        /// </summary>
        private readonly Interactor _interactor;

        /// <summary>
        /// Included in every forwarded arguments object together with the mouse position and view
        /// size.
        /// </summary>
        private readonly IInteractorCamera _interactorCamera;
    }
}
