/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace Tekla.ModelSharingFoundation.Data
{
    class NamespaceDoc
    {
    }
}
