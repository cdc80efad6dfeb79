using System.Windows;

namespace Tekla.Reviewer.Resources
{
    /// <summary>
    /// Localization resource extensions methods for the application class.
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Finds loaded string resource by key.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="key">The key of resource.</param>
        /// <returns>Value of resource or given key if not found.</returns>
        public static string FindStringResource(this Application application, string key)
        {
            // TryFindResource returns null instead of throwing when the key is missing, so an
            // unknown key falls through to the key itself.
            var value = application.TryFindResource(key);

            // A resource found under the key that is not a string, such as a brush, also yields
            // the key, so callers always get readable text.
            if (value == null || !(value is string))
            {
                return key;
            }
            return value as string;
        }
    }
}
