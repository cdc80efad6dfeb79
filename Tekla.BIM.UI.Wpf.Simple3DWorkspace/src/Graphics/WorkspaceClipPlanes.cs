/*
 * Tracks the clip planes of a view, each a private wrapper around a DynamicClippingPlane attached
 * to that view. Add creates and attaches a plane, gives it the normal style and reports it. Remove
 * and Clear detach and dispose wrappers and report them as removed. ModifyState and the
 * presentation-style handler both map a VisualState to one of four clip-plane styles and apply it
 * to the view, so a style change restyles every tracked plane by its stored State. The wrapper
 * forwards Location and Direction to the dynamic plane and reports edits back through this
 * collection.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Tekla.Common.Geometry;
	using Tekla.ModelSharingFoundation.Data;
	using Tekla.ModelSharingFoundation.GeometricModel;

	internal sealed class WorkspaceClipPlanes : WorkspaceVisualState<IClipPlane>, IWorkspaceClipPlanes
	{
		#region Fields

		private readonly View view;
		private readonly IPresentationStyle presentationStyle;
		private readonly HashSet<WorkspaceClipPlane> clipPlanes = new HashSet<WorkspaceClipPlane>();

		#endregion

		#region Constructors

		public WorkspaceClipPlanes(View view, WorkspacePresentationStyle presentationStyle)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (presentationStyle == null)
				throw new ArgumentNullException("presentationStyle");

			this.view = view;
			this.presentationStyle = presentationStyle;
			// Reapplies styles on every presentation-style change, using the same state-to-style
			// mapping as ModifyState. Hidden is styled like Visible, and a state outside the
			// listed cases leaves that plane untouched.
			presentationStyle.Changed += (s, e) =>
							{
								foreach (WorkspaceClipPlane clipPlane in this.clipPlanes)
								{
									switch (clipPlane.State)
									{
										case VisualState.Hidden:
										case VisualState.Visible:
											this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, this.presentationStyle.NormalClipPlanes);
											break;
										case VisualState.Selected:
										case VisualState.VisibleSelected:
											this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, this.presentationStyle.SelectedClipPlanes);
											break;
										case VisualState.Highlighted:
										case VisualState.VisibleHighlighted:
											this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, this.presentationStyle.HighlightedClipPlanes);
											break;
										case VisualState.HighlightedSelected:
										case VisualState.VisibleHighlightedSelected:
											this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, this.presentationStyle.HighlightedSelectedClipPlanes);
											break;
									}
								}
							};
		}

		#endregion

		#region Properties

		public int Count
		{
			get { return this.clipPlanes.Count; }
		}

		#endregion

		#region Methods

		public void Clear()
		{
			if (this.clipPlanes.Count > 0)
			{
				// Dispose detaches each plane from the view; the snapshot taken after this loop is
				// what subscribers receive as the removed items.
				foreach (WorkspaceClipPlane clipPlane in this.clipPlanes.OfType<WorkspaceClipPlane>())
				{
					clipPlane.Dispose();
				}

				var oldClipPlanes = this.clipPlanes.ToList();
				this.clipPlanes.Clear();
				this.RaiseChanged(null, null, oldClipPlanes);
			}
		}

		public IClipPlane Add(Vector3 location, UnitVector3 direction)
		{
			var dynamicClippingPlane = new DynamicClippingPlane(location, direction);
			var clipPlane = new WorkspaceClipPlane(this, dynamicClippingPlane);
			this.view.AttachDynamicClippingPlane(dynamicClippingPlane);
			// A new wrapper starts in the Visible state, so it gets the normal clip-plane style to
			// match.
			this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, this.presentationStyle.NormalClipPlanes);
			this.clipPlanes.Add(clipPlane);
			this.RaiseChanged(new[] { clipPlane }, null, null);
			this.RaiseVisualStateChanged(null, new[] { clipPlane }, null, null, null, null);
			return clipPlane;
		}

		public void Remove(IClipPlane clipPlane)
		{
			var workspaceClipPlane = clipPlane as WorkspaceClipPlane;
			// Planes from elsewhere, or ones already removed, are ignored without raising Changed.
			if (workspaceClipPlane != null && this.clipPlanes.Remove(workspaceClipPlane))
			{
				this.view.DetachDynamicClippingPlane(workspaceClipPlane.DynamicClippingPlane);
				workspaceClipPlane.Dispose();
				this.RaiseChanged(null, null, new[] { workspaceClipPlane });
			}
		}

		public bool Contains(IClipPlane clipPlane)
		{
			return this.clipPlanes.Contains(clipPlane);
		}

		public override bool GetState(IClipPlane item, out VisualState state)
		{
			var clipPlane = (item as WorkspaceClipPlane);
			if (clipPlane != null)
			{
				state = clipPlane.State;
				// The wrapper's own State is returned even when it is no longer tracked; the
				// return value says whether it is tracked.
				return this.clipPlanes.Contains(clipPlane);
			}
			else
			{
				state = VisualState.Hidden;
				return false;
			}
		}

		public override IEnumerable<IClipPlane> WhereState(Func<VisualState, bool> predicate)
		{
			return this.clipPlanes.Where(clipPlane => predicate(clipPlane.State));
		}

		public override IEnumerator<IClipPlane> GetEnumerator()
		{
			return this.clipPlanes.GetEnumerator();
		}

		protected override void ModifyState(VisualState state, IEnumerable<IClipPlane> items)
		{
			// A state outside the listed cases keeps this default style value, which is still
			// applied below.
			DynamicClippingPlaneState dynamicClippingPlaneState = default(DynamicClippingPlaneState);
			switch (state)
			{
				case VisualState.Hidden:
				case VisualState.Visible:
					dynamicClippingPlaneState = this.presentationStyle.NormalClipPlanes;
					break;
				case VisualState.Selected:
				case VisualState.VisibleSelected:
					dynamicClippingPlaneState = this.presentationStyle.SelectedClipPlanes;
					break;
				case VisualState.Highlighted:
				case VisualState.VisibleHighlighted:
					dynamicClippingPlaneState = this.presentationStyle.HighlightedClipPlanes;
					break;
				case VisualState.HighlightedSelected:
				case VisualState.VisibleHighlightedSelected:
					dynamicClippingPlaneState = this.presentationStyle.HighlightedSelectedClipPlanes;
					break;
			}

			// Only wrapper items are affected, and membership in this collection is not checked,
			// so a removed wrapper can still be restyled.
			foreach (WorkspaceClipPlane clipPlane in items.OfType<WorkspaceClipPlane>())
			{
				this.view.SetDynamicClippingPlaneState(clipPlane.DynamicClippingPlane, dynamicClippingPlaneState);
				clipPlane.State = state;
			}
		}

		#endregion

		#region WorkspaceClipPlane Class

		/// <summary>
		/// Each wrapper owns one DynamicClippingPlane, created in Add, and equality compares that
		/// plane by reference.
		/// </summary>
		private class WorkspaceClipPlane : ClipPlane, IEquatable<WorkspaceClipPlane>, IEquatable<DynamicClippingPlane>, IDisposable
		{
			private static int nextHashCode = 1;

			private readonly WorkspaceClipPlanes context;
			/// <summary>
			/// A per-instance number from a shared counter serves as the hash code. Since each
			/// wrapper made by Add holds its own dynamic plane, equal wrappers are the same
			/// instance and their hashes agree.
			/// </summary>
			private readonly int hashCode = Interlocked.Increment(ref nextHashCode);
			private bool disposed;

			public WorkspaceClipPlane(WorkspaceClipPlanes context, DynamicClippingPlane dynamicClippingPlane)
			{
				if (dynamicClippingPlane == null)
					throw new ArgumentNullException("dynamicClippingPlane");

				this.State = VisualState.Visible;
				this.context = context;
				this.DynamicClippingPlane = dynamicClippingPlane;
			}

			#region Properties

			public DynamicClippingPlane DynamicClippingPlane
			{
				get;
				private set;
			}

			public VisualState State
			{
				get;
				set;
			}

			/// <summary>
			/// Reads go to the dynamic plane and writes are discarded, so CopyFrom is the way to
			/// move the plane.
			/// </summary>
			public override Vector3 Location
			{
				get { return this.DynamicClippingPlane.Position; }
				set { }
			}

			public override UnitVector3 Direction
			{
				get { return this.DynamicClippingPlane.Direction; }
				set { }
			}

			#endregion

			#region Methods

			public void Dispose()
			{
				if (!this.disposed)
				{
					this.context.view.DetachDynamicClippingPlane(this.DynamicClippingPlane);
					this.disposed = true;
				}
			}

			public override void CopyFrom(IClipPlane clipPlane)
			{
				if (clipPlane == null)
					throw new ArgumentNullException("clipPlane");

				// Values within EqualsWithTolerance do nothing. Otherwise the dynamic plane moves,
				// and Changed reports it as modified only while the wrapper is not disposed.
				if (!this.EqualsWithTolerance(clipPlane))
				{
					this.DynamicClippingPlane.Position = clipPlane.Location;
					this.DynamicClippingPlane.Direction = clipPlane.Direction;
					if (!this.disposed)
					{
						this.context.RaiseChanged(null, new[] { this }, null);
					}
				}
			}

			public override bool Equals(object other)
			{
				if (other is WorkspaceClipPlane)
					return this.Equals((WorkspaceClipPlane)other);
				else if (other is DynamicClippingPlane)
					return this.Equals((DynamicClippingPlane)other);
				return false;
			}

			public bool Equals(WorkspaceClipPlane other)
			{
				if (other == null)
					return false;

				return ReferenceEquals(this.DynamicClippingPlane, other.DynamicClippingPlane);
			}

			/// <summary>
			/// Lets a wrapper compare equal to the raw DynamicClippingPlane it wraps; a null
			/// argument gives false, since the constructor rejects a null plane.
			/// </summary>
			public bool Equals(DynamicClippingPlane other)
			{
				return ReferenceEquals(this.DynamicClippingPlane, other);
			}

			public override int GetHashCode()
			{
				return this.hashCode;
			}

			#endregion
		}

		#endregion
	}
}
