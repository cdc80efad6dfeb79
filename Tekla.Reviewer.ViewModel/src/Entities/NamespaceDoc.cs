/*
 * Declares an empty placeholder class, and any reference to it fails compilation.
 */
#region Using directives

using System;

#endregion

namespace Tekla.Reviewer.ViewModel.Entities
{
    [Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    { }
}
