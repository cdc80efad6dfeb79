namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible IFC 2X3 material senses.
	/// </summary>
	public enum Ifc2X3MaterialSense {
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Positive.
		/// </summary>
		Positive = 1,
		/// <summary>
		/// Negative.
		/// </summary>
		Negative = 2
	}
}
