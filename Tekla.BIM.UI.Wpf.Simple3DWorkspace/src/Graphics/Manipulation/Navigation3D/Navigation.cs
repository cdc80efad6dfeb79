/*
 * Mouse navigation for a 3D workspace. Navigation reads the workspace's BehaviorMode switch on
 * every event, picks one of four behavior sets by that mode and forwards the event to it.
 * MouseOrbit, MouseTurn, MouseWalk and MousePan all work the same way. A press of the tracked
 * button records a start position. A later move with only that button state held, more than 3
 * units from the start, clears the start and returns a Call response with a modal behavior that
 * handles the rest of the drag. The nested modal orbit and turn classes end with Return when the
 * tracked button is released, and with Break on any other button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;
using WindowsInput = System.Windows.Input;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
	/// <summary>
	/// Starts an orbit drag for one configured button. Navigation uses the left button in Rotate
	/// mode and the right button in TurnHead mode.
	/// </summary>
	public class MouseOrbit : Behavior
	{
		private readonly MouseButtons trackedButton;
		/// <summary>
		/// Holds the press position while a drag may still start, and is null otherwise. It is set
		/// only in MouseButtonDown and cleared only when the modal orbit begins.
		/// </summary>
		private Vector2? startPosition;

		public MouseOrbit(MouseButtons trackedButton)
		{
			this.trackedButton = trackedButton;
		}

		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (button == trackedButton)
			{
				startPosition = position;
			}
			return Response.Continue();
		}

		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// The button test uses equality, so holding a second button at the same time prevents
			// an orbit from starting.
			if (startPosition != null && mouseButtons == trackedButton)
			{
				// Small jitter is ignored. With a start of (10,10), a move to (12,12) is about
				// 2.83 away and continues. A move to (13,13) is about 4.24 away and starts the
				// orbit.
				if ((startPosition.Value - position).Length > 3)
				{
					// Cleared before the handoff, so the next move after the modal finishes cannot
					// start another orbit without a fresh press.
					startPosition = null;
					return Response.Call(new ModalOrbitLeft(workspace, trackedButton, position));
				}
			}
			return Response.Continue();
		}
		
		/// <summary>
		/// Rotates around the point GetRotationPoint yields for the position where the drag crossed
		/// the threshold, and shows the orbit cursor while active.
		/// </summary>
		private class ModalOrbitLeft : ModalTurnOrOrbit
		{
			private readonly MouseButtons trackedButton;

			public ModalOrbitLeft(IWorkspace workspace, MouseButtons trackedButton, Vector2 position)
				: base(workspace, position, GetRotationPoint(workspace, position))
			{
				MouseCursor = MouseCursors.OrbitCursor;
				this.trackedButton = trackedButton;
			}

			public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
			{
				// Releasing the tracked button ends the drag with Return. Releasing any other
				// button ends it with Break.
				return button == trackedButton ? Response.Return() : Response.Break();
			}

			public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
			{
				// Rotation goes on only while the held buttons still equal the tracked one. Any
				// change in the held buttons breaks out of the modal.
				return mouseButtons == trackedButton ? base.MouseMoved(workspace, position, mouseButtons, modifierKeys) : Response.Break();
			}
		}
	}

	/// <summary>
	/// Same press-then-threshold logic as MouseOrbit, but starts a turn in place. It uses the right
	/// button in most modes and the left button in TurnHead.
	/// </summary>
	public class MouseTurn : Behavior
	{
		private readonly MouseButtons trackedButton;
		private Vector2? startPosition;

		public MouseTurn(MouseButtons trackedButton)
		{
			this.trackedButton = trackedButton;
		}

		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (button == trackedButton) startPosition = position;
			return Response.Continue();
		}

		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// All three conditions are joined here. The 3-unit distance is computed only once a
			// press is pending and the button state matches.
			if (startPosition != null && mouseButtons == trackedButton && (startPosition.Value - position).Length > 3)
			{
				startPosition = null;
				return Response.Call(new ModalMouseTurn(workspace, trackedButton, position));
			}
			return Response.Continue();
		}
		
		/// <summary>
		/// Pivots around the camera's own location instead of a scene point, so the view turns in
		/// place rather than orbiting.
		/// </summary>
		private class ModalMouseTurn : ModalTurnOrOrbit
		{
			private readonly MouseButtons button;

			/// <summary>
			/// The pivot is taken once, when the modal is built, from the camera location at that
			/// moment.
			/// </summary>
			public ModalMouseTurn(IWorkspace workspace, MouseButtons button, Vector2 position)
				: base(workspace, position, workspace.Camera.Location)
			{
				MouseCursor = MouseCursors.LookAroundCursor;
				this.button = button;
			}

			public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
			{
				return button == this.button ? Response.Return() : Response.Break();
			}

			public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
			{
				return mouseButtons == button ? base.MouseMoved(workspace, position, mouseButtons, modifierKeys) : Response.Break();
			}
		}
	}

	/// <summary>
	/// Starts a walk drag for the left button in Walk mode.
	/// </summary>
	public class MouseWalk : Behavior
	{
		private readonly MouseButtons trackedButton;
		private Vector2? startPosition;

		public MouseWalk(MouseButtons trackedButton)
		{
			this.trackedButton = trackedButton;
		}

		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (button == trackedButton)
			{
				startPosition = position;
			}
			return Response.Continue();
		}

		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (startPosition != null && mouseButtons == trackedButton)
			{
				if ((startPosition.Value - position).Length > 3)
				{
					startPosition = null;
					// Unlike the other modals here, ModalWalk gets no button argument.
					return Response.Call(new ModalWalk(workspace, position));
				}
			}
			// When no walk starts, the event falls through to the base Behavior handler instead of
			// returning Continue as the other mouse behaviors do.
			return base.MouseMoved(workspace, position, mouseButtons, modifierKeys);
		}
	}

	/// <summary>
	/// Acts as one IBehavior whose events go to the behavior set for the current navigation mode.
	/// </summary>
	public class Navigation : IBehavior
	{
		/// <summary>
		/// Refreshed by Invoke after every forwarded event from the active set. It becomes null
		/// when the current mode has no entry in the table.
		/// </summary>
		public MouseCursor MouseCursor { get; private set; }

		#region events
		event EventHandler<WorkspaceEventArgs> installed;
		public event EventHandler<WorkspaceEventArgs> Installed { add { installed += value; } remove { installed -= value; } }

		event EventHandler<WorkspaceEventArgs> uninstalled;
		public event EventHandler<WorkspaceEventArgs> Uninstalled { add { uninstalled += value; } remove { uninstalled -= value; } }
		#endregion

		public void Install(IWorkspace workspace)
		{
			// All four sets are installed, not only the active one, so a mode change takes effect
			// without reinstalling.
			modes.Values.ForEach(behavior => behavior.Install(workspace));

			installed.Raise(this, new WorkspaceEventArgs(workspace));
		}

		public void Uninstall(IWorkspace workspace)
		{
			modes.Values.ForEach(behavior => behavior.Uninstall(workspace));

			uninstalled.Raise(this, new WorkspaceEventArgs(workspace));
		}

		/// <summary>
		/// Each set binds the left button to the mode's own action. Right turns, except in
		/// TurnHead, where left and right swap orbit and turn. Middle always pans, and touch input
		/// and zoom are included in every set.
		/// </summary>
		private readonly Dictionary<NavigationModes, IBehavior> modes = new Dictionary<NavigationModes, IBehavior>
		{
			{
				NavigationModes.Rotate, new BehaviorList(new MouseOrbit(MouseButtons.Left), new MouseTurn(MouseButtons.Right), new MousePan(MouseButtons.Middle), new TouchNavigation(NavigationModes.Rotate), new Zoom())
			},
			{
				NavigationModes.Pan, new BehaviorList(new MousePan(MouseButtons.Left), new MouseTurn(MouseButtons.Right), new MousePan(MouseButtons.Middle), new TouchNavigation(NavigationModes.Pan), new Zoom())
			},
			{
				NavigationModes.Walk, new BehaviorList(new MouseWalk(MouseButtons.Left), new MouseTurn(MouseButtons.Right), new MousePan(MouseButtons.Middle), new TouchNavigation(NavigationModes.Walk), new Zoom())
			},
			{
				NavigationModes.TurnHead, new BehaviorList(new MouseTurn(MouseButtons.Left), new MouseOrbit(MouseButtons.Right), new MousePan(MouseButtons.Middle), new TouchNavigation(NavigationModes.TurnHead), new Zoom())
			}
		};

		public Response Animate(IWorkspace workspace)
		{
			return Invoke(workspace, behavior => behavior.Animate(workspace));
		}

		public Response Timeout(IWorkspace workspace, object target)
		{
			return Invoke(workspace, behavior => behavior.Timeout(workspace, target));
		}

		public Response SwitchSet(IWorkspace workspace, object key, object value)
		{
			return Invoke(workspace, behavior => behavior.SwitchSet(workspace, key, value));
		}

		public Response KeyDown(IWorkspace workspace, WindowsInput.Key key, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behavior => behavior.KeyDown(workspace, key, modifierKeys));
		}
		
		public Response KeyUp(IWorkspace workspace, WindowsInput.Key key, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behavior => behavior.KeyUp(workspace, key, modifierKeys));
		}

		public Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behaviour => behaviour.MouseMoved(workspace, position, mouseButtons, modifierKeys));
		}

		public Response MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behaviour => behaviour.MouseHover(workspace, position, mouseButtons, modifierKeys));
		}

		public Response MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behaviour => behaviour.MouseLeave(workspace, position, mouseButtons, modifierKeys));
		}

		public Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behavior => behavior.MouseButtonDown(workspace, position, button, mouseButtons, modifierKeys));
		}

		public Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behavior => behavior.MouseButtonUp(workspace, position, button, mouseButtons, modifierKeys));
		}

		public Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behavior => behavior.MouseButtonDoubleClicked(workspace, position, button, mouseButtons, modifierKeys));
		}

		public Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys)
		{
			return Invoke(workspace, behaviour => behaviour.MouseModifierKeysChanged(workspace, position, mouseButtons, modifierKeys));
		}

		public Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, WindowsInput.ModifierKeys modifierKeys, double mouseWheelDelta)
		{
			return Invoke(workspace, behaviour => behaviour.MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta));
		}

		public Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
		{
			return Invoke(workspace, behaviour => behaviour.TouchDown(workspace, touchPoint));
		}

		public Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
		{
			return Invoke(workspace, behaviour => behaviour.TouchMove(workspace, touchPoints));
		}

		public Response TouchUp(IWorkspace workspace, TouchPoint touchPoints)
		{
			return Invoke(workspace, behaviour => behaviour.TouchUp(workspace, touchPoints));
		}

		public Response ToolDown(IWorkspace workspace, TouchPoint point)
		{
			return Invoke(workspace, behaviour => behaviour.ToolDown(workspace, point));
		}

		public Response ToolMove(IWorkspace workspace, IList<TouchPoint> points)
		{
			return Invoke(workspace, behaviour => behaviour.ToolMove(workspace, points));
		}

		public Response ToolUp(IWorkspace workspace, TouchPoint point)
		{
			return Invoke(workspace, behaviour => behaviour.ToolUp(workspace, point));
		}
		
		/// <summary>
		/// Looks up the mode afresh on each call, so a switch change applies from the next event
		/// onward. For example, with the switch set to Pan, a left-button drag reaches
		/// MousePan(Left). If the mode has no entry, the event returns Continue.
		/// </summary>
		private Response Invoke(IWorkspace workspace, Func<IBehavior, Response> processInput)
		{
			var behavior = modes.GetValueOrDefault(workspace.Manipulator.GetSwitch<NavigationModes>(CommonSwitches.BehaviorMode));
			var response = behavior != null ? processInput(behavior) : Response.Continue();
			// The cursor is read after the event is processed, so it reflects any state the event
			// just changed, such as a modal taking over.
			MouseCursor = behavior != null ? behavior.MouseCursor : null;
			return response;
		}
	}

	/// <summary>
	/// Starts a pan drag. It is bound to the middle button in every mode and also to the left
	/// button in Pan mode.
	/// </summary>
	public class MousePan : Behavior
	{
		private readonly MouseButtons trackedButton;
		private Vector2? startPosition;

		public MousePan(MouseButtons trackedButton)
		{
			this.trackedButton = trackedButton;
		}

		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (button == trackedButton)
			{
				startPosition = position;
			}
			return Response.Continue();
		}

		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// Equality with the held buttons means a drag with another button also down never
			// starts a pan.
			if (startPosition != null && mouseButtons == trackedButton)
			{
				if ((startPosition.Value - position).Length > 3)
				{
					startPosition = null;
					// The tracked button is passed on to ModalPan together with the position where
					// the threshold was crossed.
					return Response.Call(new ModalPan(workspace, position, trackedButton));
				}
			}
			return Response.Continue();
		}
	}
}
