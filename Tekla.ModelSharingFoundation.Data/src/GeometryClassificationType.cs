namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Defines the supported types of <see cref="GeometryClassification">geometry classifications</see> 
	/// a <see cref="RootDataObject"/> can contain.
	/// </summary>
	/// <exclude/>
	public enum GeometryClassificationType {
		/// <summary>
		/// Not a valid type.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// A <see cref="BoundingBoxCollection">bounding box</see>.
		/// </summary>
		BoundingBox = 1,
		/// <summary>
		/// A <see cref="DrawableGeometryCollection">drawableGeometry</see>.
		/// </summary>
		Geometry = 2,
		/// <summary>
		/// A <see cref="Solid">solid</see>.
		/// </summary>
		Solid = 3
	}
}
