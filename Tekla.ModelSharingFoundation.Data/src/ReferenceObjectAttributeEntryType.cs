namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Distinguishes the various types of attribute entries that can be stored in the <see cref="ReferenceObject"/>.
	/// </summary>
	public enum ReferenceObjectAttributeEntryType {
		/// <summary>
		/// An invalid entry.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// A collection of <see cref="WebViewerXmlAttributes">WebViewerXml attributes</see>.
		/// </summary>
		WebViewerXmlAttributes = 1,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3PropertySet">property set</see>.
		/// </summary>
		Ifc2X3PropertySet = 2,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3ArbitraryClosedProfile"/>.
		/// </summary>
		Ifc2X3ArbitraryClosedProfile = 3,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3CShapeProfile"/>.
		/// </summary>
		Ifc2X3CShapeProfile = 4,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3CircleHollowProfile"/>.
		/// </summary>
		Ifc2X3CircleHollowProfile = 5,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3CircleProfile"/>.
		/// </summary>
		Ifc2X3CircleProfile = 6,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3EllipseProfile"/>.
		/// </summary>
		Ifc2X3EllipseProfile = 7,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3IShapeProfile"/>.
		/// </summary>
		Ifc2X3IShapeProfile = 8,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3LShapeProfile"/>.
		/// </summary>
		Ifc2X3LShapeProfile = 9,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3RectangleHollowProfile"/>.
		/// </summary>
		Ifc2X3RectangleHollowProfile = 10,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3RectangleProfile"/>.
		/// </summary>
		Ifc2X3RectangleProfile = 11,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3TShapeProfile"/>.
		/// </summary>
		Ifc2X3TShapeProfile = 12,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3UShapeProfile"/>.
		/// </summary>
		Ifc2X3UShapeProfile = 13,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3ZShapeProfile"/>.
		/// </summary>
		Ifc2X3ZShapeProfile = 14,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3AsymmetricIShapeProfile"/>.
		/// </summary>
		Ifc2X3AsymmetricIShapeProfile = 15,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3RoundedRectangleProfile"/>.
		/// </summary>
		Ifc2X3RoundedRectangleProfile = 16,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3TrapeziumProfile"/>.
		/// </summary>
		Ifc2X3TrapeziumProfile = 17,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3Material"/>.
		/// </summary>
		Ifc2X3Material = 18,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3MaterialLayerSetUsage"/>.
		/// </summary>
		Ifc2X3MaterialLayerSetUsage = 19,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3Product"/>.
		/// </summary>
		Ifc2X3Product = 20,
		/// <summary>
		/// An IFC 2X3 <see cref="Ifc2X3GridAxis"/>.
		/// </summary>
		Ifc2X3GridAxis = 21,
		/// <summary>
		/// A set of <see cref="CalculatedGeometryValues">calculated geometry values</see>.
		/// </summary>
		CalculatedGeometryValues = 22
	}
}
