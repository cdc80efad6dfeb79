/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace Tekla.BIM.Formatting
{
	class NamespaceDoc
	{
		public NamespaceDoc()
		{
		}
	}
}
