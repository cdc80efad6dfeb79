using System;
using System.Configuration;
using System.ServiceModel.Configuration;

namespace Dorsavia.Utilities
{
    /// <summary>
    /// Static helpers only. The private constructor prevents instances.
    /// </summary>
    public sealed class ConfigurationUtilities
    {
        private ConfigurationUtilities()
        {
        }

        /// <summary>
        /// Returns the string value of the application setting identified by the given key, or null.
        /// </summary>
        /// <param name="key">The application setting key.</param>
        /// <returns>The string value of the setting, or null.</returns>
        public static string GetApplicationSettingString(string key)
        {
            string ret = null;
            SettingElement settingElement = GetApplicationSetting(key);
            if (settingElement != null)
            {
                // Returns the inner text of the setting's XML value, so any markup inside the
                // value is flattened to its text.
                ret = settingElement.Value.ValueXml.InnerText;
            }
            return ret;
        }

        /// <summary>
        /// Returns the <see cref="SettingElement"/> object for the application setting identified by the given key, or null.
        /// </summary>
        /// <param name="key">The application setting key.</param>
        /// <returns>The <see cref="SettingElement"/>, or null.</returns>
        public static SettingElement GetApplicationSetting(string key)
        {
            SettingElement ret = null;
            // Reads the executable's own configuration file at the machine level, not any per-user
            // file.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config != null)
            {
                ConfigurationSectionGroup sectionGroup = config.SectionGroups["applicationSettings"];
                if (sectionGroup != null)
                {
                    // Each ClientSettingsSection in the group is searched in order, and the loop
                    // stops at the first section that contains the key.
                    foreach (ConfigurationSection section in sectionGroup.Sections)
                    {
                        ClientSettingsSection clientSettingsSection = section as ClientSettingsSection;
                        if (clientSettingsSection != null)
                        {
                            ret = clientSettingsSection.Settings.Get(key);
                            if (ret != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Return the address of the endpoint of the wcf service proxy identified by the given contract name, found in the application's
        /// web.config or app.config file. If the endpoint or client configuration can not be found, returns null.
        /// </summary>
        /// <param name="contractName">The fully qualified name of the web service contract.</param>
        /// <returns>The address of the endpoint of the proxy, or null.</returns>
        public static Uri ReadEndpointAddress(string contractName)
        {
            Uri ret = null;
            ClientSection wsSection = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            if (wsSection != null)
            {
                // The first endpoint whose contract matches wins. The comparison is an exact,
                // case-sensitive string match.
                foreach (ChannelEndpointElement endpointElement in wsSection.Endpoints)
                {
                    if (contractName == endpointElement.Contract)
                    {
                        ret = endpointElement.Address;
                        break;
                    }
                }
            }
            return ret;
        }
    }
}
