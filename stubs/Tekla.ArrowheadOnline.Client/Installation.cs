// Stand-in for the installation part of the Tekla online service client: activation is a licence
// server call, so it is always refused and the installation is never activated; the evaluation
// data is kept in HKCU\<CurrentUserRegistryKey>\ActivationRequiredData; no update is found.
using System;
using Dorsavia.Patterns;
using Dorsavia.ServerInterface.Command;
using Dorsavia.Utilities.Security;
using Microsoft.Win32;
using Tekla.ArrowheadOnline.Client.Commands;

namespace Tekla.ArrowheadOnline.Client
{
    public static class Installation
    {
        private const string ActivationRequiredDataValue = "ActivationRequiredData";

        /// <summary>
        /// The answer of the update service when no installer is offered.
        /// </summary>
        private const string NoInstaller = "NoCurrentInstallerSelected";

        public static bool Activated
        {
            get { return false; }
        }

        /// <summary>
        /// Throws when the registry key is not configured, so the evaluation data cannot be read.
        /// </summary>
        public static string ActivationRequiredData
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
                {
                    return key == null ? null : key.GetValue(ActivationRequiredDataValue) as string;
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
                {
                    key.SetValue(ActivationRequiredDataValue, value);
                }
            }
        }

        private static string RegistryKeyName
        {
            get
            {
                if (string.IsNullOrEmpty(ClientConfiguration.CurrentUserRegistryKey))
                {
                    throw new InvalidOperationException("ClientConfiguration.CurrentUserRegistryKey is not set.");
                }
                return ClientConfiguration.CurrentUserRegistryKey;
            }
        }

        public static Response Activate()
        {
            return new Response(Response.StatusCodeSuccessOk,
                new ActivateResult(ActivateResult.ResultCodeActivationKeyVerificationError, Offline.Message, null));
        }

        public static string ComputeInstallationId()
        {
            return Convert.ToBase64String(HashUtilities.CreateHashBytes(Environment.MachineName));
        }

        public static Response FetchLatestAvailableClientVersion()
        {
            return new Response(Response.StatusCodeSuccessOk, new FetchLatestAvailableClientVersionResult(OperationResult.ResultCodeSuccess) { LatestVersion = NoInstaller });
        }
    }
}
