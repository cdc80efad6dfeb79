/*
 * Picks a conflict-mark image for an issue state, mapping the same states and texts as
 * ConvertIssueStateToBrush. Input may be an IssueState or its localized display text. Each match
 * converts the stored image resource to a BitmapSource through ToBitmapSource.
 */
namespace Tekla.Reviewer.UserInterface.Converters
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media.Imaging;

  using Tekla.Reviewer.Primitives;
  using Tekla.Reviewer.Resources;
  using Tekla.Reviewer.UserInterface.Properties;
  using Tekla.WPF.Shell;

  [Export(typeof(ConvertIssueStateToImage))]
  [ValueConversion(typeof(IssueState), typeof(BitmapSource))]
  public class ConvertIssueStateToImage : IValueConverter
  {
    public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
    {
      // A nullable as-cast yields a value only for a boxed IssueState. Strings and null skip the
      // switch and go to the text checks.
      var issueState = value as IssueState?;
      if (issueState != null)
      {
        var state = issueState.Value;
        switch (state)
        {
          case IssueState.New:
            return Resources.ConflictMarkYellow.ToBitmapSource();
          case IssueState.Pending:
            return Resources.ConflictMarkOrange.ToBitmapSource();
          case IssueState.Assigned:
            return Resources.ConflictMarkBlue.ToBitmapSource();
          case IssueState.Critical:
            return Resources.ConflictMarkRed.ToBitmapSource();
          case IssueState.Closed:
            return Resources.ConflictMarkGreen.ToBitmapSource();
          case IssueState.Ignored:
            return Resources.ConflictMarkGray.ToBitmapSource();
        }
      }

      // Text must exactly equal the currently loaded resource strings, as produced by
      // ConvertIssueStateToString. The Resolved text stands for IssueState.Closed.
      var status = value as string;
      if (status != null)
      {
        if (status == Application.Current.FindStringResource("Common.New"))
        {
          return Resources.ConflictMarkYellow.ToBitmapSource();
        }

        if (status == Application.Current.FindStringResource("Common.Pending"))
        {
          return Resources.ConflictMarkOrange.ToBitmapSource();
        }

        if (status == Application.Current.FindStringResource("Common.Assigned"))
        {
          return Resources.ConflictMarkBlue.ToBitmapSource();
        }

        if (status == Application.Current.FindStringResource("Common.Critical"))
        {
          return Resources.ConflictMarkRed.ToBitmapSource();
        }

        if (status == Application.Current.FindStringResource("Common.Resolved"))
        {
          return Resources.ConflictMarkGreen.ToBitmapSource();
        }

        if (status == Application.Current.FindStringResource("Common.Ignored"))
        {
          return Resources.ConflictMarkGray.ToBitmapSource();
        }
      }
      
      // Reached for null, non-matching text, other types, or an IssueState outside the six handled
      // cases, so the binding shows no image.
      return null;
    }

    /// <summary>
    /// Throws NotImplementedException, so bindings must stay one way.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
