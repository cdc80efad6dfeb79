/*
 * Maps an issue state to a fixed brush colour, accepting either the IssueState value itself or its
 * localized display text. Both paths give the same colour per state. Any other input, or an
 * unmatched state or text, gives null.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media;

  using Tekla.Reviewer.Primitives;
  using Tekla.Reviewer.Resources;

  [ValueConversion(typeof(IssueState), typeof(Brush))]
  [Export(typeof(ConvertIssueStateToBrush))]
  public class ConvertIssueStateToBrush : IValueConverter
  {
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      // The as-cast to a nullable enum succeeds for a boxed IssueState and gives null for anything
      // else, including null and strings.
      var issueState = value as IssueState?;
      if (issueState != null)
      {
        var state = issueState.Value;
        switch (state)
        {
          case IssueState.New:
            return Brushes.Yellow;
          case IssueState.Pending:
            return Brushes.Orange;
          case IssueState.Assigned:
            return Brushes.Blue;
          case IssueState.Critical:
            return Brushes.Red;
          case IssueState.Closed:
            return Brushes.Green;
          case IssueState.Ignored:
            return Brushes.Gray;
        }
      }

      // Text is compared with the currently loaded resource strings, so it must match exactly, for
      // example what ConvertIssueStateToString produces.
      var status = value as string;
      if (status != null)
      {
        if (status == Application.Current.FindStringResource("Common.New"))
        {
          return Brushes.Yellow;
        }

        if (status == Application.Current.FindStringResource("Common.Pending"))
        {
          return Brushes.Orange;
        }

        if (status == Application.Current.FindStringResource("Common.Assigned"))
        {
          return Brushes.Blue;
        }

        if (status == Application.Current.FindStringResource("Common.Critical"))
        {
          return Brushes.Red;
        }

        // Closed issues display as Resolved, so the Resolved text maps to the same green as
        // IssueState.Closed.
        if (status == Application.Current.FindStringResource("Common.Resolved"))
        {
          return Brushes.Green;
        }

        if (status == Application.Current.FindStringResource("Common.Ignored"))
        {
          return Brushes.Gray;
        }
      }
      
      return null;
    }

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
			throw new NotSupportedException();
    }
  }
}
