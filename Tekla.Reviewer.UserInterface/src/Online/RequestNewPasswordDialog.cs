/*
 * A window styled by a default style keyed to its own type, which links itself to a
 * DialogViewModel data context. Validation errors raised inside the window are passed to the view
 * model, and the view model's RequestClose event closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface.Online
{
  public class RequestNewPasswordDialog : Window
  {
    static RequestNewPasswordDialog()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(RequestNewPasswordDialog), 
        new FrameworkPropertyMetadata(typeof(RequestNewPasswordDialog)));
    }
    
    public RequestNewPasswordDialog()
    {
      DataContextChanged += OnDataContextChanged;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // The data context is read only after the template is applied. If the context is not a
      // DialogViewModel, close requests are not handled.
      var context = DataContext as DialogViewModel;
      if (context != null)
      {
        context.RequestClose += (s, e) => this.Close();
      }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var context = e.NewValue as DialogViewModel;
      if (context != null)
      {
        // Validation.ErrorEvent bubbles up from bound controls inside the window, so each such
        // error reaches the view model's handler.
        AddHandler(System.Windows.Controls.Validation.ErrorEvent, new RoutedEventHandler(context.OnValidationError));
      }
    }
  }
}
