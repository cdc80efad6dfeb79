/*
 * Empty internal class with no members or behavior.
 */
namespace Tekla.BIM.Toolkit {
	internal class NamespaceDoc {
	}
}
