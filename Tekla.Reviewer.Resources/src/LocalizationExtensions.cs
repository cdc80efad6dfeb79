using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;

namespace Tekla.Reviewer.Resources
{
    /// <summary>
    /// Localization resource extensions methods for the ResourceDictionary class.
    /// </summary>
    public static class LocalizationExtensions
    {
        private static string[] supportedLocales = new[]
        {
            "en-US",
            "de-DE",
            "es-ES",
            "fr-FR",
            "it-IT",
            "ja-JP",
            "ko-KR",
            "nl-NL",
            "ru-RU",
            "zh-Hans",
            "zh-Hant",
        };

        private static string[] testingLocales = new[]
        {
            "test-Keys",
            "test-Longs",
            "test-Shorts",
        };

        /// <summary>
        /// Adds locale's resources to application resource dictionary.
        /// </summary>
        /// <param name="resources">Application resource dictionary.</param>
        /// <param name="locale">The locale type, e.g. en-US.</param>
        /// <param name="defaultLocale">The default locale type, e.g. en-US.</param>
        public static void AddLocalizedResources(this ResourceDictionary resources, string locale, string defaultLocale = null)
        {
            if (resources != null && LocalizationExtensions.supportedLocales != null && locale != null && locale.Length >= 2)
            {
                // An exact match wins; otherwise the first two letters are compared ignoring case,
                // so "de-AT" picks "de-DE" and "zh-HK" picks "zh-Hans", the first listed.
                var matchingLocale = LocalizationExtensions.supportedLocales.FirstOrDefault(i => i == locale)
                                     ?? LocalizationExtensions.supportedLocales.FirstOrDefault(
                                         i => i.StartsWith(locale.Substring(0, 2), StringComparison.InvariantCultureIgnoreCase));

                // Nothing is merged when the match equals the default locale, whose resources are
                // expected to be loaded already; no match at all adds nothing either.
                if (matchingLocale != null && matchingLocale != defaultLocale)
                {
                    Uri uri;

                    // Testing locales live in a separate folder of the resource assembly; the
                    // prefix check is case-sensitive.
                    if (matchingLocale.StartsWith("test-"))
                    {
                        uri = new Uri(string.Format("pack://application:,,,/Reviewer.Resources;component/TestLocales/{0}.xaml", matchingLocale), UriKind.Absolute);
                    }
                    else
                    {
                        uri = new Uri(string.Format("pack://application:,,,/Reviewer.Resources;component/Locales/{0}.xaml", matchingLocale), UriKind.Absolute);
                    }

                    // Each call appends another dictionary, and later merged dictionaries win on
                    // duplicate keys.
                    resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
                }
            }
        }

        /// <summary>
        /// Gets the localization supported locales.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <returns>A string enumerable collection of supported locales.</returns>
        public static IEnumerable<string> GetSupportedLocales(this ResourceDictionary resources)
        {
            return LocalizationExtensions.supportedLocales;
        }

        /// <summary>
        /// Sets the supported locales with added testing locales.
        /// </summary>
        /// <param name="resources">The resources.</param>
        public static void SetSupportedLocalesWithTesting(this ResourceDictionary resources)
        {
            // Each call appends the testing locales again, so repeated calls create duplicates;
            // the list is static and shared by every caller.
            LocalizationExtensions.supportedLocales = LocalizationExtensions.supportedLocales.Concat(
                LocalizationExtensions.testingLocales).ToArray();
        }
    }
}
