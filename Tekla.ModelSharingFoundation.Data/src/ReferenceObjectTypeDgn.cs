namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible types of reference objects read from DGN files.
	/// </summary>
	/// <exclude/>
	public enum ReferenceObjectTypeDgn {
		/// <summary>
		/// The reference object's type is invalid.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// A cell.
		/// </summary>
		Cell = 1,
		/// <summary>
		/// A B-spline surface.
		/// </summary>
		BSplineSurface = 2,
		/// <summary>
		/// A shape.
		/// </summary>
		Shape = 3,
		/// <summary>
		/// A cone.
		/// </summary>
		Cone = 4,
		/// <summary>
		/// A complex chain.
		/// </summary>
		ComplexChain = 5,
		/// <summary>
		/// A complex shape.
		/// </summary>
		ComplexShape = 6,
		/// <summary>
		/// A three-dimensional surface.
		/// </summary>
		Surface3D = 7,
		/// <summary>
		/// A three-dimensional solid.
		/// </summary>
		Solid3D = 8,
		/// <summary>
		/// A symbol reference.
		/// </summary>
		SymbolReference = 9,
		/// <summary>
		/// A smart solid.
		/// </summary>
		SmartSolid = 10,
		/// <summary>
		/// A mesh.
		/// </summary>
		Mesh = 11,
		Auto = 12,
		Group = 13,
		Polygon = 14,
		LineString = 15,
		Text = 16,
		Line = 17,
		Arc = 18,
		Dimension = 19,
		SharedCellDef = 20,
		SharedCellRef = 21,
		BsplineSurface = 22,
		PointString = 23
	}
}
