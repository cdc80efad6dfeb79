namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible IFC 2X3 config axis type.
	/// </summary>
	public enum Ifc2X3GridAxisType {
		/// <summary>
		/// Indicates the U direction.
		/// </summary>
		U = 0,
		/// <summary>
		/// Indicates the V direction.
		/// </summary>
		V = 1,
		/// <summary>
		/// Indicates the W direction.
		/// </summary>
		W = 2,
		Inner = U,
		Outer = V,
		Secondary = W,
		NoAxisType = 3
	}
}
