namespace Tekla.ModelSharingFoundation.Data.Analysis
{
    /// <summary>
    /// This namespace provides analysis types that are used to return 
    /// analysis informaiton about entities. Currently, the only usage 
    /// for this namespace is the objects returned by the methods in 
    /// <see cref="IAnalysisOperations"/>.
    /// </summary>
    /// <exclude></exclude>
    class NamespaceDoc
    {
    }
}
