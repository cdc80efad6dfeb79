namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible GUID types for reference objects.
	/// </summary>
	public enum ReferenceObjectGuidType {
		/// <summary>
		/// Not a reference type.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// The GUIDs are .NET GUIDs.
		/// </summary>
		MicrosoftGuid = 1,
		/// <summary>
		/// The GUIDs are CADMATIC IDs.
		/// </summary>
		CadmaticId = 2,
		/// <summary>
		/// The DWG GUIDs are created by hashing points in space
		/// </summary>
		SpatialHash,
		/// <summary>
		/// A plain UUID.
		/// </summary>
		UuidGuid,
		/// <summary>
		/// IFC GUIDs, written in the compact 22-character form.
		/// </summary>
		IfcGuid = MicrosoftGuid,
		Ifc = MicrosoftGuid,
		CompactUuid = MicrosoftGuid,
		Cadmatic = CadmaticId
	}
}
