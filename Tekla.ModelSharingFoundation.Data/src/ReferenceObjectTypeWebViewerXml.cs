namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible types of reference objects read from WebViewer XML files.
	/// </summary>
	/// <exclude/>
	public enum ReferenceObjectTypeWebViewerXml {
		/// <summary>
		/// The object type is invalid.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// A beam.
		/// </summary>
		Beam = 1,
		/// <summary>
		/// A poly beam.
		/// </summary>
		PolyBeam = 2,
		/// <summary>
		/// A contour plate.
		/// </summary>
		ContourPlate = 3,
		/// <summary>
		/// A curved beam.
		/// </summary>
		CurvedBeam = 4
	}
}
