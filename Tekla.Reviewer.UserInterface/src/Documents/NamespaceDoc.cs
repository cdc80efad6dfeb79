using System;

namespace Tekla.Reviewer.UserInterface.Documents
{
  /// <summary>
  /// Class that is used only for documentation purpose.
  /// </summary>
  [Obsolete("This class is used only for namespace documentation.", true)]
  class NamespaceDoc
  {
  }
}
