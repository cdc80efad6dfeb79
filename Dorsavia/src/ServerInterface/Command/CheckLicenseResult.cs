using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Dorsavia.Types;
using Dorsavia.Patterns;
using Dorsavia.ObjectModel;
using Dorsavia.Security;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A result of checking a license.
    /// </summary>
    [SerializableClass]
    public class CheckLicenseResult : OperationResult
    {
        /// <summary>
        /// A constant result code string for failure to create license key.
        /// </summary>
        public const String ResultCodeFailedToCreatedLicenseKey = "FailedToCreatedLicenseKey";
        /// <summary>
        /// A constant result code string for expired license.
        /// </summary>
        public const String ResultCodeExpired = "Expired";
        /// <summary>
        /// A constant result code string for no license found.
        /// </summary>
        public const String ResultCodeNoLicenseFound = "NoLicenseFound";

        /// <summary>
        /// The license signature.
        /// </summary>
        [SerializableField("key", 256)]
        private String _key;
        /// <summary>
        /// A duration, in milliseconds, for which the signature is valid after the time when it was generated.
        /// </summary>
        [SerializableField("expiresIn")]
        private Int64? _expiresIn;
        /// <summary>
        /// The time when the signature was generated.
        /// </summary>
        [SerializableField("checked")]
        private DateTime? _checked;
        /// <summary>
        /// A time offset in milliseconds at the server time when the signature was generated.
        /// </summary>
        [SerializableField("offsetMs")]
        private Int64? _offsetMs;
        /// <summary>
        /// The license, related to the license ID of the request.
        /// </summary>
        [SerializableField("license", SerializableFieldRelation.ManyToOne)]
        private readonly IList<License> _license = new List<License>(1);

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public CheckLicenseResult()
        {
        }

        /// <summary>
        /// The { License}, or {@code null}, if the result does not have a license.
        /// </summary>
        public License License
        {
            // Backed by a list of at most one element for the serializer. The getter returns null
            // when that list is empty.
            get
            {
                License result = null;
                if (_license.Count > 0)
                {
                    result = _license[0];
                }
                return result;
            }

            set {
                // Assigning null empties the list and does not store a null element.
                _license.Clear();
                if (value != null)
                {
                    _license.Add(value);
                }
            }
        }

        /// <summary>
        /// The license signature.
        /// </summary>
        public String Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// A duration, in milliseconds, for which the signature is valid after the time when it was generated.
        /// </summary>
        public Int64? ExpiresIn
        {
            get { return _expiresIn; }
            set { _expiresIn = value; }
        }

        /// <summary>
        /// The time when the signature was generated.
        /// </summary>
        public DateTime? Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// A time offset in milliseconds at the server time when the signature was generated.
        /// </summary>
        public Int64? OffsetMs
        {
            get { return _offsetMs; }
            set { _offsetMs = value; }
        }


        /// <summary>
        /// Checks validity of a license represented by a list of {@code CheckLicenseResult}s.
        /// </summary>
        /// <param name="licensedItemId">Licensed item ID of the license to check.</param>
        /// <param name="checkLicenseResults">The list to check.</param>
        /// <param name="installationId">The installation ID.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>Checked { LicenseValidity} of the license.</returns>
        public static LicenseValidity CheckLicenseValidity(Guid licensedItemId, IList<CheckLicenseResult> checkLicenseResults, String installationId, X509Certificate2 licenseSignerCertificate)
        {
            // Several results for one licensed item are combined by keeping the highest status in
            // the numeric order of LicenseValidity.Status, so Valid beats Expired, which beats
            // NotFound. A null or empty list gives NotFound, while a list holding only null
            // entries leaves Unknown.
            LicenseValidity licenseValidity = new LicenseValidity(LicenseValidity.Status.Unknown);
            if ((checkLicenseResults != null) && (checkLicenseResults.Count > 0))
            {
                foreach (CheckLicenseResult checkLicenseResult in checkLicenseResults)
                {
                    if (checkLicenseResult != null)
                    {
                        LicenseValidity checkValidity = checkLicenseResult.CheckLicenseValidity(licensedItemId, installationId, licenseSignerCertificate);
                        // Strict greater-than keeps the first result among equal statuses, so that
                        // result's Expires value is the one returned.
                        if (checkValidity.CheckedStatus > licenseValidity.CheckedStatus)
                        {
                            licenseValidity = checkValidity;
                        }

                        // Terminate if result was successful
                        if (licenseValidity.CheckedStatus == LicenseValidity.Status.Valid)
                        {
                            // Valid is the highest status, so later entries cannot change the
                            // outcome.
                            break;
                        }
                    }
                }
            } else
            {
                licenseValidity.CheckedStatus = LicenseValidity.Status.NotFound;
            }
            return licenseValidity;
        }

        /// <summary>
        /// Checks validity of signatures in a list of {@code CheckLicenseResult}s.
        /// </summary>
        /// <param name="licensedItemId">Licensed item ID of the license to check.</param>
        /// <param name="checkLicenseResults">The list to check.</param>
        /// <param name="installationId">The installation ID.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>True, if the checked signatures are valid.</returns>
        public static Boolean CheckLicenseKeySignature(Guid licensedItemId, IList<CheckLicenseResult> checkLicenseResults, String installationId, X509Certificate2 licenseSignerCertificate)
        {
            // Every non-null entry must verify, and the loop stops at the first failure. Null
            // entries are skipped. A null, empty or all-null list returns false.
            Boolean result = false;
            if ((checkLicenseResults != null) && (checkLicenseResults.Count > 0))
            {
                foreach (CheckLicenseResult checkLicenseResult in checkLicenseResults)
                {
                    if (checkLicenseResult != null)
                    {
                        result = checkLicenseResult.CheckLicenseKeySignature(installationId, licenseSignerCertificate);
                        // Terminate if result was not successful
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A convenience method to "combine" licenseId and installationId in order to check (perhaps offline) the signature of this CheckLicenseResult.
        /// </summary>
        /// <param name="licensedItemId">Licensed item ID of the license to check.</param>
        /// <param name="installationId">The installation ID to combine.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>Checked { LicenseValidity} of this { CheckLicenseResult}.</returns>
        public LicenseValidity CheckLicenseValidity(Guid licensedItemId, String installationId, X509Certificate2 licenseSignerCertificate)
        {
            LicenseValidity licenseValidity = new LicenseValidity(LicenseValidity.Status.Unknown);

            // A missing license, or one for a different licensed item, is reported as NotFound
            // without checking the signature.
            if ((License != null) && licensedItemId.Equals(License.LicensedItemId))
            {
                licenseValidity = CheckLicenseValidity(installationId, licenseSignerCertificate);
            } else
            {
                licenseValidity.CheckedStatus = LicenseValidity.Status.NotFound;
            }
            return licenseValidity;
        }

        /// <summary>
        /// A convenience method to "combine" installationId with server_time and license_enddate in order to check (perhaps offline) the signature of this CheckLicenseResult.
        /// </summary>
        /// <param name="installationId">The installation ID to combine.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>Checked { LicenseValidity} of this { CheckLicenseResult}.</returns>
        public LicenseValidity CheckLicenseValidity(String installationId, X509Certificate2 licenseSignerCertificate)
        {
            LicenseValidity licenseValidity = new LicenseValidity(LicenseValidity.Status.Unknown);

            // A failed signature leaves the status Unknown and Expires unset; it is not reported
            // as Failed.
            Boolean signatureOk = CheckLicenseKeySignature(installationId, licenseSignerCertificate);
            if (signatureOk)
            {
                // ExpiresIn is read as a remaining duration, not compared with this machine's
                // clock. Null or positive counts as Valid, while zero or negative means Expired.
                if ((_expiresIn == null) || (_expiresIn > 0))
                {
                    licenseValidity.CheckedStatus = LicenseValidity.Status.Valid;
                }
                else
                {
                    licenseValidity.CheckedStatus = LicenseValidity.Status.Expired;
                }
                if (License != null)
                {
                    // Expires comes from the license end date, not from Checked plus ExpiresIn.
                    licenseValidity.Expires = License.EndDate;
                }
            }
            return licenseValidity;
        }

        /// <summary>
        /// A convenience method to "combine" installationId with server_time and license_enddate in order to check (perhaps offline) the signature of this CheckLicenseResult.
        /// </summary>
        /// <param name="installationId">The installation ID to combine.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>True, if the signature of this license is valid.</returns>
        public Boolean CheckLicenseKeySignature(String installationId, X509Certificate2 licenseSignerCertificate)
        {
            Boolean result = false;

            License license = License;
            // Without a license, a key or a licensed item ID, the result is false before any
            // signature check.
            if ((license != null) && (_key != null))
            {
                if (license.LicensedItemId != null)
                {
                    // The signed text is a plain concatenation of licensed item ID, end date,
                    // expiresIn, installation ID and checked time, in that order, with no
                    // separators. Absent values are left out entirely. This order and these
                    // formats must match what the signer produced, or every check fails. For
                    // example, an ExpiresIn of 3600000 adds the digits "3600000" between the end
                    // date and the installation ID.
                    StringBuilder checkSignatureData = new StringBuilder();

                    // licensedItemId + license.endDate + expiresIn + installationId + checked
                    checkSignatureData.Append(license.LicensedItemId);
                    if (license.EndDate != null)
                    {
                        // Dates are converted to UTC and written with milliseconds and a trailing
                        // literal Z. ToUniversalTime treats a DateTime whose Kind is Unspecified
                        // as local time.
                        checkSignatureData.Append(license.EndDate.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    }
                    if (_expiresIn != null)
                    {
                        checkSignatureData.Append(_expiresIn);
                    }
                    if (installationId != null)
                    {
                        checkSignatureData.Append(installationId);
                    }
                    if (_checked != null)
                    {
                        checkSignatureData.Append(_checked.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    }

                    // _key holds the base64-encoded signature. The default algorithm is
                    // SHA1withRSA, the only name Signature accepts.
                    result = Signature.VerifySignature(licenseSignerCertificate, checkSignatureData.ToString(), _key, Signature.SignatureAlgorithmDefault);
                }
            }
            return result;
        }
    }
}
