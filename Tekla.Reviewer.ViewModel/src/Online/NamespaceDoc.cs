namespace Tekla.Reviewer.ViewModel.Online
{
    using System;


    /// <summary>
    /// The NamespaceDoc class is used to create namespace documentation
    /// using SandCastle. Namespace documentation is added in the
    /// NamespaceDoc.xml file, and the NamespaceDoc class just provides
    /// the name or identifier of the namespace.
    /// </summary>
    [System.Obsolete("This class is used only for namespace documentation.", true)]
    internal class NamespaceDoc
    {
    }



}
