namespace Tekla.Reviewer.Primitives
{
	using System.Xml.Serialization;

	/// <summary>
	/// Provides a mechanism for searching data that is result of
	/// <see cref="ISearchable.GetSearchableItems()"/> method.
	/// </summary>
	public sealed class BelongsToModelSearchTerm : IdSetSearchTerm
	{
	}
}
