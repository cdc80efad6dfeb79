using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Dorsavia.Diagnostics;

namespace Dorsavia.Security
{
    /// <summary>
    /// Offers utility for creating and verifying digital signatures, utilizing signer certificates.
    /// </summary>
    public sealed class Signature
    {
        /// <summary>
        /// A constant string for RSA signature algorithm suite with SHA-1 cryptographic hash.
        /// </summary>
        public const String SignatureAlgorithmSha1WithRsa = "SHA1withRSA";
        /// <summary>
        /// A constant string for the default signature algorithm suite.
        /// </summary>
        public const String SignatureAlgorithmDefault = Signature.SignatureAlgorithmSha1WithRsa;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        private Signature()
        {
        }

        /// <summary>
        /// Check whether the signature is valid. This means that there exist a private key corresponding the public key of the provided signer certificate, which was used to sign the provided signedData yielding the provided signature. </p><p>If the provided certificate is <code>null</code>, or algorithm is <code>null</code> or is not supported, or the provided data is <code>null</code>, this method returns <code>false</code>.
        /// </summary>
        /// <param name="signerCertificate">Certificate of the signing party.</param>
        /// <param name="signedData">The data on which the signer has supposedly created a signature.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="algorithm">The signature algorithm that was used to create the signature.</param>
        /// <returns>True, if the signature is valid. False, if the signature is invalid, which means that there does not exist a private key corresponding the public key of the provided signer certificate which could have been used to sign the provided signedData yielding the provided signature.</returns>
        public static Boolean VerifySignature(X509Certificate2 signerCertificate, String signedData, String signature, String algorithm)
        {
            Boolean result = false;

            // Null data or a null signature returns false without logging. Only a base64 decoding
            // failure is logged.
            if ((signedData == null) || (signature == null))
            {
                return result;
            }
            // The text is hashed as UTF-8 bytes, so the signer must have signed the UTF-8 encoding
            // of exactly the same characters.
            byte[] signedDataBin = Encoding.UTF8.GetBytes(signedData);
            byte[] signatureBin = null;
            try
            {
                // FromBase64String throws FormatException on malformed input. The catch below logs
                // it as a warning and returns false instead of rethrowing.
                signatureBin = Convert.FromBase64String(signature);
                result = Signature.VerifySignature(signerCertificate, signedDataBin, signatureBin, algorithm);
            }
            catch (FormatException e)
            {
                Logger.Instance.AddEntry(new LogEntry(
                            global::Dorsavia.Diagnostics.EventType.Warning,
                            3,
                            "Signature.VerifySignature failed to verify signature because the signature doesn't appear to be properly base64 encoded",
                            e
                        ));
            }

            return result;
        }

        /// <summary>
        /// Check whether the signature is valid. This means that there exist a private key corresponding the public key of the provided signer certificate, which was used to sign the provided signedData yielding the provided signature. </p><p>If the provided certificate is <code>null</code>, or algorithm is <code>null</code> or is not supported, or the provided data is <code>null</code>, this method returns <code>false</code>.
        /// </summary>
        /// <param name="signerCertificate">Certificate of the signing party.</param>
        /// <param name="signedData">The data on which the signer has supposedly created a signature.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="algorithm">The signature algorithm that was used to create the signature.</param>
        /// <returns>True, if the signature is valid, otherwise false.</returns>
        public static Boolean VerifySignature(X509Certificate2 signerCertificate, byte[] signedData, byte[] signature, String algorithm)
        {
            Boolean result = false;

            // Only the exact, case-sensitive name "SHA1withRSA" is accepted. Any other algorithm,
            // including null, returns false without checking the signature.
            if ((signerCertificate != null) && (signedData != null) && (signature != null) && Signature.SignatureAlgorithmSha1WithRsa.Equals(algorithm, StringComparison.Ordinal))
            {
                AsymmetricAlgorithm rsaKey = signerCertificate.PublicKey.Key;
                // This checks a PKCS #1 v1.5 RSA signature over the SHA-1 hash of the data. The
                // hash name set on the deformatter must match the hash computed below.
                RSAPKCS1SignatureDeformatter rsaD = new RSAPKCS1SignatureDeformatter(rsaKey);
                rsaD.SetHashAlgorithm("SHA1");

                SHA1 mySHA1 = new SHA1Managed();
                byte[] hash = mySHA1.ComputeHash(signedData);
                result = rsaD.VerifySignature(hash, signature);
            }
            return result;
        }
    }
}
