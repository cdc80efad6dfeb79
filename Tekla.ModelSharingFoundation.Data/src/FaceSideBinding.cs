namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// Defines the possible sided nesses of <see cref="Face.Sidedness">Face</see>s.
	/// </summary>
	/// <exclude/>
	public enum FaceSideBinding {
		/// <summary>
		/// The faces are single-sided.
		/// </summary>
		SingleSided = 0,
		/// <summary>
		/// The faces are double-sided.
		/// </summary>
		DoubleSided = 1,
		/// <summary>
		/// The faces are single-sided so that only their front sides.
		/// </summary>
		FrontFace = 2,
		/// <summary>
		/// The faces are single-sided so that only their back sides. 
		/// </summary>
		BackFace = 3
	}
}
