/*
 * Issue view control with no members of its own; the static constructor applies the IssueView
 * theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tekla.Reviewer.UserInterface.Issues
{
   /// <summary>
   /// A view of issue.
   /// </summary>
   public class IssueView : Control
   {
      static IssueView()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof (IssueView), new FrameworkPropertyMetadata(typeof (IssueView)));
      }
   }
}
