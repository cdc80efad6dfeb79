/*
 * Turns an IssueState into its localized display text for one-way bindings.
 * ConvertIssueStateToBrush and ConvertIssueStateToImage recognise these same texts.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Data;

  using Tekla.Reviewer.Primitives;
  using Tekla.Reviewer.Resources;

  [ValueConversion(typeof(IssueState), typeof(string))]
  [Export(typeof(ConvertIssueStateToString))]
  public class ConvertIssueStateToString : IValueConverter
  {
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only a boxed IssueState passes this check. Null or other types fall through to the null
      // return.
      if (value is IssueState)
      {
        var state = (IssueState)value;
        switch (state)
        {
          case IssueState.New:
            return Application.Current.FindStringResource("Common.New");
          case IssueState.Pending:
            return Application.Current.FindStringResource("Common.Pending");
          case IssueState.Assigned:
            return Application.Current.FindStringResource("Common.Assigned");
          case IssueState.Critical:
            return Application.Current.FindStringResource("Common.Critical");
          // Closed is shown with the Resolved text rather than a Closed resource, and the brush
          // and image converters rely on that pairing.
          case IssueState.Closed:
            return Application.Current.FindStringResource("Common.Resolved");
          case IssueState.Ignored:
            return Application.Current.FindStringResource("Common.Ignored");
        }
      }

      // Unexpected input    
      return null;
    }

		/// <summary>
		/// Throws NotSupportedException, so text cannot be turned back into a state here.
		/// </summary>
		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
			throw new NotSupportedException();
    }
  }
}
