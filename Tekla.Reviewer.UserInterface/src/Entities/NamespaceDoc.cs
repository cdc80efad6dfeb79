using System;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.Reviewer.UserInterface.Entities
{
    /// <summary>
    /// Namespace documentation.
    /// </summary>
    [Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {

    }
}
