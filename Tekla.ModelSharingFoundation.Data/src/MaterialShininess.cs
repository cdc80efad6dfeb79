namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The possible shininess values for <see cref="Color">color</see>s.
	/// </summary>
	/// <exclude/>
	public enum MaterialShininess {
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
		/// <summary>
		/// Low.
		/// </summary>
		Low = 1,
		/// <summary>
		/// Medium.
		/// </summary>
		Medium = 2,
		/// <summary>
		/// High.
		/// </summary>
		High = 3
	}
}
