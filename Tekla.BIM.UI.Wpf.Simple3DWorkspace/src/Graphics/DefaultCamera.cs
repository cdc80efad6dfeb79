/*
 * Stands in as the camera of a workspace with nothing to show. It is one shared instance that only
 * Instance can reach, since the constructor is private. Its properties read the base class values
 * and drop every assignment, so code that moves the camera runs without error and changes nothing.
 */
using System;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Camera of the empty workspace: it keeps the base defaults and ignores every change.
    /// </summary>
    internal sealed class DefaultCamera : Camera
    {
        public static readonly DefaultCamera Instance = new DefaultCamera();

        private DefaultCamera()
        {
        }

        /// <summary>
        /// A null camera still throws ArgumentNullException. Any other camera is accepted, and
        /// nothing is copied from it.
        /// </summary>
        public override void CopyFrom(ICamera camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
        }

        public override Vector3 Location { get { return base.Location; } set { } }

        public override UnitVector3 Direction { get { return base.Direction; } set { } }

        public override UnitVector3 Up { get { return base.Up; } set { } }

        public override ProjectionType ProjectionType { get { return base.ProjectionType; } set { } }

        public override double ViewAngle { get { return base.ViewAngle; } set { } }

        public override double ViewScale { get { return base.ViewScale; } set { } }
    }
}
