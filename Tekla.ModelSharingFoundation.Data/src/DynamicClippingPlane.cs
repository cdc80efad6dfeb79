using System;
using System.Diagnostics;

using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Dynamic clipping plane. It can be changed from outside and the changes will always be reflected to inside of this class.
    /// </summary>
    public class DynamicClippingPlane : IEquatable<DynamicClippingPlane>
    {
        /// <summary>
        /// The event invoked on change.
        /// </summary>
        public event EventHandler<DynamicClippingPlaneChangedEventArgs> DynamicClippingPlaneChanged;

        /// <summary>
        /// RootHidden shows the members of the field directly in the debugger, without an extra
        /// level.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        private Vector3 position;

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        private UnitVector3 direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicClippingPlane"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="direction">The direction.</param>
        public DynamicClippingPlane(Vector3 position, UnitVector3 direction)
        {
            // The setters run here, but no handler can be attached yet, so no event fires during
            // construction.
            this.Position = position;
            this.Direction = direction;
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public Vector3 Position
        {
            get
            {
                return this.position;
            }

            set
            {
                this.position = value;
                // The event fires on every assignment, even when the new value equals the old one.
                this.InvokeEventOnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        public UnitVector3 Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
                this.InvokeEventOnChanged();
            }
        }

        /// <summary>
        /// Gets the plane described by this object.
        /// </summary>
        /// <value>
        /// The plane.
        /// </value>
        public Plane3 Plane
        {
            get
            {
                // A new Plane3 is built on each read. Holders of an earlier one, such as a
                // Clipper, do not see later changes.
                return new Plane3(direction, position);
            }
        }

        /// <summary>
        /// Determines the equality between objects.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// If objects are equal
        /// </returns>
        public bool Equals(DynamicClippingPlane other)
        {
            // Equals(object) is not overridden, so this is reference equality. Two planes with the
            // same position and direction are not equal.
            return base.Equals(other);
        }

        /// <summary>
        /// Invokes the event on changed.
        /// </summary>
        private void InvokeEventOnChanged()
        {
            // The handler is copied to a local so the null check and the call use the same
            // delegate, even if a subscriber detaches in between.
            var handler = this.DynamicClippingPlaneChanged;
            if (handler != null)
            {
                handler(this, new DynamicClippingPlaneChangedEventArgs(this));
            }
        }
    }
}
