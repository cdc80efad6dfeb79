namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The different option for changes in product information.
	/// </summary>
	public enum Ifc2X3OwnerHistoryChangeAction {
		/// <summary>
		/// No change.
		/// </summary>
		NoChange = 0,
		/// <summary>
		/// Modified.
		/// </summary>
		Modified,
		/// <summary>
		/// Added.
		/// </summary>
		Added,
		/// <summary>
		/// Deleted.
		/// </summary>
		Deleted,
		None = NoChange,
		NoAction = 4
	}
}
