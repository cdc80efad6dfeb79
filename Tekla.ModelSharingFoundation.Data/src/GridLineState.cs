namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible states for a grid line.
	/// </summary>
	/// <exclude></exclude>
	public enum GridLineState {
		/// <summary>
		/// The normal state.
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Highlighted.
		/// </summary>
		Highlighted = 1,
		/// <summary>
		/// Selected.
		/// </summary>
		Selected = 2
	}
}
