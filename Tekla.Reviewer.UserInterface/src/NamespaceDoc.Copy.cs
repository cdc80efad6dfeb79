namespace Tekla.Reviewer.UserInterface
{
    using System;

    /// <summary>
    /// NamespaceDoc class.
    /// </summary>
    [System.Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {
    }
}
