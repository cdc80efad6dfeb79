using System.Windows;
using System.Windows.Media;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Conversions between WPF points and vectors and the geometry vectors of the workspace.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        /// Converts a point in device independent units of the visual into device pixels, the
        /// units of the viewport. A null visual, or one not shown yet, leaves the point as it is.
        /// </summary>
        public static Vector2 AsVector2(this Point point, Visual visual)
        {
            var source = visual != null ? PresentationSource.FromVisual(visual) : null;
            if (source != null && source.CompositionTarget != null)
            {
                point = source.CompositionTarget.TransformToDevice.Transform(point);
            }

            return new Vector2(point.X, point.Y);
        }

        public static Vector AsVector(this Vector2 vector)
        {
            return new Vector(vector.X, vector.Y);
        }

        public static Point AsPoint(this Vector2 vector)
        {
            return new Point(vector.X, vector.Y);
        }
    }
}
