namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Encapsulates the data necessary for the user marks for grid lines.
	/// </summary>
	/// <exclude></exclude>
	public struct GridLineMark {
		/// <summary>
		/// The mark's label.
		/// </summary>
		public string Label;

		/// <summary>
		/// The X offset for the mark's relative position to its default one.
		/// </summary>
		public double OffsetX;
		/// <summary>
		/// The Y offset for the mark's relative position to its default one.
		/// </summary>
		public double OffsetY;
		/// <summary>
		/// It true, the label has been edited by the user.
		/// </summary>
		public bool IsAdjusted;
	}
}
