using System;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Class <c>NamespaceDoc</c> documents the namespace.
    /// </summary>
    [Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {

    }
}
