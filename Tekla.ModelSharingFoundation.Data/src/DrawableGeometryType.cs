namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Defines the supported types of <see cref="AbstractDrawableGeometry">drawable geometries</see> 
	/// a <see cref="RootDataObject"/> can contain.
	/// </summary>
	/// <exclude/>
	public enum DrawableGeometryType {
		/// <summary>
		/// Not a valid type.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// A <see cref="TriangleMesh"/>.
		/// </summary>
		TriangleMesh = 1,
		/// <summary>
		/// A <see cref="PointSet"/>.
		/// </summary>
		PointSet = 2,
		/// <summary>
		/// A <see cref="SweptDiskCollection"/>.
		/// </summary>
		SweptDiskCollection = 3
	}
}
