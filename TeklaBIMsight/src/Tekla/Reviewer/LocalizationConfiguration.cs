using System;
using System.Configuration;
using System.Windows;

using Tekla;
using Tekla.Reviewer.Resources;

using Settings = Tekla.Reviewer.UserInterface.Properties.Settings;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Configurations that are specific for the localization Framework of TeklaBIMsight.
    /// </summary>
    public class LocalizationConfiguration
    {
        /// <summary>
        /// This is the name of the config file key for the config file which can be set
        /// to True to enable localization testing.
        /// </summary>
        private const string LocalizationTestConfigEntry = "LocalizationTesting";
        
        /// <summary>
        /// This is the value needed to enable localization testing.
        /// </summary>
        private const string TestingIsOn = "True";

        /// <summary>
        /// Sets the localization resource dictionaries.
        /// Needs to be set before any Windows are instantiated. Therefore the midst of App.OnStartUp.
        /// </summary>
        public static void SetLocalizationResouceDictionary()
        {
            try
            {
                string menuOptionsTesting = ConfigurationManager.AppSettings[LocalizationTestConfigEntry];
                // Matching ignores case, so "true" or "TRUE" also enables testing.
                if (string.Equals(menuOptionsTesting, TestingIsOn, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Testing locales are registered before the localized resources are added
                    // below.
                    LocalizationExtensions.SetSupportedLocalesWithTesting(Application.Current.Resources);
                }
                LocalizationExtensions.AddLocalizedResources(Application.Current.Resources, Settings.Default.LanguageLocaleCode, "en-US");
            }
            catch ( Exception e )
            {
                // Any exception in this block skips all later steps and appears only in debug
                // output, and startup continues.
                DebugOutput.WriteLine("ApplicationSettings",
                    string.Format("Cannot parse value for '{0}' from configuration file: {1}", LocalizationTestConfigEntry, e));
            }
        }
    }
}
