namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Configuration options for the IfcBoolean.
	/// </summary>
	public enum Ifc2X3Logical {
		/// <summary>
		/// False.
		/// </summary>
		False = 0,
		/// <summary>
		/// True.
		/// </summary>
		True = 1,
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 2
	}
}
