using System;

namespace Tekla.Reviewer.ViewModel.Documents
{
    /// <summary>
    /// The API documentation for the Reviewer.ViewModel.Documents namespace.
    /// </summary>
    /// <include file='..\..\..\Docs\Reviewer\Components\ViewModel\Docs\NamespaceDoc.xml' path='Reviewer.Docs/NamespaceDoc/*'/>
    [Obsolete("This class is used only for namespace documentation.", true)]
    internal class NamespaceDoc
    {
    }
}
