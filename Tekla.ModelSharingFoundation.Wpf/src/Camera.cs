namespace Tekla.ModelSharingFoundation.Wpf {
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Stateful representation of the <see cref="IViewportCamera" /> interface. Camera values are cached in this class,
    /// and not read directly from the <see cref="ViewportAdapter" />.
    /// </summary>
    public class Camera : IViewportCamera {
        /// <summary>
        /// Sets the orientation of the camera in space.
        /// </summary>
        /// <param name="location">The location of the camera.</param>
        /// <param name="direction">The viewing direction of the camera.</param>
        /// <param name="upVector">The up vector defining how the camera is rotated around the viewing direction.</param>
        public void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector) {
            // Only stores the values; nothing is normalised or checked, so Direction and Up are
            // kept even if they are not perpendicular.
            this.Location = location;
            this.Direction = direction;
            this.Up = upVector;
        }

        /// <summary>
        /// Sets the angle of the viewing frustrum.
        /// </summary>
        /// <param name="viewAngle">The opening angle of the viewing frustrum in degrees.</param>
        public void SetCameraViewAngle(double viewAngle) {
            // Stored as given in degrees; no range check, so zero or negative angles are kept
            // as-is.
            this.ViewAngle = viewAngle;
        }

        /// <summary>
        /// Sets the view scale of the parallel camera.
        /// </summary>
        /// <param name="viewScale">The with of the view.</param>
        public void SetCameraViewScale(double viewScale) {
            // Only meaningful for parallel projection, but it is stored whatever ProjectionType
            // currently is.
            this.ViewScale = viewScale;
        }

        /// <summary>
        /// Set the projection type of the camera.
        /// </summary>
        /// <param name="projectionType">The projection type, either parallel or central.</param>
        public void SetProjectionType(ProjectionType projectionType) {
            // Switching projection leaves ViewAngle and ViewScale untouched, so both stay cached
            // for switching back.
            this.ProjectionType = projectionType;
        }

        /// <summary>
        /// Gets the location of the camera.
        /// </summary>
        /// <value>The location as a vector holding the coordinates on the x, y and z axis.</value>
        public Vector3 Location { get; private set; }

        /// <summary>
        /// Gets the viewing direction of the camera.
        /// </summary>
        /// <value>The unit vector representing the direction on the x, y and z axis.</value>
        public UnitVector3 Direction { get; private set; }

        /// <summary>
        /// Gets the up vector defining the rotation of the camera around the viewing direction.
        /// </summary>
        /// <value>The unit vector representing the direction of the up vector on the x, y and z axis.</value>
        public UnitVector3 Up { get; private set; }

        /// <summary>
        /// Gets the viewing angle in degrees, defining the field of the <see cref="Camera" />.
        /// </summary>
        /// <value>The viewing angle in degrees.</value>
        public double ViewAngle { get; private set; }

        /// <summary>
        /// Gets the with of the view the <see cref="Camera" /> is viewing.
        /// </summary>
        /// <value>The view scale/with used for parallel camera.</value>
        public double ViewScale { get; private set; }

        /// <summary>
        /// Gets the projection type of the camera.
        /// </summary>
        /// <value>Either parallel or central.</value>
        public ProjectionType ProjectionType { get; private set; }
    }
}
