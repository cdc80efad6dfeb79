namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible IFC 2X3 material ventilations.
	/// </summary>
	public enum Ifc2X3MaterialVentilation {
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// True.
		/// </summary>
		True = 1,
		/// <summary>
		/// False.
		/// </summary>
		False = 2
	}
}
