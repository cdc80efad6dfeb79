/*
 * Bindable, MEF-exported holder for the main window state; the setter raises a change notification
 * on every assignment, even when the value is unchanged.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.Reviewer.Primitives;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Services;

namespace Tekla.Reviewer.ViewModel.Settings
{
  [Export(typeof(MainWindowSettings))]
  public class MainWindowSettings : BindingSource
  {
    private WindowState windowState;

    public WindowState WindowState
    {
      get
      {
        return windowState;
      }
      set
      {
        windowState = value;
        RaisePropertyChanged("WindowState");
      }
    }
  }
}
