namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible formats for <see cref="ReferenceObject"/> instances.
	/// </summary>
	public enum ReferenceObjectFormat {
		/// <summary>
		/// IFC.
		/// </summary>
		Ifc = 0,
		/// <summary>
		/// WebViewerXml.
		/// </summary>
		WebViewerXml = 1,
		/// <summary>
		/// Cadmatic.
		/// </summary>
		Cadmatic = 2,
		/// <summary>
		/// DWG.
		/// </summary>
		Dwg = 3,
		/// <summary>
		/// DGN.
		/// </summary>
		Dgn = 4
	}
}
