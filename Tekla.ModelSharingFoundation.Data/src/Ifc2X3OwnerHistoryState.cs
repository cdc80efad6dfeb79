namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible states for the <see cref="RootDataObject"/> instance being exchanged (read, append, etc.).
	/// </summary>
	public enum Ifc2X3OwnerHistoryState {
		/// <summary>
		/// Undefined.
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// Read write.
		/// </summary>
		ReadWrite,
		/// <summary>
		/// Read only.
		/// </summary>
		ReadOnly,
		/// <summary>
		/// Locked.
		/// </summary>
		Locked,
		/// <summary>
		/// Read write, locked.
		/// </summary>
		ReadWriteLocked,
		/// <summary>
		/// Read only, locked.
		/// </summary>
		ReadOnlyLocked,
		Added = 6,
		Deleted = 7,
		Modified = 8,
		None = 9,
		NotModified = 10,
		NoState = Undefined
	}
}
