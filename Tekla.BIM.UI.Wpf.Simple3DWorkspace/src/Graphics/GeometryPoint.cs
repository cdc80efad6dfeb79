/*
 * Read-only result of a geometry pick: the hit point and, when reported, the surface normal.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	public sealed class GeometryPoint
	{
		public GeometryPoint(Vector3 point, UnitVector3? normal)
		{
			Point = point;
			Normal = normal;
		}

		public Vector3 Point { get; private set; }
		public UnitVector3? Normal { get; private set; }
	}
}
