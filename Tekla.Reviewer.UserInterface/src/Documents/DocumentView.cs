using System.Windows;
using System.Windows.Controls;

namespace Tekla.Reviewer.UserInterface.Documents
{
  /// <summary>
  /// Represent a control to display document.
  /// </summary>
  public class DocumentView : Control
  {
    /// <summary>
    /// Static constructor that overrides the default style key property.
    /// </summary>
    static DocumentView()
    {
      // Makes the control pick up the default style keyed by its own type instead of the base
      // Control style.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(DocumentView),
        new FrameworkPropertyMetadata(typeof(DocumentView)));
    }
  }
}
