namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;

    /// <summary>
    /// Class for namespace documentation.
    /// </summary>
    [Obsolete("This class is used only for namespace documentation.", true)]
    internal class NamespaceDoc
    {
    }
}
