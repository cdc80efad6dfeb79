namespace Tekla.Reviewer.ViewModel
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Name, version and addresses of the product. The version and build configuration are those
    /// of the running application.
    /// </summary>
    public static class ProductInfo
    {
        public const string ProductName = "Tekla BIMsight";

        /// <summary>
        /// Address of the online service (help centre, links, feeds): the appSettings key
        /// "BaseUri", else this machine.
        /// </summary>
        public static readonly Uri BaseUri = new Uri(ConfigurationManager.AppSettings["BaseUri"] ?? "http://localhost/");

        public const string UserAppDataRegistryKeyName = @"SOFTWARE\Tekla\Tekla BIMsight";

        private static Assembly Application
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(ProductInfo).Assembly; }
        }

        public static Version Version
        {
            get { return Application.GetName().Version; }
        }

        public static string Configuration
        {
            get
            {
                var attribute = (AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(Application, typeof(AssemblyConfigurationAttribute));
                return attribute != null ? attribute.Configuration : string.Empty;
            }
        }

        /// <summary>
        /// The help page shipped beside the application, shown when the help centre is out of reach.
        /// </summary>
        public static string OfflineHelpPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.Location), "Help", "Offline.html"); }
        }
    }
}
