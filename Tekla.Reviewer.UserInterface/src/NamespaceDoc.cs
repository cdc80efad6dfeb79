namespace Tekla.Reviewer.UserInterface
{
    using System;

    /// <summary>
    ///     The namespace doc.
    /// </summary>
    [Obsolete("This class is used only for namespace documentation.", true)]
    internal class NamespaceDoc
    {
    }
}
