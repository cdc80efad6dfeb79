/*
 * Keeps a set of pens that each collect drawing into markup entities shown on a view. A pen
 * buffers 3D segments, anchored 2D segment groups and texts between Begin and End. End then swaps
 * the pen's previous markup entity on the view for one built from those buffers. Adding, removing
 * or clearing pens, and any End that detaches or attaches markup, raises Changed. Disposing a pen
 * detaches its markup and stops further drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
	/// <summary>
	/// Pens are kept in a HashSet, so enumeration follows no particular order.
	/// </summary>
	internal sealed class WorkspaceGraphics: IWorkspaceGraphics, IEnumerable<IWorkspaceGraphicsPen> {
		public WorkspaceGraphics(View view) {
			if(view == null) {
				throw new ArgumentNullException("view");
			}
			this.view = view;
		}
		public event EventHandler<GraphicsChangedEventArgs> Changed;
		/// <summary>
		/// Changed is raised only when at least one pen was present; each pen is disposed first so
		/// its markup leaves the view.
		/// </summary>
		public void Clear() {
			if(this.pens.Count > 0) {
				foreach(IWorkspaceGraphicsPen pen in this.pens) {
					(pen as WorkspaceGraphicsPen).Dispose();
				}
				this.pens.Clear();
				RaiseChanged();
			}
		}
		/// <summary>
		/// Every call makes a new pen, even for a type already in use, because pens compare by
		/// reference.
		/// </summary>
		public IWorkspaceGraphicsPen Add(MarkupEntityType type) {
			WorkspaceGraphicsPen result = new WorkspaceGraphicsPen(this, type);
			this.pens.Add(result);
			RaiseChanged();
			return result;
		}
		public void Remove(IWorkspaceGraphicsPen pen) {
			// Only a pen found in this set is disposed, so a pen from another instance is left
			// alone.
			if(this.pens.Remove(pen)) {
				(pen as WorkspaceGraphicsPen).Dispose();
				RaiseChanged();
			}
		}
		public bool Contains(IWorkspaceGraphicsPen pen) {
			return this.pens.Contains(pen);
		}
		public IEnumerator<IWorkspaceGraphicsPen> GetEnumerator() {
			return this.pens.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		public Int32 Count {
			get {
				return this.pens.Count;
			}
		}
		private void RaiseChanged() {
			Changed.Raise(this, GraphicsChangedEventArgs.Empty);
		}
		private readonly HashSet<IWorkspaceGraphicsPen> pens = new HashSet<IWorkspaceGraphicsPen>();
		private readonly View view;
		private sealed class WorkspaceGraphicsPen: IWorkspaceGraphicsPen {
			public WorkspaceGraphicsPen(WorkspaceGraphics context, MarkupEntityType type) {
				this.context = context;
				this.type = type;
			}
			/// <summary>
			/// Once disposed, Begin returns early and CreateMarkup yields null, so the pen cannot
			/// draw again.
			/// </summary>
			public void Dispose() {
				this.disposed = true;
				this.beginCalled = false;
				this.lines3.Clear();
				this.texts.Clear();
				if(this.markup != null) {
					List<MarkupEntity> markups = new List<MarkupEntity>();
					markups.Add(this.markup);
					this.context.view.DetachMarkupEntities(markups, false);
					this.markup = null;
				}
			}
			/// <summary>
			/// Equality is reference identity, and the hash code is a per-instance number from a
			/// shared counter, keeping HashSet lookups stable.
			/// </summary>
			public override Boolean Equals(Object other) {
				return (Object)this == other;
			}
			public override Int32 GetHashCode() {
				return this.hashCode;
			}
			/// <summary>
			/// Buffers are emptied, but any markup already on the view stays until End replaces or
			/// removes it.
			/// </summary>
			public void Begin() {
				if(this.disposed) {
					return;
				}
				this.beginCalled = true;
				this.lines3.Clear();
				this.lines2.Clear();
				this.texts.Clear();
			}
			/// <summary>
			/// Does nothing without a prior Begin. If all buffers are empty, CreateMarkup returns
			/// null, so End only removes the old markup.
			/// </summary>
			public void End() {
				if(CanDraw == false) {
					return;
				}
				Boolean result = false;
				if(this.markup != null) {
					List<MarkupEntity> markups = new List<MarkupEntity>();
					markups.Add(this.markup);
					this.context.view.DetachMarkupEntities(markups, false);
					result = true;
				}
				this.markup = CreateMarkup();
				if(this.markup != null) {
					List<MarkupEntity> markups = new List<MarkupEntity>();
					markups.Add(this.markup);
					this.context.view.AttachMarkupEntities(this.type, markups, false);
					result = true;
				}
				if(result) {
					this.context.RaiseChanged();
				}
				this.beginCalled = false;
			}
			/// <summary>
			/// Y is flipped against the view height; for center (50, 30) in a 100-high view, y1 =
			/// 70. Points start at angle 0, at x1 - radius, and each segment joins the previous
			/// point to the next, giving up to 20 segments per circle.
			/// </summary>
			public void DrawCircle(Vector3 origin, Vector2 center, Double radius, Vector2 sizeOfView) {
				Double x1 = center.X;
				Double y1 = sizeOfView.Y - center.Y;
				Double x0 = x1 - (radius * Math.Cos(0));
				Double y0 = y1;
				List<Segment2> lines = new List<Segment2>();
				for(Double angle = Step; angle <= Math.PI * 2; angle += Step) {
					Double x = x1 - (radius * Math.Cos(angle));
					Double y = y1 - (radius * Math.Sin(angle));
					Segment2 line = new Segment2(new Vector2(x0, y0), new Vector2(x, y));
					lines.Add(line);
					x0 = x;
					y0 = y;
				}
				this.lines2.Add(Tuple.Create(new PositionVector(origin), lines.ToArray()));
			}
			public void DrawLine(Vector3 from, Vector3 to) {
				if(CanDraw == false) {
					return;
				}
				// Segments shorter than 0.01 are dropped.
				if((from - to).Length < 0.01) {
					return;
				}
				this.lines3.Add(new Segment3(from, to));
			}
			public void DrawLines(IEnumerable<Segment3> lines) {
				if(CanDraw == false || lines == null) {
					return;
				}
				this.lines3.AddRange(lines);
			}
			public void DrawLines(Vector3 origin, IEnumerable<Segment2> lines) {
				// Empty sequences are ignored, so no empty group reaches the markup.
				if(CanDraw == false || lines == null || lines.Any() == false) {
					return;
				}
				this.lines2.Add(Tuple.Create(new PositionVector(origin), lines.ToArray()));
			}
			public void DrawText(String text, Vector3 location, Vector2 offset = default(Vector2)) {
				if(CanDraw == false || text == null) {
					return;
				}
				this.texts.Add(Tuple.Create(new PositionVector(location), offset, text));
			}
			private MarkupEntity CreateMarkup() {
				if(this.disposed) {
					return null;
				}
				MarkupEntityMultiMaterial markup = null;
				// A markup is created only when some buffer has content; otherwise null is
				// returned.
				if(this.lines3.Count > 0 || this.lines2.Count > 0 || this.texts.Count > 0) {
					markup = new MarkupEntityMultiMaterial(null);
				}
				if(this.lines3.Count > 0) {
					markup.AddSegments3(this.lines3);
				}
				if(this.lines2.Count > 0) {
					this.lines2.ForEach(i => {
						markup.AddSegments2(i.Item1, i.Item2);
					});
				}
				if(this.texts.Count > 0) {
					this.texts.ForEach(i => {
						markup.AddMarkupText(i.Item1, i.Item2, i.Item3);
					});
				}
				return markup;
			}
			private Boolean CanDraw {
				get {
					return this.disposed == false && this.beginCalled;
				}
			}
			/// <summary>
			/// Angle between successive circle points; 2π divided by this gives 20 steps.
			/// </summary>
			private const Double Step = Math.PI / 10;
			private static Int32 nextHashCode = 1;
			private Boolean disposed;
			private Boolean beginCalled;
			private readonly List<Segment3> lines3 = new List<Segment3>();
			private readonly List<Tuple<PositionVector, Segment2[]>> lines2 = new List<Tuple<PositionVector, Segment2[]>>();
			private readonly List<Tuple<PositionVector, Vector2, String>> texts = new List<Tuple<PositionVector, Vector2, String>>();
			private MarkupEntity markup;
			private readonly MarkupEntityType type;
			private readonly WorkspaceGraphics context;
			private readonly Int32 hashCode = Interlocked.Increment(ref nextHashCode);
		}
	}
}
