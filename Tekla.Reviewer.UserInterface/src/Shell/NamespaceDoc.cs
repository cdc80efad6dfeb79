using System;

namespace Tekla.Reviewer.UserInterface.Shell
{
    /// <summary>
    /// An error-level Obsolete turns any use of this type into a compile error.
    /// </summary>
    [ObsoleteAttribute("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {
        // This class is used only for namespace documentation.
    }
}
