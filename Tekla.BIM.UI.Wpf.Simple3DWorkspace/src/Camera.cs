namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
	using System;
	using System.Xml.Serialization;

	using Tekla.Common.Geometry;
	using Tekla.BIM.Toolkit;

	/// <summary>
	/// Represents a camera.
	/// </summary>
	public class Camera : ICamera, IEquatable<ICamera>, ICloneable
	{
		#region Fields

		private Vector3 location = Vector3.Zero;
		private UnitVector3 direction = UnitVector3.UnitY;
		private UnitVector3 up = UnitVector3.UnitZ;
		private ProjectionType projectionType = ProjectionType.Perspective;
		/// <summary>
		/// In degrees; converted with ToRadians. In perspective it spans the longer side of the
		/// view: horizontal when width is at least height, vertical otherwise.
		/// </summary>
		private double viewAngle = 45.0;
		private double viewScale = 100.0;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public Camera()
		{
		}

		/// <summary>
		/// Constructs a new element that is a copy of the specified element.
		/// </summary>
		/// <param name="camera">The element whose values are to be used to initialize a copy of the specified element.</param>
		public Camera(ICamera camera)
		{
			if (camera == null)
				throw new ArgumentNullException("camera");

			// Fields are written directly, not through the virtual setters, so a subclass that
			// overrides the setters still receives every value.
			this.location = camera.Location;
			this.direction = camera.Direction;
			this.up = camera.Up;
			this.projectionType = camera.ProjectionType;
			this.viewAngle = camera.ViewAngle;
			this.viewScale = camera.ViewScale;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the location of this Camera.
		/// <para>When the <see cref="ProjectionType"/> is <see cref="ProjectionType.Perspective"/>, the location is default 3D point for oriented Camera view.</para>
		/// </summary>
		/// <value>
		/// The location of this Camera.
		/// The default value is <see cref="Vector3.Zero"/>.
		/// </value>
		[XmlElement(ElementName = "Location", Type = typeof(Vector3XmlFormatter))]
		public virtual Vector3 Location
		{
			get
			{
				return this.location;
			}
			set
			{
				this.location = value;
			}
		}

		/// <summary>
		/// Gets or sets the direction of this Camera.
		/// <para>When the <see cref="ProjectionType"/> is <see cref="ProjectionType.Parallel"/>, the direction is vector orthogonal to an oriented Camera view.</para>
		/// </summary>
		/// <value>
		/// The direction of this Camera.
		/// The default value is <see cref="UnitVector3.UnitY"/>.
		/// </value>
		[XmlElement(ElementName = "Direction", Type = typeof(UnitVector3XmlFormatter))]
		public virtual UnitVector3 Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				this.direction = value;
			}
		}

		/// <summary>
		/// Gets or sets the Up vector of this Camera.
		/// </summary>
		/// <value>
		/// The Up vector of this Camera.
		/// The default value is <see cref="UnitVector3.UnitZ"/>.
		/// </value>
		/// <remarks>
		/// It is the direction in which the camera is pointing its camera "up" axis. 
		/// </remarks>
		[XmlElement(ElementName = "VectorUp", Type = typeof(UnitVector3XmlFormatter))]
		public virtual UnitVector3 Up
		{
			get
			{
				return this.up;
			}
			set
			{
				this.up = value;
			}
		}

		/// <summary>
		/// Gets the right vector of this Camera.
		/// </summary>
		/// <value>
		/// The right vector of this Camera.
		/// </value>
		/// <remarks>
		///  It is the direction in which the camera is pointing its horizontal axis.
		/// </remarks>
		[XmlIgnore]
		public UnitVector3 Right
		{
			// Computed as Direction × Up; with the defaults (UnitY × UnitZ) this is UnitX.
			// Direction and Up must not be parallel, since their cross product is then zero.
			get { return this.Direction.UnitCross(this.Up); }
		}

		/// <summary>
		/// Gets or sets the ProjectionType of this Camera.
		/// </summary>
		/// <value>
		/// The ProjectionType of this Camera.
		/// The default value is <see cref="Tekla.BIM.UI.Wpf.Simple3DWorkspace.ProjectionType.Perspective"/>.
		/// </value>
		[XmlElement(ElementName = "ProjectionType")]
		public virtual ProjectionType ProjectionType
		{
			get
			{
				return this.projectionType;
			}

			set
			{
				this.projectionType = value;
			}
		}

		/// <summary>
		///  Gets or sets the View angle, that is the vertical field of view of this Camera
		/// </summary>
		/// <value>
		///  The Horizontal View angle,
		///  The way that we compute this angle is based on the world y graduation/height so like this : 
		///		<pre>
		///		-----------------
		///		|               |
		///		|               |
		///		|              /|
		///		|            /  |
		///		|         /     |
		///		|       / /     |
		///		|     /  theAngle
		///		| -  /    |     |
		///		|   /     |     |
		///		|  /      |     |
		///		| /       |     |
		///		|-------- |--- -|
		///		Origine   theDistance 
		///		</pre>
		///		so the theDistance is based on:
		///		<pre>Tangent(thedDistance) = (height/2)/Tangeant(theAngle);</pre>
		/// </value>
		[XmlElement(ElementName = "ViewAngle")]
		public virtual double ViewAngle
		{
			get
			{
				return this.viewAngle;
			}

			set
			{
				this.viewAngle = value;
			}
		}

		/// <summary>
		/// Gets or sets the view scale of this Camera.
		/// </summary>
		/// <value>
		/// The View scale of this Camera.
		/// The default value is 100.
		/// </value>
		/// <remarks>
		/// When the <see cref="ProjectionType"/> is <see cref="ProjectionType.Parallel"/>, the view scale represents the size of vertical line.
		/// </remarks>
		[XmlElement(ElementName = "ViewScale")]
		public virtual double ViewScale
		{
			get
			{
				return this.viewScale;
			}

			set
			{
				this.viewScale = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a new element that is a copy of this element.
		/// </summary>
		public virtual Camera Clone()
		{
			// Always builds a plain Camera, so cloning a subclass yields a Camera with the same
			// values but none of the subclass behaviour.
			return new Camera(this);
		}

		object System.ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Copies the property values of the specified element to this element.
		/// </summary>
		public virtual void CopyFrom(ICamera camera)
		{
			if (camera == null)
				throw new ArgumentNullException("camera");

			// Writes the fields directly, like the copy constructor, so overridden setters are
			// bypassed.
			location = camera.Location;
			direction = camera.Direction;
			up = camera.Up;
			projectionType = camera.ProjectionType;
			viewAngle = camera.ViewAngle;
			viewScale = camera.ViewScale;
		}

		/// <summary>
		/// Determines whether the specified object has the same values as this element.
		/// </summary>
		public override bool Equals(object other)
		{
			if (!(other is ICamera))
				return false;

			// Any ICamera implementation with the same values counts as equal, not only Camera.
			return Equals((ICamera)other);
		}

		/// <summary>
		/// Determines whether the specified element has the same values as this element.
		/// </summary>
		public bool Equals(ICamera other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other == null)
				return false;

			// Exact double comparison; use EqualsWithTolerance for values that went through
			// arithmetic.
			return Location.X == other.Location.X && Location.Y == other.Location.Y && Location.Z == other.Location.Z && 
				Direction.X == other.Direction.X && Direction.Y == other.Direction.Y && Direction.Z == other.Direction.Z && 
				Up.X == other.Up.X && Up.Y == other.Up.Y && Up.Z == other.Up.Z &&
				ViewAngle == other.ViewAngle && ViewScale == other.ViewScale && ProjectionType == other.ProjectionType;
		}

		/// <summary>
		/// Determines whether the specified element has the same values as this element, using a small tolerance when comparing values.
		/// </summary>
		public bool EqualsWithTolerance(ICamera other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other == null)
				return false;

			// NOTE: Use a high tolerance because we use sometimes quite small values.
			const int Tolerance = 10;

			return Location.X.Near(other.Location.X, Tolerance) && Location.Y.Near(other.Location.Y, Tolerance) && Location.Z.Near(other.Location.Z, Tolerance) &&
				Direction.X.Near(other.Direction.X, Tolerance) && Direction.Y.Near(other.Direction.Y, Tolerance) && Direction.Z.Near(other.Direction.Z, Tolerance) &&
				Up.X.Near(other.Up.X, Tolerance) && Up.Y.Near(other.Up.Y, Tolerance) && Up.Z.Near(other.Up.Z, Tolerance) &&
				ViewAngle.Near(other.ViewAngle, Tolerance) && ViewScale.Near(other.ViewScale, Tolerance) && ProjectionType == other.ProjectionType;
		}

		/// <summary>
		/// Gets the hash code for this element.
		/// </summary>
		public override int GetHashCode()
		{
			// Built from the exact values, matching Equals; cameras that only pass
			// EqualsWithTolerance can still hash differently.
			return HashCode.GetHashCode(
				HashCode.GetHashCode(Location.X.GetHashCode(), Location.Y.GetHashCode(), Location.Z.GetHashCode()),
				HashCode.GetHashCode(Direction.X.GetHashCode(), Direction.Y.GetHashCode(), Direction.Z.GetHashCode()),
				HashCode.GetHashCode(Up.X.GetHashCode(), Up.Y.GetHashCode(), Up.Z.GetHashCode()),
				HashCode.GetHashCode(ViewAngle.GetHashCode(), ViewScale.GetHashCode(), ProjectionType.GetHashCode())
				);
		}

		/// <summary>
		/// Gets world scale in a view.
		/// </summary>
		/// <param name="point">The point in world coordinates.</param>
		/// <param name="viewSize">The view size.</param>
		/// <returns>The world scale in view size.</returns>
		public double GetWorldScale(Vector3 point, Vector2 viewSize)
		{
			Vector3 relativePoint = point - Location;
			// Parallel rays all start on the view plane, so depth along Direction is used;
			// perspective rays start at Location, so the straight distance is used.
			double distance = ProjectionType == ProjectionType.Parallel ? relativePoint.Dot(Direction) : relativePoint.Length;

			// Steps one pixel right on screen and measures the world distance at the same depth.
			// In parallel, with Up perpendicular to Direction, this equals ViewScale, e.g. 100
			// with the default.
			Ray3 pixelScaleRay = ViewToWorld(WorldToView(point, viewSize) + Vector2.UnitX, viewSize);
			Vector3 pixelScalePoint = pixelScaleRay.GetPointAt(distance);

			double worldScale = (pixelScalePoint - point).Length;
			return worldScale;
		}

		/// <summary>
		/// Converts a point in view coordinates to a ray in world coordinates.
		/// </summary>
		/// <param name="point">The point in view coordinates.</param>
		/// <param name="viewSize">The view size.</param>
		/// <returns>The ray in world coordinates.</returns>
		public Ray3 ViewToWorld(Vector2 point, Vector2 viewSize)
		{
			if (ProjectionType == ProjectionType.Parallel)
			{
				// The view centre maps to Location and one pixel equals ViewScale world units;
				// screen Y grows downward, hence minus Up. Example: view 800x600, point (500,300),
				// ViewScale 2 gives origin Location + Right * 200.
				var normalized = point - viewSize / 2.0;
				var offset = (Right * normalized.X - Up * normalized.Y) * ViewScale;
				return new Ray3(Location + offset, Direction);
			}

			double radViewAngle;

			// Portrait view: ViewAngle is vertical here and is turned into the horizontal angle,
			// 2·atan(tan(angle/2)·width/height). Example: 45° on 300x600 gives about 23.4°.
			if (viewSize.Y > viewSize.X)
			{
				double fovY = System.Math.Tan(ViewAngle.ToRadians() / 2) * 1;
				radViewAngle = 2 * System.Math.Atan(fovY * (viewSize.X / viewSize.Y));
			}
			else
			{
				radViewAngle = ViewAngle.ToRadians();
			}

			var x = point.X - viewSize.X / 2.0;
			// Screen Y points down while world Up points up.
			var y = -(point.Y - viewSize.Y / 2.0);
			double tangent = System.Math.Tan(radViewAngle / 2.0);
			// Distance from eye to image plane in pixels, chosen so the view edge lies at the half
			// angle. Example: 800 pixels wide at 90° gives 400.
			double width = viewSize.X / 2.0 / tangent;
			var origin = Location;
			var direction = (Direction * width + Right * x + Up * y).GetNormalized();
			return new Ray3(origin, direction);
		}

		/// <summary>
		/// Converts a point in world coordinates to a point in view coordinates.
		/// </summary>
		/// <param name="point">The point in world coordinates.</param>
		/// <param name="viewSize">The view size;</param>
		/// <returns>The point in view coordiantes.</returns>
		public Vector2 WorldToView(Vector3 point, Vector2 viewSize)
		{
			if (ProjectionType == ProjectionType.Parallel)
			{
				var relative = point - Location;
				var verticalOffset = relative.Dot(Up);
				var horizontalOffset = relative.Dot(Right);
				// Inverse of the parallel ViewToWorld; depth along Direction is dropped.
				return new Vector2(viewSize.X / 2.0 + horizontalOffset / ViewScale, viewSize.Y / 2.0 - verticalOffset / ViewScale);
			}

			double radViewAngle;

			// Same horizontal-angle rule as ViewToWorld; both methods must change together to stay
			// inverses.
			if (viewSize.Y > viewSize.X)
			{
				double fovY = System.Math.Tan(ViewAngle.ToRadians() / 2) * 1;
				radViewAngle = 2 * System.Math.Atan(fovY * (viewSize.X / viewSize.Y));
			}
			else
			{
				radViewAngle = ViewAngle.ToRadians();
			}

			var tangent = System.Math.Tan(radViewAngle / 2.0);
			var width = viewSize.X / 2.0 / tangent;
			var relativePoint = point - Location;
			var depth = relativePoint.Dot(Direction);
			var y = -relativePoint.Dot(Up);
			var x = relativePoint.Dot(Right);
			// Perspective divide. A point with depth 0 gives infinite or NaN coordinates, and a
			// point behind the camera (negative depth) lands mirrored through the view centre.
			var scale = new Vector2(x, y) * width / depth + viewSize / 2.0;
			return scale;
		}

		/// <summary>
		/// Projects a segment after clipping it at a plane 20 world units in front of Location;
		/// currentSegment returns the clipped world segment.
		/// </summary>
		public Segment2? WorldToView(Segment3 segment, Vector2 viewSize, out Segment3 currentSegment)
		{
			var plane = new Plane3(Direction, Location + Direction * 20);
			Vector3? interesectionPoint = IntersectionPlane3.IntersectionWith(plane, segment);

			if (interesectionPoint.HasValue)
			{
				var point = interesectionPoint.Value;
				//at this point the segment has an intersection point with the plane
				var distance = (plane.Normal.Dot(segment.NegativeEnd) - plane.Constant);
				// The end whose signed distance to the plane is negative is replaced by the
				// intersection point.
				if (distance < 0)
				{
					segment = new Segment3(point, segment.PositiveEnd);
				}
				else
				{
					segment = new Segment3(segment.NegativeEnd, point);
				}
			}

			currentSegment = segment;

			var v1 = this.WorldToView(segment.NegativeEnd, viewSize);

			if (v1.Equals(Vector2.MaxValue))
				return null;

			var v2 = this.WorldToView(segment.PositiveEnd, viewSize);

			if (v2.Equals(Vector2.MaxValue))
				return null;

			// Returns null when both ends project onto the same view position.
			if (Math.Abs((v1 - v2).Length) > Double.Epsilon)
				return new Segment2(v1, v2);

			return null;
		}


		/// <summary>
		/// Gets the four clip planes of the camera view frustum.
		/// </summary>
		/// <param name="upperLeftCorner">The top-left corner in the view.</param>
		/// <param name="lowerRightCorner">The lower-right corner in the view.</param>
		/// <param name="viewSize">The view size.</param>
		public IClipPlane[] GetClipPlanes(Vector2 upperLeftCorner, Vector2 lowerRightCorner, Vector2 viewSize)
		{
			// Side planes pass through the world positions of the rectangle corners; the fifth
			// plane lies at Location with the view direction reversed.
			if (ProjectionType == ProjectionType.Parallel)
			{
				var upperLeft = ViewToWorld(upperLeftCorner, viewSize).Origin;
				var lowerRight = ViewToWorld(lowerRightCorner, viewSize).Origin;

				return new IClipPlane[]
				{
						new ClipPlane { Location = upperLeft, Direction = Up },
						new ClipPlane { Location = upperLeft, Direction = -Right },
						new ClipPlane { Location = lowerRight, Direction = -Up },
						new ClipPlane { Location = lowerRight, Direction = Right },
						new ClipPlane { Location = Location, Direction = -Direction },
				};
			}
			else
			{
				var upperRightCorner = new Vector2(upperLeftCorner.X, lowerRightCorner.Y);
				var lowerLeftCorner = new Vector2(lowerRightCorner.X, upperLeftCorner.Y);

				// All perspective rays start at Location, so each side plane passes through it,
				// with a normal from the cross product of two corner rays. Swapping the operands
				// flips the normal and with it the side that is kept.
				UnitVector3 upperLeftDirection = ViewToWorld(upperLeftCorner, viewSize).Direction;
				UnitVector3 lowerRightDirection = ViewToWorld(lowerLeftCorner, viewSize).Direction;
				UnitVector3 upperRightDirection = ViewToWorld(upperRightCorner, viewSize).Direction;
				UnitVector3 lowerLeftDirection = ViewToWorld(lowerRightCorner, viewSize).Direction;

				return new IClipPlane[]
				{
						new ClipPlane { Location = this.Location, Direction = lowerRightDirection.UnitCross(upperLeftDirection) },
						new ClipPlane { Location = this.Location, Direction = upperLeftDirection.UnitCross(upperRightDirection) },
						new ClipPlane { Location = this.Location, Direction = lowerLeftDirection.UnitCross(lowerRightDirection) },
						new ClipPlane { Location = this.Location, Direction = upperRightDirection.UnitCross(lowerLeftDirection) },
						new ClipPlane { Location = this.Location, Direction = -Direction },
				};
			}
		}

		/// <summary>
		/// Prevents camera roll rotation.
		/// </summary>
		public void PreventRoll()
		{
			var d = Direction;
			// When looking straight up or down, world Z is parallel to the direction and cannot
			// give an up vector, so −Y is used when looking up and +Y when looking down.
			if (d.X.Near(0, 10) && d.Y.Near(0, 10))
			{
				Up = d.Z > 0 ? new UnitVector3(0.0, -1.0, 0.0) : new UnitVector3(0.0, 1.0, 0.0);
			}
			else
			{
				UnitVector3 up;
				// This is the component of world Z perpendicular to d, which gives an up vector
				// with no roll. Example: d = (1,0,0) gives Z × d = (0,1,0), and d × that =
				// (0,0,1). When normalizing fails, Up is left as is.
				if (d.Cross(UnitVector3.UnitZ.Cross(d)).TryGetNormalized(out up))
					Up = up;
			}
		}

		#endregion
	}
}
