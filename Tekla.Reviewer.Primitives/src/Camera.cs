namespace Tekla.Reviewer.Primitives
{
	using System;

	using Tekla.Common.Geometry;
	using Tekla.Reviewer.Primitives.XmlFomatters;

	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Provides a mechanism for camera. Used on a <see cref="Tekla.Reviewer.Primitives.Snapshot"/> to describe a camera.
	/// </summary>
	public sealed class Camera
	{
		/// <summary>
		/// Constructs a new instance of Camera.
		/// </summary>
		public Camera()
		{
			// Defaults give a perspective camera at the origin looking along +Y with +Z up, so
			// Direction and VectorUp start perpendicular.
			Location = Vector3.Zero;
			Direction = UnitVector3.UnitY;
			VectorUp = UnitVector3.UnitZ;
			ProjectionType = ProjectionType.Perspective;
			ViewAngle = 45.0;
			ViewScale = 1.0;
		}


		/// <summary>
		/// Location of {camera}.
		/// </summary>
		[XmlElement(Type = typeof(Vector3XmlFormatter))]
		public Vector3 Location { get; set; }


		/// <summary>
		/// Direction of {camera} looking.
		/// </summary>
		[XmlElement(Type = typeof(UnitVector3XmlFormatter))]
		public UnitVector3 Direction { get; set; }


		/// <summary>
		/// Vector up of {camera}.
		/// </summary>
		[XmlElement(Type = typeof(UnitVector3XmlFormatter))]
		public UnitVector3 VectorUp { get; set; }


		/// <summary>
		/// {projectionType} of {camera}.
		/// </summary>
		public ProjectionType ProjectionType { get; set; }


		/// <summary>
		/// ViewScale is stored exactly as given, with no range check, so zero or negative values
		/// pass through unchanged.
		/// </summary>
		private double _viewScale;
		/// <summary>
		/// _viewScale of {camera}.
		/// </summary>
		public double ViewScale
		{
			get
			{
				return _viewScale;
			}
			set
			{
				_viewScale = value;
			}
		}


		/// <summary>
		/// ViewAngle of {camera}.
		/// </summary>
		public double ViewAngle { get; set; }
	}
}
