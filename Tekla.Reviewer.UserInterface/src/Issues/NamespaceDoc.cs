using System;

namespace Tekla.Reviewer.UserInterface.Issues
{
   /// <summary>
   /// This namespace defines a Issue widgets and issue related everything.
   /// </summary>
   [Obsolete("This class is used only for namespace documentation.", true)]
   internal class NamespaceDoc
   {
   }
}
