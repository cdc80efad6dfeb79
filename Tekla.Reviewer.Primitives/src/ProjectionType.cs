namespace Tekla.Reviewer.Primitives
{
	/// <summary>
	/// Represents a projection type.
	/// </summary>
	public enum ProjectionType
	{
		/// <summary>
		/// Orthogonal project type.
		/// </summary>
		Orthogonal,

		/// <summary>
		/// Perspective project type.
		/// </summary>
		Perspective
	}
}
