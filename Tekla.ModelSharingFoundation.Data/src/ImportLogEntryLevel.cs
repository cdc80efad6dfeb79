namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible error levels for <see cref="ImportLogEntry"/> instances.
	/// </summary>
	public enum ImportLogEntryLevel {
		/// <summary>
		/// Debug.
		/// </summary>
		Debug = 0,
		/// <summary>
		/// Info.
		/// </summary>
		Info = 1,
		/// <summary>
		/// Error.
		/// </summary>
		Error = 2,
		/// <summary>
		/// Warning.
		/// </summary>
		Warning = 3,
		/// <summary>
		/// Conformance tag.
		/// </summary>
		ConformanceTag = 4,
		Undefined = 5,
		Unsupported = 6
	}
}
