using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command/operation result class for checking licenses.
    /// </summary>
    [SerializableClass]
    public class CheckLicensesResult : OperationResult
    {
        /// <summary>
        /// A result code for result which has no license IDs.
        /// </summary>
        public const String ResultCodeLicenseIdsMissing = "LicenseIdsMissing";
        /// <summary>
        /// A result code for result which has no installation ID.
        /// </summary>
        public const String ResultCodeInstallationIdMissing = "InstallationIdMissing";
        /// <summary>
        /// A result code for result which has no active license signing key.
        /// </summary>
        public const String ResultCodeLicenseSigningKeyError = "LicenseSigningKeyError";

        /// <summary>
        /// Results mapped by licensed item IDs of the checked licenses.
        /// </summary>
        [SerializableField("checkLicenseResults")]
        private readonly IDictionary<Guid, IList<CheckLicenseResult>> _checkLicenseResults = new Dictionary<Guid, IList<CheckLicenseResult>>();

        /// <summary>
        /// A constructor for de-serialization.
        /// </summary>
        public CheckLicensesResult()
            : base()
        {
        }

        /// <summary>
        /// Creates a new failed CheckLicensesResult.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <param name="errorMessage">Plain-text, human-readable error message.</param>
        /// <param name="errorTechnical">Technical error message.</param>
        public CheckLicensesResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Results mapped by licensed item IDs of the checked licenses.
        /// </summary>
        public IDictionary<Guid, IList<CheckLicenseResult>> CheckLicenseResults
        {
            // There is only a getter, so callers add entries to the returned dictionary. Each key
            // is a licensed item ID, and its value holds every result returned for that item.
            get { return _checkLicenseResults; }
        }

        /// <summary>
        /// Fetches checked validity of the license of the specified Licensed item ID from the result.
        /// </summary>
        /// <param name="licensedItemId">Licensed item ID to check.</param>
        /// <param name="installationId">The installation ID.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>Checked validity of the license.</returns>
        public LicenseValidity CheckLicenseValidity(Guid licensedItemId, String installationId, X509Certificate2 licenseSignerCertificate)
        {
            LicenseValidity result = new LicenseValidity(LicenseValidity.Status.Unknown);

            // An item ID with no entry gives Unknown here. An entry holding an empty list instead
            // gives NotFound from CheckLicenseResult.CheckLicenseValidity.
            if ((_checkLicenseResults != null) && _checkLicenseResults.ContainsKey(licensedItemId))
            {
                IList<CheckLicenseResult> list = _checkLicenseResults[licensedItemId] as IList<CheckLicenseResult>;
                result = CheckLicenseResult.CheckLicenseValidity(licensedItemId, list, installationId, licenseSignerCertificate);
            }
            return result;
        }

        /// <summary>
        /// Fetches checked validity of the license of the specified Licensed item ID from the result.
        /// </summary>
        /// <param name="licensedItemId">Licensed item ID to check.</param>
        /// <param name="installationId">The installation ID.</param>
        /// <param name="licenseSignerCertificate">The certificate of the license signing party.</param>
        /// <returns>True is the fetched signature is valid.</returns>
        public Boolean CheckLicenseKeySignature(Guid licensedItemId, String installationId, X509Certificate2 licenseSignerCertificate)
        {
            Boolean result = false;
            // An item ID with no entry yields false. Otherwise every non-null result in its list
            // must have a valid signature.
            if ((_checkLicenseResults != null) && _checkLicenseResults.ContainsKey(licensedItemId))
            {
                IList<CheckLicenseResult> list = _checkLicenseResults[licensedItemId] as IList<CheckLicenseResult>;
                result = CheckLicenseResult.CheckLicenseKeySignature(licensedItemId, list, installationId, licenseSignerCertificate);
            }
            return result;
        }
    }


}
