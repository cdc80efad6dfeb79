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
		ViewDependentText2 = 5,
		/// <summary>
		/// The filled area of a markup.
		/// </summary>
		Surface = 6,
		Segment2 = Segment2WithPosition,
		Text = Text2WithPosition,
		Label = Text2WithPosition,
		ViewSegment2 = ViewDependentSegment2,
		ViewText = ViewDependentText2,
		Point = Bitmap,
		Position = Bitmap
	}
}
