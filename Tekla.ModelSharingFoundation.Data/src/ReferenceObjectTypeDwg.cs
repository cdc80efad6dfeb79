namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible types of reference objects read from DWG files.
	/// </summary>
	/// <exclude/>
	public enum ReferenceObjectTypeDwg {
		/// <summary>
		/// The object type is invalid.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// Block table.
		/// </summary>
		Blocktable = 1,
		/// <summary>
		/// Proxy.
		/// </summary>
		Proxy = 2,
		/// <summary>
		/// Text.
		/// </summary>
		Text = 3,
		/// <summary>
		/// M text.
		/// </summary>
		MText = 4,
		/// <summary>
		/// R text.
		/// </summary>
		RText = 5,
		/// <summary>
		/// Polyface mesh.
		/// </summary>
		PolyfaceMesh = 6,
		/// <summary>
		/// Polygon mesh.
		/// </summary>
		PolygonMesh = 7,
		/// <summary>
		/// Polyline.
		/// </summary>
		Polyline = 8,
		/// <summary>
		/// Circle.
		/// </summary>
		Circle = 9,
		/// <summary>
		/// Solid 3d.
		/// </summary>
		Solid3d = 10,
		/// <summary>
		/// Body.
		/// </summary>
		Body = 11,
		/// <summary>
		/// Region.
		/// </summary>
		Region = 12,
		/// <summary>
		/// These members keep explicit numbers that run on without gaps from 12. Renumbering any of
		/// them changes the integer that casts and stored values map to, so new kinds should start
		/// at 49.
		/// </summary>
		AecDbMvBlockRef = 13,
		AecDbEntRef = 14,
		AecDbCamera = 15,
		AecDbMaskBlockRef = 16,
		AecDbMassElem = 17,
		AecDbPolygon = 18,
		AecDbMassGroup = 19,
		AecDbSlice = 20,
		AecDbLayoutCurve = 21,
		AecDbLayoutGrid2d = 22,
		AecDbLayoutGrid3d = 23,
		AecDbClipVol = 24,
		AecDb2dSection = 25,
		AecDbBdgElevline = 26,
		AecDbBdgSectionline = 27,
		AecDbBdgSection = 28,
		AecDbCeilingGrid = 29,
		AecDbCurtainwallLayout = 30,
		AecDbCurtainwallUnit = 31,
		AecDbDoor = 32,
		AecDbOpening = 33,
		AecDbRailing = 34,
		AecDbRoof = 35,
		AecDbRoofSlab = 36,
		AecDbSlab = 37,
		AecDbSpace = 38,
		AecDbSpaceBoundary = 39,
		AecDbStair = 40,
		AecDbWall = 41,
		AecDbWindow = 42,
		AecDbWindowAssembly = 43,
		AecDbArea = 44,
		AecDbAreaGroup = 45,
		AecDbDimensionGroup = 46,
		AecDbScheduleTable = 47,
		/// <summary>
		/// This is the highest value. Code that checks a range or builds tables from these numbers
		/// must be widened if a member is added after it.
		/// </summary>
		AecsDbMember = 48,
		Auto = 49,
		Arc = 50,
		_3DFace = 51,
		_3DMesh = 52,
		_3DPoint = 53,
		_3DPolygon = 54,
		_3DSolid = 55,
		AttrDef = 56,
		Attrib = 57,
		BlockRef = 58,
		Dimension = 59,
		Ellipse = 60,
		Hatch = 61,
		Image = 62,
		Leader = 63,
		Line = 64,
		MLine = 65,
		Point = 66,
		PointCloud = 67,
		PointCloudEx = 68,
		PolyLine = 69,
		_3DPolyline = 70,
		Round = 71,
		SeqEnd = 72,
		Shape = 73,
		Tolerance = 74,
		Trace = 75,
		Vertex = 76,
		ViewPort = 77,
		WipeOut = 78,
		XLine = 79,
		ArcAlignedText = 80,
		FaceRecord = 81,
		Helix = 82,
		LargeRadialDimension = 83,
		LayerInformation = 84,
		NestedArc = 85,
		PointMapTable = 86,
		PointText = 87,
		Ucs = 88,
		UcsPerspective = 89,
		UcsPlanVariableDimension = 90,
		Vertex2D = 91,
		Vertex3D = 92,
		VertexMesh = 93
	}
}
