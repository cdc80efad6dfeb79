/*
 * Camera contract covering location and orientation vectors, projection type, view angle and view
 * scale. It converts between view and world coordinates, with the view size passed as a Vector2.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    using System;
    using System.Windows;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    public interface ICamera : IEquatable<ICamera>
    {
        Vector3 Location { get; }

        UnitVector3 Direction { get; }

        UnitVector3 Up { get; }

        UnitVector3 Right { get; }

        ProjectionType ProjectionType { get; }

        double ViewAngle { get; }

        double ViewScale { get; }

        void CopyFrom(ICamera camera);

        bool EqualsWithTolerance(ICamera other);

        double GetWorldScale(Vector3 point, Vector2 viewSize);

        Ray3 ViewToWorld(Vector2 point, Vector2 viewSize);

        Vector2 WorldToView(Vector3 point, Vector2 viewSize);

        /// <summary>
        /// The result is nullable, and the out parameter returns a Segment3 alongside it.
        /// </summary>
        Segment2? WorldToView(Segment3 segment, Vector2 viewSize, out Segment3 currentSegment);

        /// <summary>
        /// Builds clip planes from a rectangle given by two corners in view space.
        /// </summary>
        IClipPlane[] GetClipPlanes(Vector2 upperLeftCorner, Vector2 lowerRightCorner, Vector2 viewSize);
    }
}
