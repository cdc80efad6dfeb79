/*
 * Gives a dialog a command that postpones, through the injected advertisement service, the
 * advertisement named by AdvertisementUri.
 */
namespace Tekla.Reviewer.ViewModel.Advertisement
{
  using System;
  using System.ComponentModel.Composition;

  using Tekla.BIM.Toolkit;
  using Tekla.Network.Services;
  using Tekla.WPF.Commands;

  [Export(typeof(AdvertisementDialogVM))]
  public sealed class AdvertisementDialogVM : BindingSource
  {
    [ImportingConstructor]
    public AdvertisementDialogVM(IAdvertisementService advertisementService)
    {
      // AdvertisementUri is read when the command runs, so it may be set after construction.
      this.NotNowCommand = new RelayCommand(_ => advertisementService.PostponeAdvertisement(this.AdvertisementUri));
    }

    public System.Windows.Input.ICommand NotNowCommand { get; set; }
    public Uri AdvertisementUri { get; set; }
  }
}
