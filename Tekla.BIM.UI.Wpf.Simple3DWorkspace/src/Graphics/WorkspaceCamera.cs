/*
 * Keeps a Camera whose values change only through CopyFrom, and mirrors those values onto an
 * IViewportCamera. Every property setter ignores its value, so CopyFrom, which assigns the base
 * fields directly, is the only way to change the camera. CopyFrom marks the camera changed and
 * raises Changed. Commit later pushes the values to the viewport camera and clears the flag, so
 * callers copy first and commit afterwards.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	using System;
	using Tekla.Common.Geometry;
	using Tekla.ModelSharingFoundation.GeometricModel;
	using Tekla.ModelSharingFoundation.Wpf;
	using Camera = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera;

	internal sealed class WorkspaceCamera : Camera
	{
		#region Fields

		private readonly View view;
		private readonly IViewportCamera viewportCamera;
		/// <summary>
		/// Set by CopyFrom when any value differs and cleared only by Commit, so it can stay set
		/// across several copies.
		/// </summary>
		private bool changed;

		#endregion

		#region Events

		public event EventHandler<CameraChangedEventArgs> Changed;

		#endregion

		#region Constructors

		public WorkspaceCamera(View view, IViewportCamera viewportCamera)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (viewportCamera == null)
				throw new ArgumentNullException("viewportCamera");

			this.view = view;
			this.viewportCamera = viewportCamera;

			// Pushes the Camera defaults (origin, looking along +Y, Z up, perspective, 45, 100) so
			// the viewport starts in step with this object.
			this.viewportCamera.SetCameraOrientation(this.Location, this.Direction, this.Up);
			this.viewportCamera.SetProjectionType(ToViewportType(this.ProjectionType));
			this.viewportCamera.SetCameraViewAngle(this.ViewAngle);
			this.viewportCamera.SetCameraViewScale(this.ViewScale);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The setters of this property and the five after it discard the value; base.CopyFrom
		/// bypasses them by writing the backing fields.
		/// </summary>
		public override Vector3 Location
		{
			get
			{
				return base.Location;
			}

			set
			{
				// ignore
			}
		}

		public override UnitVector3 Direction
		{
			get
			{
				return base.Direction;
			}

			set
			{
				// ignore
			}
		}

		public override UnitVector3 Up
		{
			get
			{
				return base.Up;
			}

			set
			{
				// ignore
			}
		}

		public override double ViewAngle
		{
			get
			{
				return base.ViewAngle;
			}

			set
			{
				// ignore
			}
		}

		public override double ViewScale
		{
			get
			{
				return base.ViewScale;
			}

			set
			{
				// ignore
			}
		}

		public override ProjectionType ProjectionType
		{
			get
			{
				return base.ProjectionType;
			}

			set
			{
				// ignore
			}
		}

		#endregion

		#region Methods

		public override void CopyFrom(ICamera camera)
		{
			CopyFrom(camera, CameraChangedEventArgs.Empty);
		}

		internal void CopyFrom(ICamera camera, CameraChangedEventArgs eventArguments)
		{
			if (camera == null)
				throw new ArgumentNullException("camera");

			if (!this.Location.Equals(camera.Location) || !this.Direction.Equals(camera.Direction) || !this.Up.Equals(camera.Up)
				|| this.ProjectionType != camera.ProjectionType)
			{
				this.changed = true;
			}

			if (this.ProjectionType != camera.ProjectionType)
			{
				this.changed = true;
			}

			if (this.ViewAngle != camera.ViewAngle)
			{
				this.changed = true;
			}

			if (this.ViewScale != camera.ViewScale)
			{
				this.changed = true;
			}

			base.CopyFrom(camera);

			// A null eventArguments copies silently but still leaves changed set for Commit.
			// Because the flag is not reset here, a later identical copy still raises Changed
			// until Commit runs.
			if (this.changed && eventArguments != null)
			{
				Changed.Raise(this, eventArguments);
			}
		}

		public void Commit()
		{
			if (this.changed)
			{
				if (this.ProjectionType == ProjectionType.Parallel)
				{
					// For parallel projection the viewport eye is moved 100000 units back along
					// Direction. For example, Location (0,0,0) looking along +Y is sent as
					// (0,-100000,0), while Location itself is unchanged.
					this.viewportCamera.SetCameraOrientation(this.Location - (this.Direction * 100000d), this.Direction, this.Up);
				}
				else
				{
					this.viewportCamera.SetCameraOrientation(this.Location, this.Direction, this.Up);
				}

				this.viewportCamera.SetProjectionType(ToViewportType(this.ProjectionType));
				this.viewportCamera.SetCameraViewAngle(this.ViewAngle);
				this.viewportCamera.SetCameraViewScale(this.ViewScale);
				this.changed = false;
			}
		}

		/// <summary>
		/// Perspective maps to Perspective; every other value maps to Orthogonal.
		/// </summary>
		private static Tekla.ModelSharingFoundation.Data.ProjectionType ToViewportType(ProjectionType projectionType)
		{
			return projectionType == ProjectionType.Perspective
				? Tekla.ModelSharingFoundation.Data.ProjectionType.Perspective
				: Tekla.ModelSharingFoundation.Data.ProjectionType.Orthogonal;
		}

		#endregion
	}
}
