/*
 * Bindable application settings exported through MEF: a language code, whose choices come from the
 * locales in the application's resources, and a highlight switch that starts on.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
  [Export(typeof(ApplicationSettings))]
  public class ApplicationSettings : BindingSource
  {
    private string languageLocaleCode;
    private bool enableHighlight;

    public ApplicationSettings()
    {
      this.EnableHighlight = true;
    }

    public IEnumerable<string> LanguageLocaleCodeOptions
    {
      get
      {
        // Reads the current application's resources on every get.
        return LocalizationExtensions.GetSupportedLocales(System.Windows.Application.Current.Resources);
      }
    }

    public string LanguageLocaleCode
    {
      get
      {
        return this.languageLocaleCode;
      }
      set
      {
        // Setters return early on equal values, so no change notification fires; object.Equals
        // also treats two nulls as equal.
        if (object.Equals(value, this.languageLocaleCode)) return;
        this.languageLocaleCode = value;
        this.RaisePropertyChanged("LanguageLocaleCode");
      }
    }

    public bool EnableHighlight
    {
      get
      {
        return this.enableHighlight;
      }
      set
      {
        if (value == this.enableHighlight) return;
        this.enableHighlight = value;
        this.RaisePropertyChanged("EnableHighlight");
      }
    }
  }
}
