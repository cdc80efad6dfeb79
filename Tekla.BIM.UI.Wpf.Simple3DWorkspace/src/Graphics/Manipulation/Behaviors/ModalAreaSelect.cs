/*
 * Drags a rubber-band rectangle over the view and turns what falls inside it into a selection, by
 * mouse or by one followed finger. Move events only store the latest point and ask the manipulator
 * to animate; Animate then redraws the rectangle markup and previews the result as highlights. On
 * release, the rectangle and highlights are removed and the selection is changed according to the
 * modifier keys. While a drag runs, most input is answered with Break so other behaviors do not
 * act on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
	/// <summary>
	/// Makes area selections.
	/// </summary>
	/// <exclude />
	public class ModalAreaSelect : Behavior
	{
		/// <summary>
		/// Corner where the drag began, or null when no drag is in progress; many handlers use this
		/// to decide whether to swallow input.
		/// </summary>
		private Vector2? startPoint;
		/// <summary>
		/// Rectangle markup currently shown; it is replaced on each redraw.
		/// </summary>
		private IMarkup rectangle;
		/// <summary>
		/// Latest pointer point, read by Animate.
		/// </summary>
		private Vector2 lastPosition = Vector2.Zero;
		/// <summary>
		/// Drag owner: 0 waits for a new drag, -1 means the mouse drives it, and a positive value
		/// is the identifier of the finger being followed.
		/// </summary>
		int followedTouch;

        public ModalAreaSelect() { }

		/// <summary>
		/// Starts already inside a drag from startPoint, owned by the mouse unless a finger id is
		/// given.
		/// </summary>
		internal ModalAreaSelect(IWorkspace workspace, Vector2 position, Vector2 startPoint, int followedId = -1)
		{
			this.startPoint = startPoint;
			this.followedTouch = followedId;
			MouseCursor = MouseCursors.CrosshairAreaCursor;
		}
		
		/// <summary>
		/// Does the rectangle and highlight work that the move handlers only schedule.
		/// </summary>
		public override Response Animate(IWorkspace workspace)
		{
			ReplaceHighlight(workspace, lastPosition);
			return Response.Break();
		}

		public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// In the idle state, a left press starts a mouse drag at the press point.
			if (followedTouch == 0)
			{
				if (button == MouseButtons.Left)
				{
					followedTouch = -1;
					startPoint = position;
					UpdateMouseCursor();
					return Response.Break();
				}
				if (startPoint != null)
				{
					return Response.Break();
				}
			}
			else if (followedTouch > 0)
			{
				// While a finger owns the drag, every mouse press is swallowed.
				return Response.Break();
			}
			return Response.Continue();
		}

		public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (followedTouch < 0)
			{
				// A release at the very start point ends the mode without changing the selection.
				if (position.Equals(startPoint))
				{
					startPoint = null;
					return Response.Return();
				}
				if (button == MouseButtons.Left)
				{
					// The rectangle and preview highlights are cleared under SuppressChanges
					// before the selection changes.
					workspace.SuppressChanges(() => { workspace.Markups.Remove(rectangle); workspace.Objects.UnhighlightAll(); workspace.Markups.UnhighlightAll(); });
					// ReplaceSelection reads startPoint, so it must run before startPoint is
					// cleared below.
					ReplaceSelection(workspace, position);
					followedTouch = 0;
					startPoint = null;
					return Response.Return();
				}
				if (startPoint != null)
				{
					return Response.Break();
				}
			}
			else if (followedTouch > 0)
			{
				return Response.Break();
			}
			return Response.Continue();
		}

        public override Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (startPoint != null)
			{
				return Response.Break();
			}
			return Response.Continue();
		}

        public override Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (followedTouch < 0)
			{
				// A modifier change redraws the cursor and preview at once, so the new mode shows
				// without moving the pointer.
				UpdateMouseCursor();
				ReplaceHighlight(workspace, position);
				if (startPoint != null)
				{
					return Response.Break();
				}
			}
			else if (followedTouch > 0)
			{
				return Response.Break();
			}
			return Response.Continue();
		}

		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			if (followedTouch < 0)
			{
				if (startPoint != null)
				{
					lastPosition = position;
					workspace.Manipulator.Animate();
				}
				// Moves are consumed only while a drag is active.
				return startPoint != null ? (Response)Response.Break() : Response.Continue();
			}
			else if (followedTouch > 0)
			{
				return Response.Break();
			}
			return Response.Continue();
		}

		public override Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
		{
			if (startPoint != null)
			{
				return Response.Break();
			}
			return Response.Continue();
		}

		public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
		{
			UpdateMouseCursor();
			if (followedTouch == 0)
			{
				// Only the first finger to land is followed; later touches are swallowed without
				// effect.
				followedTouch = touchPoint.Identifier;
				startPoint = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);
			}
			return Response.Break();
		}

		public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
		{
			if (followedTouch > 0)
			{
				// The newest point of the followed finger is used, and points from other fingers
				// are ignored.
				TouchPoint touchPoint = touchPoints.LastOrDefault(p => followedTouch == p.Identifier);
				if (touchPoint != null)
				{
					lastPosition = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);
					workspace.Manipulator.Animate();
					return startPoint != null ? (Response)Response.Break() : Response.Continue();
				}
			}
			return Response.Break();
		}

		public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
		{
			if (followedTouch > 0 && touchPoint.Identifier == followedTouch && startPoint != null)
			{
				workspace.Markups.Remove(rectangle);
				workspace.Objects.UnhighlightAll();
				workspace.Markups.UnhighlightAll();
				// A touch that moves a squared distance of 5 or less, such as (2,1) away, only
				// clears the preview and leaves the selection as it was.
				if ((startPoint.Value - touchPoint.Position.AsVector2(workspace.Manipulator.Visual)).SquaredLength > 5.0)
				{
					ReplaceSelection(workspace, touchPoint.Position.AsVector2(workspace.Manipulator.Visual));
				}
				followedTouch = 0;
				startPoint = null;
				return Response.Return();
			}
			// Other fingers lifting are swallowed, and the drag goes on.
			return Response.Break();
		}

		private void UpdateMouseCursor()
		{
			// Reads the live keyboard state rather than the event's modifier argument.
			// Combinations not listed, such as all three keys, leave the cursor as it was.
			switch (Keyboard.Modifiers)
			{
				case ModifierKeys.None:
					MouseCursor = MouseCursors.CrosshairAreaCursor;
					break;
				case ModifierKeys.Shift:
					MouseCursor = MouseCursors.AddCrosshairAreaCursor;
					break;
				case ModifierKeys.Control:
					MouseCursor = MouseCursors.ExclusiveOrCrosshairAreaCursor;
					break;
				case ModifierKeys.Control | ModifierKeys.Shift:
				case ModifierKeys.Alt:
				case ModifierKeys.Alt | ModifierKeys.Control:
				case ModifierKeys.Alt | ModifierKeys.Shift:
					MouseCursor = MouseCursors.SubtractCrosshairAreaCursor;
					break;
			}
		}
		
		private IEnumerable<ReferenceObject> PickObjects(IWorkspace workspace, Vector2 corner1, Vector2 corner2)
		{
			// Drags spanning an area of 1 or less pick nothing; (10,10) to (10,50) is 40 pixels
			// long yet has area 0.
			var area = Math.Abs((corner1.X - corner2.X) * (corner1.Y - corner2.Y));
			if (area > 1)
			{
				// Corners are normalized to minimum and maximum, so the manipulator gets the same
				// rectangle whatever the drag direction.
				var point1 = new Vector2(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y));
				var point2 = new Vector2(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y));
				// Dragging right to left, where the start X is greater than the end X, picks
				// objects in Cross mode; left to right uses Bounding.
				var mode = (corner1.X > corner2.X) ? PickingMode.Cross : PickingMode.Bounding;
				return workspace.Manipulator.PickObjects(point1, point2, mode);
			}
			return Enumerable.Empty<ReferenceObject>();
		}

		private IEnumerable<IMarkup> PickMarkups(IWorkspace workspace, Vector2 corner1, Vector2 corner2)
		{
			var area = Math.Abs((corner1.X - corner2.X) * (corner1.Y - corner2.Y));
			if (area > 1)
			{
				var point1 = new Vector2(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y));
				var point2 = new Vector2(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y));
				// The mode pairing is the reverse of PickObjects: a drag from (200,50) to
				// (100,150) uses Cross for objects but Bounding for markups.
				var mode = (corner1.X > corner2.X) ? PickingMode.Bounding : PickingMode.Cross;
				return workspace.Manipulator.PickMarkups(point1, point2, mode);
			}
			return Enumerable.Empty<IMarkup>();
		}

		private void ReplaceSelection(IWorkspace workspace, Vector2 position)
		{
			if (startPoint == null)
			{
				return;
			}
			// No modifier replaces the selection, Shift adds, Control toggles, and Control+Shift
			// or any Alt combination removes; other combinations change nothing.
			switch (Keyboard.Modifiers)
			{
				case ModifierKeys.None:
					workspace.Objects.ReplaceSelected(PickObjects(workspace, startPoint.Value, position));
					workspace.Markups.ReplaceSelected(PickMarkups(workspace, startPoint.Value, position));
					break;
				case ModifierKeys.Shift:
					workspace.Objects.Select(PickObjects(workspace, startPoint.Value, position));
					workspace.Markups.Select(PickMarkups(workspace, startPoint.Value, position));
					break;
				case ModifierKeys.Control:
					workspace.Objects.ToggleSelected(PickObjects(workspace, startPoint.Value, position));
					workspace.Markups.ToggleSelected(PickMarkups(workspace, startPoint.Value, position));
					break;
				case ModifierKeys.Control | ModifierKeys.Shift:
				case ModifierKeys.Alt:
				case ModifierKeys.Alt | ModifierKeys.Control:
				case ModifierKeys.Alt | ModifierKeys.Shift:
					workspace.Objects.Unselect(PickObjects(workspace, startPoint.Value, position));
					workspace.Markups.Unselect(PickMarkups(workspace, startPoint.Value, position));
					break;
			}
		}

		private void ReplaceHighlight(IWorkspace workspace, Vector2 position)
		{
			if (startPoint == null)
			{
				return;
			}
			// All markup and highlight changes for one redraw are batched under SuppressChanges.
			workspace.SuppressChanges(() =>
			{
				workspace.Markups.Remove(rectangle);
				// The old rectangle is removed before a new one is added, so only one selector
				// rectangle stays in Markups.
				rectangle = workspace.Markups.Add(PresentationStyles.Selector, workspace.CreateRectangle(startPoint.Value, position), VisualState.Visible);
				IEnumerable<ReferenceObject> pickObjects = PickObjects(workspace, startPoint.Value, position);
				IEnumerable<IMarkup> pickMarkups = PickMarkups(workspace, startPoint.Value, position);
				// The preview shows each mode's outcome: Shift shows the picked items plus the
				// current selection, Control shows the picked items alone, and the removal modes
				// show only the picked items that are already selected.
				switch (Keyboard.Modifiers)
				{
					case ModifierKeys.None:
						workspace.Objects.ReplaceHighlighted(pickObjects);
						workspace.Markups.ReplaceHighlighted(pickMarkups);
						break;
					case ModifierKeys.Shift:
						workspace.Objects.ReplaceHighlighted(pickObjects.Union(workspace.Objects.Selected));
						workspace.Markups.ReplaceHighlighted(pickMarkups.Union(workspace.Markups.Selected));
						break;
					case ModifierKeys.Control:
						workspace.Objects.ReplaceHighlighted(pickObjects);
						workspace.Markups.ReplaceHighlighted(pickMarkups);
						break;
					case ModifierKeys.Control | ModifierKeys.Shift:
					case ModifierKeys.Alt:
					case ModifierKeys.Alt | ModifierKeys.Control:
					case ModifierKeys.Alt | ModifierKeys.Shift:
						workspace.Objects.ReplaceHighlighted(pickObjects.Intersect(workspace.Objects.Selected));
						workspace.Markups.ReplaceHighlighted(pickMarkups.Intersect(workspace.Markups.Selected));
						break;
				}
			});
		}
	}
}
