namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible IFC 2X3 material directions.
	/// </summary>
	public enum Ifc2X3MaterialDirection {
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Axis1.
		/// </summary>
		Axis1 = 1,
		/// <summary>
		/// Axis2.
		/// </summary>
		Axis2 = 2,
		/// <summary>
		/// Axis3.
		/// </summary>
		Axis3 = 3
	}
}
