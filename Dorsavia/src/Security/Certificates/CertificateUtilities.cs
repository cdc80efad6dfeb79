using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Reflection;

namespace Dorsavia.Security.Certificates
{
    /// <summary>
    /// Offers helper methods for certificate processing.
    /// </summary>
    public sealed class CertificateUtilities
    {
        /// <summary>
        /// Creates a new instance of CertificateUtilities.
        /// </summary>
        private CertificateUtilities()
        {
        }

        /// <summary>
        /// Fetches a certificate from the specified assembly as an embedded resource.
        /// </summary>
        /// <param name="assembly">The assembly returned by System.Reflection.Assembly.GetEntryAssembly(), System.Reflection.Assembly.GetExecutingAssembly(), and such, whichever fits your purpouse.</param>
        /// <param name="resourceName">The resource name of the resource to load as a certificate.</param>
        /// <returns>An <b>X509Certificate2</b> object created from reding the specified embedded resource from the specified assembly.</returns>
        public static X509Certificate2 ReadCertificateFromEmbeddedResource(Assembly assembly, String resourceName)
        {
            // Returns null, rather than throwing, when the resource name is not found in the
            // assembly or the resource has no bytes.
            X509Certificate2 certificate = null;
            
            Stream stm = assembly.GetManifestResourceStream(resourceName);
            if (stm != null)
            {
                byte[] certificateData = Dorsavia.IO.IOUtilities.ReadStreamToByteArray(stm);
                if ((certificateData != null) && (certificateData.Length > 0))
                {
                    // The bytes are handed to X509Certificate2 unchanged. Content that is not a
                    // readable certificate raises a CryptographicException here.
                    certificate = new X509Certificate2(certificateData);
                }
            }

            return certificate;
        }
    }
}
