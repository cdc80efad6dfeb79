/*
 * Holds namespace documentation only, and any reference to it fails compilation.
 */
using System;

namespace Tekla.Reviewer.ViewModel.Issues
{
    [Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {
    }
}
