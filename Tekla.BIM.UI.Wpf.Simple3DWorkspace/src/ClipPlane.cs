namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    using Tekla.BIM.Toolkit;
    using Tekla.Common.Geometry;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Contains a rectangular plane and a normal vector based clipping plane.
    /// </summary>
    public class ClipPlane : IClipPlane, IEquatable<IClipPlane>, ICloneable
    {
        /// <summary>
        /// Default plane sits at the origin with its normal along +X, giving the plane x = 0.
        /// </summary>
        private Vector3 location = new Vector3(0, 0, 0);

        /// <summary>
        /// Unit vector so the Plane property always has a normalised normal.
        /// </summary>
        private UnitVector3 direction = new UnitVector3(1, 0, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipPlane"/> class.
        /// </summary>
        public ClipPlane()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipPlane"/> class.
        /// </summary>
        /// <param name="clipPlane">The clip plane to copy plane information from.</param>
        public ClipPlane(IClipPlane clipPlane)
        {
            // Null is rejected before any field is written, so a failed copy leaves nothing half
            // set.
            if (clipPlane == null)
            {
                throw new ArgumentNullException(nameof(clipPlane));
            }

            // Reads through the interface properties, so a source that overrides Location or
            // Direction is copied as it reports them.
            this.location = clipPlane.Location;
            this.direction = clipPlane.Direction;
        }

        /// <summary>
        /// Gets or sets the location of the midpoint of the midline,
        /// the line that divides the rectangle into two.
        /// </summary>
        [XmlElement(ElementName = "Position", Type = typeof(Vector3XmlFormatter))]
        public virtual Vector3 Location { get => this.location; set => this.location = value; }

        /// <summary>
        /// Gets or sets the normal of the plane.
        /// </summary>
        [XmlElement(ElementName = "Direction", Type = typeof(UnitVector3XmlFormatter))]
        public virtual UnitVector3 Direction { get => this.direction; set => this.direction = value; }

        /// <summary>
        /// Gets the plane.
        /// </summary>
        public Plane3 Plane => new Plane3(this.direction, this.location);

        /// <summary>
        /// Clones the clip plane.
        /// </summary>
        /// <returns>Copy of the clip plane.</returns>
        public virtual ClipPlane Clone()
        {
            // Always produces a plain ClipPlane, so a subclass clone loses its overrides unless it
            // overrides Clone.
            return new ClipPlane(this);
        }

        /// <summary>
        /// Clones the clip plane.
        /// </summary>
        /// <returns>Copy of the clip plane.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Copies the state from another clip plane.
        /// </summary>
        /// <param name="clipPlane">Clip plane to copy plane information from.</param>
        public virtual void CopyFrom(IClipPlane clipPlane)
        {
            // Checked first so the fields are untouched when the argument is null.
            if (clipPlane == null)
            {
                throw new ArgumentNullException("clipPlane");
            }

            // Writes the fields directly and bypasses the virtual setters, so a subclass that
            // ignores setter calls still changes here.
            this.location = clipPlane.Location;
            this.direction = clipPlane.Direction;
        }

        /// <summary>
        /// Compares this clip plane with another object.
        /// </summary>
        /// <param name="other">Object to compare with.</param>
        /// <returns><c>True</c> when objects are equal, <c>false</c> otherwise.</returns>
        public override bool Equals(object other)
        {
            // Any IClipPlane implementation can compare equal, not only ClipPlane instances.
            if (!(other is IClipPlane))
            {
                return false;
            }

            return this.Equals((IClipPlane)other);
        }

        /// <inheritdoc/>
        public bool Equals(IClipPlane other)
        {
            // Reference check comes first, so the same instance is equal even when a coordinate is
            // NaN.
            if ((object)this == (object)other)
            {
                return true;
            }

            // Cast to object so the null test never goes through an overloaded operator.
            if ((object)other == null)
            {
                return false;
            }

            // Exact double comparison; 0.1 + 0.2 and 0.3 differ here. Use EqualsWithTolerance for
            // computed planes.
            return this.Location.X == other.Location.X
                && this.Location.Y == other.Location.Y
                && this.Location.Z == other.Location.Z
                && this.Direction.X == other.Direction.X
                && this.Direction.Y == other.Direction.Y
                && this.Direction.Z == other.Direction.Z;
        }

        /// <summary>
        /// Compares this clip plane with another clip plane taking into account calculation tolerance.
        /// </summary>
        /// <param name="other">Object to compare with.</param>
        /// <returns><c>True</c> when objects are equal, <c>false</c> otherwise.</returns>
        public bool EqualsWithTolerance(IClipPlane other)
        {
            // Same short-cuts as Equals: identical reference is equal, null is not.
            if ((object)this == (object)other)
            {
                return true;
            }

            if ((object)other == null)
            {
                return false;
            }

            // Each of the six coordinates is compared separately with the same tolerance argument
            // of 10, so one coordinate out of tolerance makes the planes unequal.
            return this.Location.X.Near(other.Location.X, 10)
                && this.Location.Y.Near(other.Location.Y, 10)
                && this.Location.Z.Near(other.Location.Z, 10)
                && this.Direction.X.Near(other.Direction.X, 10)
                && this.Direction.Y.Near(other.Direction.Y, 10)
                && this.Direction.Z.Near(other.Direction.Z, 10);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes the exact coordinates, consistent with Equals only; two planes equal within
            // tolerance can hash differently, so the tolerant test cannot key a hash set.
            return HashCode.GetHashCode(
                HashCode.GetHashCode(
                    this.Location.X.GetHashCode(),
                    this.Location.Y.GetHashCode(),
                    this.Location.Z.GetHashCode()),
                HashCode.GetHashCode(
                    this.Direction.X.GetHashCode(),
                    this.Direction.Y.GetHashCode(),
                    this.Direction.Z.GetHashCode()));
        }
    }
}
