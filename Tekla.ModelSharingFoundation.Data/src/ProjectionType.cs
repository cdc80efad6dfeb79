namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible projection types for <see cref="PointOfView"/> instances.
	/// </summary>
	/// <exclude/>
	public enum ProjectionType {
		/// <summary>
		/// Orthogonal projection.
		/// </summary>
		Orthogonal = 0,
		/// <summary>
		/// Perspective projection.
		/// </summary>
		Perspective = 1
	}
}
