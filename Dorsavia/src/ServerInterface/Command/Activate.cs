using System;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for activating an installation.
    /// </summary>
    [SerializableClass]
    public class Activate : Dorsavia.Commands.Command
    {
        /// <summary>
        /// The installation ID.
        /// </summary>
        [SerializableField("installationId", 256)]
        private String _installationId;

        /// <summary>
        /// A constructor for de-serialization.
        /// </summary>
        public Activate()
            : base()
        {
        }

        /// <summary>
        /// Creates a new activation command.
        /// </summary>
        /// <param name="installationId">The installation or seat ID.</param>
        public Activate(String installationId)
            : base()
        {
            // The parameterless constructor exists for de-serialization and leaves the
            // installation ID null.
            _installationId = installationId;
        }

        /// <summary>
        /// Gets/Sets the ID of the installation to activate.
        /// </summary>
        public String InstallationId
        {
            get { return _installationId; }
            set { _installationId = value; }
        }
    }

    /// <summary>
    /// A command/operation result class for activating an installation.
    /// </summary>
    [SerializableClass]
    public class ActivateResult : OperationResult
    {
        /// <summary>
        /// A result code for result which has no installation ID.
        /// </summary>
        public const String ResultCodeInstallationIdMissing = "InstallationIdMissing";
        /// <summary>
        /// A result code for result which has no active signing key.
        /// </summary>
        public const String ResultCodeActivateSigningKeyError = "ActivateSigningKeyError";
        /// <summary>
        /// A result code for result whose activation key could not be verified.
        /// </summary>
        public const String ResultCodeActivationKeyVerificationError = "ActivationKeyVerificationError";

        /// <summary>
        /// Activation code, set only for successful result.
        /// </summary>
        [SerializableField("activationKey", 256)]
        private String _activationKey;
        /// <summary>
        /// Activation code signature algorithm.
        /// </summary>
        [SerializableField("algorithm", 64)]
        private String _algorithm;

        /// <summary>
        /// A constructor for de-serialization.
        /// </summary>
        public ActivateResult()
            : base()
        {
        }

        /// <summary>
        /// Creates a new result object for successful activation result.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        /// <param name="algorithm">The algorithm which was used to generate signature for the key.</param>
        public ActivateResult(String activationKey, String algorithm)
            : base("Success")
        {
            // The result code starts as "Success", but a null or empty key turns it into
            // ResultCodeFailed. The key and algorithm are stored in either case.
            if (String.IsNullOrEmpty(activationKey))
            {
                ResultCode = ResultCodeFailed;
            }
            _activationKey = activationKey;
            _algorithm = algorithm;
        }

        /// <summary>
        /// Creates a new result object for failed activation result.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <param name="errorMessage">Plain-text, human-readable error message.</param>
        /// <param name="errorTechnical">Technical error message.</param>
        public ActivateResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Gets/Sets activation key.
        /// </summary>
        public String ActivationKey
        {
            // Only the success constructor or this setter assigns the key. The failure constructor
            // leaves it null.
            get { return _activationKey; }
            set { _activationKey = value; }
        }

        /// <summary>
        /// The algorithm which was used to generate signature for the key.
        /// </summary>
        public String Algorithm
        {
            get { return _algorithm; }
            set { _algorithm = value; }
        }

    }


}
