using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
	/// <summary>
	/// Erases with one pen until it lifts: every point it moves over that hits a markup hands that
	/// markup and the hit point to the erase function, which does the erasing.
	/// </summary>
	public class ModalFreehandEraser : ModalBehavior
	{
		private readonly Func<IWorkspace, IMarkup, Vector3, bool> erase;

		public ModalFreehandEraser(Func<IWorkspace, IMarkup, Vector3, bool> erase, int deviceId)
		{
			if (erase == null)
				throw new ArgumentNullException("erase");

			this.erase = erase;
			this.Devices.Add(deviceId);
			this.MouseCursor = MouseCursors.RedlineCursor;
		}

		public override Response ToolMove(IWorkspace workspace, IList<TouchPoint> points)
		{
			foreach (TouchPoint point in points.Where(p => this.Devices.Contains(p.Identifier)))
			{
				Vector2 position = point.Position.AsVector2(workspace.Manipulator.Visual);
				var hit = workspace.Manipulator.HitTestMarkup(position);
				var markup = hit != null ? workspace.Manipulator.PickMarkup(position) : null;
				if (markup != null)
				{
					this.erase(workspace, markup, hit.Position);
				}
			}

			return Response.Break();
		}

		public override Response ToolUp(IWorkspace workspace, TouchPoint point)
		{
			return this.Devices.Contains(point.Identifier) ? Response.Return() : Response.Break();
		}
	}
}
