/*
 * Mirrors the server availability reported by IServerStatus into a bindable IsOnline flag. The
 * flag is read once when imports are satisfied and then follows ServerAvailabilityChanged, and
 * PropertyChanged is raised only when the value actually changes.
 */
using System.ComponentModel.Composition;
using Tekla.BIM.Toolkit;
using Tekla.Network.Services;

namespace Tekla.Reviewer.ViewModel.Online
{
  [Export(typeof(Connectivity))]
  public sealed class Connectivity : BindingSource, IPartImportsSatisfiedNotification
  {
    #region Private Fields

    private bool _online;

    #endregion

    #region IPartImportsSatisfiedNotification Members

    public void OnImportsSatisfied()
    {
      IsOnline = ServerStatus.IsServerAvailable;
      ServerStatus.ServerAvailabilityChanged += (s, e) => IsOnline = e.IsAvailable;
    }

    #endregion

    #region Public Properties

    public bool IsOnline
    {
      get { return _online; }
      private set
      {
        if (_online != value)
        {
          _online = value;
          RaisePropertyChanged("IsOnline");
        }
      }
    }

    #endregion

    #region Import Properties

    [Import(typeof(IServerStatus))]
    public IServerStatus ServerStatus { private get; set; }

    #endregion
  }
}
