/*
 * Lets a left-button press or a touch grab a clip plane under the pointer and slide it along its
 * own normal. The outer behavior remembers the plane and the press point. Once the pointer travels
 * past a small threshold, it saves the workspace if it can and returns a Call response carrying a
 * ModalDragClipPlane, which then handles move events. The modal part keeps, per device id, the
 * grabbed plane and its location at grab time. It lets further fingers grab other planes and
 * returns once the last device lifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
	/// <summary>
	/// Lets the user cut the model with a datum plane.
	/// </summary>
	/// <exclude />
	public class DragClipPlane : Behavior
	{
		/// <summary>
		/// Screen point where the press or touch began; drag distance is measured from it.
		/// </summary>
		private Vector2 activationPoint;
		/// <summary>
		/// Plane grabbed at press time, or null. A non-null value is what arms the drag in
		/// MouseMoved and TouchMove, and both release handlers clear it.
		/// </summary>
		private IClipPlane clipPlane;

        /// <exclude />
		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
		{
			if (!workspace.Picker.IsPicking)
			{
				if (clipPlane != null && mouseButtons == MouseButtons.Left)
				{
					// A squared distance above 9 means the pointer moved more than 3 pixels. From
					// (100,100), a move to (103,100) gives 9 and no drag, while (104,100) gives 16
					// and starts the drag. Below the threshold, execution falls through to the
					// cursor update.
					if ((activationPoint - position).SquaredLength > 9)
					{
						// The mouse has dragged from the original position. Save has to be done, because otherwise the dragging is not recorded in the undo/redo history.
						if (workspace.CanSave)
						{
							workspace.Save();
						}
						return Response.Call(new ModalDragClipPlane(workspace, clipPlane));
					}
				}
				// Hover feedback: the hand cursor shows only while a clip plane lies under the
				// pointer.
				var p = workspace.Manipulator.PickClipPlane(position);
				this.MouseCursor = p != null ? MouseCursors.HandCursor : null;
			}
			return Response.Continue();
		}

		/// <exclude />
		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
		{
			if (button == MouseButtons.Left && !workspace.Picker.IsPicking)
			{
			    // The plane is picked at the manipulator's own pointer position rather than the
			    // event position, and nothing is armed when that position is unknown.
			    var mousePosition = workspace.Manipulator.MousePosition;
                if (mousePosition != null)
			    {
			        activationPoint = position;
			        clipPlane = ((WorkspaceManipulator)workspace.Manipulator).PickClipPlane(workspace.Manipulator.MousePosition.Value);
			    }			    
			}
			return Response.Continue();
		}

        /// <exclude />
		public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
		{
			// Unlike TouchDown, a mouse press does not highlight the plane, yet the left release
			// still unhighlights it.
			if (button == MouseButtons.Left)
			{
				if (clipPlane != null)
				{
					workspace.ClipPlanes.Unhighlight(clipPlane);
				}
				clipPlane = null;
			}
			return Response.Continue();
		}

        /// <exclude />
		public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
		{
			if (!workspace.Picker.IsPicking)
			{
				activationPoint = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);
				clipPlane = ((WorkspaceManipulator)workspace.Manipulator).PickClipPlane(touchPoint.Position.AsVector2(workspace.Manipulator.Visual));
				// A touch picks, highlights and sets the hand cursor at once, since there is no
				// hover step to show it beforehand.
				if (clipPlane != null)
				{
					this.MouseCursor = MouseCursors.HandCursor;
					workspace.ClipPlanes.Highlight(clipPlane);
				}
			}
			return Response.Continue();
		}

        /// <exclude />
		public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
		{
			if (!workspace.Picker.IsPicking)
			{
				if (clipPlane != null)
				{
					if (touchPoints.Any())
					{
						// Only the last point of the batch is checked, and its identifier becomes
						// the device that the modal drag follows.
						TouchPoint touch = touchPoints.Last();
						var position = touch.Position.AsVector2(workspace.Manipulator.Visual);
						// Touch uses a plain distance of 10 instead of the mouse's squared 9, so a
						// finger must travel more than 10 pixels; from (0,0) to (8,7) is about
						// 10.6 and starts the drag.
						if ((activationPoint - position).Length > 10)
						{
							// The mouse has dragged from the original position. Save has to be done, because otherwise the dragging is not recorded in the undo/redo history.
							if (workspace.CanSave)
							{
								workspace.Save();
							}
							return Response.Call(new ModalDragClipPlane(workspace, clipPlane, touch.Identifier));
						}
					}
				}
			}
			return Response.Continue();
		}

        /// <exclude />
		public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
		{
			// Unlike a mouse release, any lifted touch clears the grab and resets the cursor.
			if (clipPlane != null)
			{
				workspace.ClipPlanes.Unhighlight(clipPlane);
			}
			clipPlane = null;
			this.MouseCursor = null;
			return Response.Continue();
		}

		/// <summary>
		/// Each entry of the two dictionaries and of Devices shares a device id, and entries are
		/// added and removed together so the three stay in step.
		/// </summary>
		private sealed class ModalDragClipPlane : ModalBehavior
		{
			private readonly Dictionary<int, IClipPlane> clipPlanes = new Dictionary<int, IClipPlane>();
			private readonly Dictionary<int, Vector3> planePositions = new Dictionary<int, Vector3>();

			/// <summary>
			/// The default id of -1 is what the mouse path passes, since it has no touch
			/// identifier.
			/// </summary>
			public ModalDragClipPlane(IWorkspace workspace, IClipPlane clipPlane, int touchDeviceId = -1)
			{
				if (clipPlane == null)
				{
					throw new ArgumentNullException("clipPlane");
				}
				AttachDevice(workspace, clipPlane, touchDeviceId);
				MouseCursor = MouseCursors.DraggingHandCursor;
			}

			private void AttachDevice(IWorkspace workspace, IClipPlane clipPlane, int deviceId)
			{
				// A device may hold only one plane and a plane only one device; breaking either
				// rule throws rather than overwriting an entry.
				if (Devices.Contains(deviceId))
				{
					throw new ArgumentException("deviceId");
				}
				if (clipPlane == null)
				{
					throw new ArgumentNullException("clipPlane");
				}
				if (clipPlanes.ContainsValue(clipPlane))
				{
					throw new ArgumentException("clipPlane");
				}
				Devices.Add(deviceId);
				clipPlanes.Add(deviceId, clipPlane);
				// The grab-time location, not the live one, anchors the line that each later move
				// is projected onto.
				planePositions.Add(deviceId, clipPlane.Location);
				workspace.ClipPlanes.Highlight(clipPlane);
			}

			private void DetachDevice(IWorkspace workspace, int deviceId)
			{
				if (!Devices.Contains(deviceId))
				{
					throw new ArgumentException("deviceId");
				}
				// Unhighlighting runs before the entries are removed, because it needs the plane
				// looked up by id.
				workspace.ClipPlanes.Unhighlight(clipPlanes[deviceId]);
				planePositions.Remove(deviceId);
				clipPlanes.Remove(deviceId);
				Devices.Remove(deviceId);
			}

            /// <exclude />
			public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
			{
				if (IsMouse)
				{
					var point = workspace.Manipulator.ViewToWorld(position);
					// Direction is the plane's normal and is passed unchanged into the copy below,
					// so only Location ever changes.
					var line = new Line3(planePositions[MouseId], clipPlanes[MouseId].Direction);
					// Taking the point of the normal line nearest to the pointer's ray keeps the
					// plane's orientation and moves only its offset.
					var location = line.ClosestPointTo(point);
					clipPlanes[MouseId].CopyFrom(new ClipPlane { Location = location, Direction = clipPlanes[MouseId].Direction });
				}
				// Break keeps other behaviors from seeing mouse moves while the drag lasts.
				return Response.Break();
			}

            /// <exclude />
			public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
			{
				// Any button release ends the mode with Return, but only the left button detaches
				// and unhighlights the plane.
				if (IsMouse && button == MouseButtons.Left)
				{
					DetachDevice(workspace, MouseId);
				}
				return Response.Return();
			}

            /// <exclude />
			public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
			{
				// During a touch drag, each new finger may grab a further plane. A plane that is
				// already held is skipped here, so the duplicate check in AttachDevice does not
				// throw.
				if (!IsMouse && !Devices.Contains(touchPoint.Identifier))
				{
					var p = ((WorkspaceManipulator)workspace.Manipulator).PickClipPlane(touchPoint.Position.AsVector2(workspace.Manipulator.Visual));
					if (p != null && !clipPlanes.ContainsValue(p))
					{
						AttachDevice(workspace, p, touchPoint.Identifier);
					}
				}
				return Response.Break();
			}

            /// <exclude />
			public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
			{
				foreach (int device in Devices)
				{
					// A batch may hold several points for one finger, and the last one is used. A
					// device with no point in the batch keeps its plane where it is.
					TouchPoint touchPoint = touchPoints.LastOrDefault(p => device == p.Identifier);
					if (touchPoint != null)
					{
						var point = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);
						var position = workspace.Manipulator.ViewToWorld(point);
						var line = new Line3(planePositions[device], clipPlanes[device].Direction);
						var location = line.ClosestPointTo(position);
						clipPlanes[device].CopyFrom(new ClipPlane { Location = location, Direction = clipPlanes[device].Direction });
					}
				}
				return Response.Break();
			}

            /// <exclude />
			public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
			{
				if (Devices.Contains(touchPoint.Identifier))
				{
					DetachDevice(workspace, touchPoint.Identifier);
				}
				// The mode stays active with Break while any finger still holds a plane, and it
				// returns once none do.
				return Devices.Count > 0 ? (Response)Response.Break() : Response.Return();
			}
		}
	}
}
