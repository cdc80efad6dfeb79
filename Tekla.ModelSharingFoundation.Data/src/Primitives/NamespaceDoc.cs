namespace Tekla.ModelSharingFoundation.Data.Primitives
{
    /// <summary>
    /// Empty; the namespace is imported by the interop and 3D libraries.
    /// </summary>
    class NamespaceDoc
    {
    }
}
