using System;
using System.Xml.Serialization;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives.XmlFomatters;

namespace Tekla.Reviewer.Primitives
{
    public sealed class ClipPlane : IEquatable<ClipPlane>, ICloneable
    {
        /// <summary>
        /// The default plane passes through the origin and faces along the X axis.
        /// </summary>
        public ClipPlane()
        {
            Position = Vector3.Zero;
            Direction = UnitVector3.UnitX;
        }

        /// <summary>
        /// The source plane must not be null.
        /// </summary>
        public ClipPlane(ClipPlane modelClipPlane)
        {
            Direction = modelClipPlane.Direction;
            Position = modelClipPlane.Position;
        }

        /// <summary>
        /// Gets or sets the a 3D vector that denotes single point on the clipping plane.
        /// </summary>
        [XmlElement( Type = typeof( Vector3XmlFormatter ) )]
        public Vector3 Position { get; set; }
        /// <summary>
        /// Gets or sets the normalized 3D vector that denotes direction of the clipping plane
        /// </summary>
        [XmlElement( Type = typeof( UnitVector3XmlFormatter ) )]
        public UnitVector3 Direction { get; set; }

        /// <summary>
        /// Compares 2 Clip plaes for equality 
        /// </summary>
        /// <param name="obj">Other Data object </param>
        /// <returns>true if they are eqal ,False otherwise</returns>
        public override bool Equals(object obj)
        {
            // The type test rejects null and other types before the typed overload, which reads
            // other's members and needs a non-null argument.
            return obj is ClipPlane && Equals(obj as ClipPlane);
        }

        /// <summary>
        /// Compares 2 Clip plaes for equality 
        /// </summary>
        /// <param name="other">other clip</param>
        /// <returns>true if they are eqal ,False otherwise</returns>
        public bool Equals(ClipPlane other)
        {
            // Components are compared exactly, with no tolerance, so planes that differ only by
            // rounding are not equal.
            return Position.X == other.Position.X &&
                   Position.Y == other.Position.Y &&
                   Position.Z == other.Position.Z &&

                   Direction.X == other.Direction.X &&
                   Direction.Y == other.Direction.Y &&
                   Direction.Z == other.Direction.Z;


        }

        /// <summary>
        /// Creates a shallow copy of thie instance.
        /// </summary>
        /// <returns>Shallow copy of this instance.</returns>
        public ClipPlane Clone()
        {
            // The result has the same Position and Direction, so it compares equal to this
            // instance.
            var clipPlane = new ClipPlane
            {
                Position = Position,
                Direction = Direction
            };
            return clipPlane;

        }


        #region ICloneable Members

        /// <summary>
        /// Implemented explicitly so the public Clone can return ClipPlane instead of object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Get Hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return (Direction.GetHashCode() + Position.GetHashCode());
        }


    }
}
