namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The primitive type for a graphic datum exchanged.
	/// </summary>
	/// <exclude/>
	public enum MarkupEntityPrimitiveType {
		/// <summary>
		/// A bitmap.
		/// </summary>
		Bitmap = 0,
		/// <summary>
		/// A <see cref="Tekla.Common.Geometry.Segment3"/> instance.
		/// </summary>
		Segment3 = 1,
		/// <summary>
		/// A <see cref="Tekla.Common.Geometry.Segment2"/> instance with a position.
		/// </summary>
		Segment2WithPosition = 2,
		/// <summary>
		/// A text segment with a position.
		/// </summary>
		Text2WithPosition = 3,
		/// <summary>
		/// A <see cref="Tekla.Common.Geometry.Segment2"/> instance that is viewer dependent.
		/// </summary>
		ViewDependentSegment2 = 4,
		/// <summary>
		/// A text segment that is viewer dependent.
		/// </summary>
		ViewDependentText2 = 5
	}
}
