using System;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    /// This class is used only for namespace documentation.
    /// </summary>
#pragma warning disable 618
    [Obsolete("This class is used only for namespace documentation.", true)]
#pragma warning restore 618
    class NamespaceDoc
    {
    }
}
