/*
 * Records a freehand stroke drawn on a fixed 3D plane with a mouse, finger or pen, and turns
 * pointer motion into world-space line segments drawn as markup. Each input source is tracked by
 * identifier. A down event projects its screen position onto the plane and attaches it, move
 * events pass that device's positions to the segment builder, and up events detach it until none
 * is left. The segment builder keeps the last screen position and the last plane point for each
 * device, then asks the workspace to animate, which redraws every segment through the pen. That
 * pen is created only when the behavior is installed, so installation must come before any
 * animation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{

	/// <summary>
	/// This behavior provides freehand drawing onto a plane; usually used when drawing a markup.
	/// </summary>
	public class ModalFreehandMarker : ModalBehavior
	{
		/// <summary>
		/// This is the plane on which freehand drawing occurs. It does not have to coincide with a static snap plane.
		/// </summary>
		private Tekla.Common.Geometry.Plane3 drawingPlane;

		/// <summary>
		/// Stroke pieces in world coordinates, shared by all devices; the list is only appended to,
		/// and Animate redraws all of it each time.
		/// </summary>
		private readonly List<Segment3> segments = new List<Segment3>();

		/// <summary>
		/// For each device identifier, the last point hit on the drawing plane; the next segment
		/// for that device starts from it.
		/// </summary>
		private readonly Dictionary<int, Vector3> lastPoints = new Dictionary<int, Vector3>();
		/// <summary>
		/// For each device identifier, the last screen position, used to skip repeated samples and
		/// to place the next projection ray.
		/// </summary>
		private readonly Dictionary<int, Vector2> lastPositions = new Dictionary<int, Vector2>();

		/// <summary>
		/// Created in OnInstalled from Type and removed in OnUninstalled; it is null before
		/// installation.
		/// </summary>
		private IWorkspaceGraphicsPen freehandGraphics;

		public IEnumerable<Segment3> Segments { get { return segments; } }

		public MarkupEntityType Type { get; private set; }

		public System.Drawing.Color Color
		{
			get
			{
				// The normal, not highlighted or selected, presentation's color; with the
				// color-taking constructor this is the color that was passed in.
				return this.Type.NormalPresentation.Segment3Material.MarkupColor;
			}
		}

		/// <summary>
		/// Builds a markup type from one color: the normal presentation uses that color with the
		/// standard freehand line width, the highlighted and selected presentations take fixed
		/// styles from PresentationStyles, and all three share one text material.
		/// </summary>
		public ModalFreehandMarker(
			Tekla.Common.Geometry.Plane3 plane,
			Vector2 position, Vector3 point,
			System.Drawing.Color color, int touchId = -1)
		{
			// initial mouse
			AttachDevice(touchId, position, point);
			this.drawingPlane = plane;
			var c = new MarkupEntityMaterial(color, PresentationStyles.MaterialFreehandNormal.LineWidth);
			var t = new MarkupEntityTextMaterial(color, System.Drawing.Color.White, 1, "Arial");
			this.Type = new MarkupEntityType(
				new MarkupEntityPresentation(null, c, c, t),
				new MarkupEntityPresentation(null, PresentationStyles.MaterialFreehandHighlighted, PresentationStyles.MaterialFreehandHighlighted, t),
				new MarkupEntityPresentation(null, PresentationStyles.MaterialFreehandSelected, PresentationStyles.MaterialFreehandSelected, t));
		}

		/// <summary>
		/// Uses the caller's markup type as given; the starting device, -1 unless given, is
		/// attached with its screen position and plane point as in the other constructor.
		/// </summary>
		public ModalFreehandMarker(
			Tekla.Common.Geometry.Plane3 plane,
			Vector2 position, Vector3 point,
			MarkupEntityType type, int touchId = -1)
		{
			// initial mouse
			AttachDevice(touchId, position, point);
			this.drawingPlane = plane;
			this.Type = type;
		}

		#region Mouse handlers

		public override Response MouseMoved(
			IWorkspace workspace,
			Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// Mouse moves count only when the attached device is the mouse; a stroke started by
			// touch or pen ignores them.
			if (this.IsMouse)
			{
				this.InputMovedDrawFreeHandGraphics(workspace, new[] { position }, this.MouseId);
			}
			return Response.Break();
		}

		public override Response MouseButtonUp(
			IWorkspace workspace,
			Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// Only releasing the left button finishes a mouse stroke; other buttons keep the
			// behavior running.
			if (IsMouse && button == MouseButtons.Left)
			{
				// Ended
				return Response.Return();
			}
			return Response.Break();
		}

		#endregion

		#region Touch handlers

		public override Response TouchDown(IWorkspace workspace, TouchPoint point)
		{
			// Only fingers not already attached are added, so a repeated down for the same
			// identifier cannot make AttachDevice throw.
			if (point.Type == ContactType.Finger && !Devices.Contains(point.Identifier))
			{
				//Add a new mouse id and report all freehand points
				Vector2 position = point.Position.AsVector2(workspace.Manipulator.Visual);
				// The screen position becomes a view ray; if that ray does not meet the plane, the
				// finger is never attached and its moves are ignored.
				Vector3? p = IntersectionRay3.IntersectionWith(workspace.Manipulator.ViewToWorld(position), this.drawingPlane);
				if (p.HasValue)
				{
					this.AttachDevice(point.Identifier, position, p.Value);
				}
			}
			return Response.Break();
		}

		public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
		{
			//Draw freehand with the specific mouse id
			foreach (int device in Devices)
			{
				// A batch can hold several samples per identifier; all of them are passed in
				// order, so a fast stroke keeps its intermediate points, and samples from
				// identifiers that are not attached are ignored.
				IEnumerable<TouchPoint> points = touchPoints.Where(t => t.Identifier == device);
				if (points.Any())
				{
					this.InputMovedDrawFreeHandGraphics(
						workspace,
						points.Select(point => point.Position.AsVector2(workspace.Manipulator.Visual)),
						device);
				}
			}
			return Response.Break();
		}

		public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
		{
			// end of the freehand
			if (this.Devices.Contains(touchPoint.Identifier))
			{
				this.DetachDevice(touchPoint.Identifier);
			}
			// Return comes only after the last attached device is lifted; with two fingers down,
			// lifting one leaves the other drawing.
			return (Devices.Count <= 0) ? Response.Return() : Response.Break();
		}

		#endregion

		#region Pen handlers

		public override Response ToolDown(IWorkspace workspace, TouchPoint point)
		{
			// Same as TouchDown but for pen contacts, so fingers and pens are attached by separate
			// handlers.
			if (point.Type == ContactType.Pen && !Devices.Contains(point.Identifier))
			{
				//Add a new mouse id and report all freehand points
				Vector2 position = point.Position.AsVector2(workspace.Manipulator.Visual);
				Vector3? p = IntersectionRay3.IntersectionWith(workspace.Manipulator.ViewToWorld(position), this.drawingPlane);
				if (p.HasValue)
				{
					this.AttachDevice(point.Identifier, position, p.Value);
				}
			}
			return Response.Break();
		}

		public override Response ToolMove(IWorkspace workspace, IList<TouchPoint> points)
		{
			//Draw freehand with the specific mouse id
			foreach (int device in Devices)
			{
				IEnumerable<TouchPoint> touchPoints = points.Where(t => t.Identifier == device);
				if (touchPoints.Any())
				{
					this.InputMovedDrawFreeHandGraphics(
						workspace,
						touchPoints.Select(point => point.Position.AsVector2(workspace.Manipulator.Visual)),
						device);
				}
			}
			return Response.Break();
		}

		public override Response ToolUp(IWorkspace workspace, TouchPoint touchPoint)
		{
			// end of the freehand
			if (this.Devices.Contains(touchPoint.Identifier))
			{
				this.DetachDevice(touchPoint.Identifier);
			}
			return (Devices.Count <= 0) ? Response.Return() : Response.Break();
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Registers a device and seeds its last screen position and plane point, throwing
		/// ArgumentException if the identifier is already attached; old entries for a reused
		/// identifier are replaced, since DetachDevice leaves them in the dictionaries.
		/// </summary>
		private void AttachDevice(int deviceId, Vector2 position, Vector3 point)
		{
			if (Devices.Contains(deviceId))
			{
				throw new System.ArgumentException("deviceId");
			}
			this.Devices.Add(deviceId);
			// last positions
			this.lastPositions.Remove(deviceId);
			this.lastPositions.Add(deviceId, position);
			// last points
			this.lastPoints.Remove(deviceId);
			this.lastPoints.Add(deviceId, point);
		}

		/// <summary>
		/// Removes the identifier from Devices only; its stored position and point remain until a
		/// later attach replaces them.
		/// </summary>
		private void DetachDevice(int deviceId)
		{
			if (!Devices.Contains(deviceId))
			{
				throw new System.ArgumentException("deviceId");
			}
			this.Devices.Remove(deviceId);
		}

		/// <summary>
		/// Turns a device's new screen positions into segments. Each step projects a ray onto the
		/// plane and joins the previous plane point to the new one when they are more than 0.01
		/// apart. Shorter steps keep the earlier point as the start, so tiny moves add up until the
		/// gap passes the threshold. Throws if positions is empty or the device is not attached.
		/// </summary>
		private void InputMovedDrawFreeHandGraphics(IWorkspace workspace, IEnumerable<Vector2> positions, int device)
		{
			if (!positions.Any())
			{
				throw new System.ArgumentException("positions");
			}
			if (!Devices.Contains(device))
			{
				throw new System.ArgumentException("device");
			}
			// The chain continues from the point stored by the previous call or by AttachDevice.
			Vector3? initialIntersectionPoint = this.lastPoints[device];
			if (!this.lastPositions.ContainsKey(device))
			{
				this.lastPositions[device] = positions.First();
			}
			foreach (var position in positions)
			{
				// sanity check..
				if (position.Equals(this.lastPositions[device])) continue;
				// The ray passes through the midpoint of the previous and current screen positions
				// rather than the current one: with last (10, 10) and new (20, 30), the projected
				// position is (15, 20).
				Vector3? pt2 = IntersectionRay3.IntersectionWith(
					workspace.Manipulator.ViewToWorld(
						position - (position - this.lastPositions[device]) / 2), this.drawingPlane);
				if (pt2.HasValue)
				{
					// Stored before the length test, so the next call starts from this point even
					// when this step was too short to add.
					this.lastPoints[device] = pt2.Value;

					if (initialIntersectionPoint.HasValue)
					{
						var pt1 = initialIntersectionPoint.Value;
						var p = pt2.Value;

						// Add to mark-up's geo model if the length of the segment is big enough
						if (((pt1 - p).Length > 0.01))
						{
							// Very small freehand segment doesn't make sense
							this.segments.Add(new Tekla.Common.Geometry.Segment3(pt1, p));
						}
						else
						{
							// The step was too short, so the earlier point stays as the start of
							// the next segment.
							pt2 = initialIntersectionPoint;
						}
					}
				}
				// A miss sets this to null, so the next hit in the batch begins a new chain
				// instead of joining across the gap.
				initialIntersectionPoint = pt2;
				this.lastPositions[device] = position;
			}
			// The cursor shows whether the last projected position landed on the plane.
			MouseCursor = initialIntersectionPoint.HasValue ? MouseCursors.RedlineCursor : MouseCursors.DisabledRedlineCursor;
			workspace.Manipulator.Animate();
		}

		public override Response Animate(IWorkspace workspace)
		{
			// Redraws every stored segment from scratch between Begin and End; OnInstalled must
			// have run first.
			this.freehandGraphics.Begin();
			{
				this.freehandGraphics.DrawLines(Segments);
			}
			this.freehandGraphics.End();
			return Response.Break();
		}

		#endregion

		protected override void OnInstalled(IWorkspace workspace)
		{
			// The pen is built from Type, so the stroke is drawn with that type's presentation.
			this.freehandGraphics = workspace.Graphics.Add(Type);
		}

		protected override void OnUninstalled(IWorkspace workspace)
		{
			workspace.Graphics.Remove(freehandGraphics);
		}
	}
}
