/*
 * Loads an advertisement for a slot and turns it into bindable flags that tell the view whether
 * there is nothing to show or which content kind to render. A slot identifier is resolved through
 * the injected advertisement service using the culture of the WPF dispatcher thread, or ready-made
 * data can be passed in instead. Both paths end in UpdateViewModel, which sets the URIs and one
 * flag. The NonShared creation policy gives each importer its own instance.
 */
namespace Tekla.Reviewer.ViewModel.Advertisement
{
  using System;
  using System.ComponentModel.Composition;
  using System.Windows;
  using Network.Services;
  using BIM.Toolkit;

  /// <summary>
  /// Ad images should be in 101x70 resolution. Min 72 DPI
  /// </summary>
  [Export(typeof(AdvertisementViewVM))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public sealed class AdvertisementViewVM : BindingSource
  {
    private bool isEmpty;
    private bool isImage;
    private bool isXaml;
    private bool isHtml;
    private readonly IAdvertisementService advisermentService;

    [ImportingConstructor]
    public AdvertisementViewVM(IAdvertisementService advisermentService)
    {
      this.advisermentService = advisermentService;
    }

    public void SetAdvertisementData(string advertisementSlotIdentifier)
    {
      // Null or empty slot names are rejected before the service is called.
      if (string.IsNullOrEmpty(advertisementSlotIdentifier))
      {
        throw new ArgumentException("advertisementSlotIdentifier cannot be null or empty");
      }

      var advietisementData = new AdvertisementData(advertisementSlotIdentifier,
        this.advisermentService.GetAdvertisementData(advertisementSlotIdentifier,
        Application.Current.Dispatcher.Thread.CurrentCulture));
      this.UpdateViewModel(advietisementData);
    }

    public void SetAdvertisementData(AdvertisementData advertisementData)
    {
      if (advertisementData == null)
      {
        throw new ArgumentException("advertisementData cannot be null");
      }

      this.UpdateViewModel(advertisementData);
    }

    private void UpdateViewModel(AdvertisementData advertisementData)
    {
      // For None content only IsEmpty is set, and the URIs and other flags keep their earlier
      // values.
      if (advertisementData.AdvertisementContentType == AdvertisementContentType.None)
      {
        this.IsEmpty = true;
        return;
      }

      this.AdvertisementUri = advertisementData.AdvertisementUri;
      this.ImageLinkUri = advertisementData.AdvertisementLinkUri;
      this.IsEmpty = false;
      // Only the flag matching the content kind is set to true, and no flag is cleared here.
      switch (advertisementData.AdvertisementContentType)
      {
        case AdvertisementContentType.Html:
          this.IsHtml = true;
          break;
        case AdvertisementContentType.Image:
          this.IsImage = true;
          break;
        case AdvertisementContentType.Xaml:
          this.IsXaml = true;
          break;
      }
    }

    /// <summary>
    /// Unlike the flags, these properties raise no PropertyChanged when they are set.
    /// </summary>
    public Uri AdvertisementUri { get; set; }
    public Uri ImageLinkUri { get; set; }

    public bool IsEmpty
    {
      get
      {
        return this.isEmpty;
      }
      set
      {
        this.isEmpty = value;
        this.RaisePropertyChanged("IsEmpty");
      }
    }
    public bool IsImage
    {
      get
      {
        return this.isImage;
      }
      set
      {
        this.isImage = value;
        this.RaisePropertyChanged("IsImage");
      }
    }
    public bool IsXaml
    {
      get
      {
        return this.isXaml;
      }
      set
      {
        this.isXaml = value;
        this.RaisePropertyChanged("IsXaml");
      }
    }
    public bool IsHtml
    {
      get
      {
        return this.isHtml;
      }
      set
      {
        this.isHtml = value;
        this.RaisePropertyChanged("IsHtml");
      }
    }
  }
}
