/*
 * Result of a registration. It adds codes for already-activated, existing-user and failed
 * activation-request outcomes, and it exposes the validated profile under a registration name.
 */
using Dorsavia.ObjectModel;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RegisterUserResult : ValidateUserResult
    {
        public const string ResultCodeAlreadyActivated = "AlreadyActivated";
        /// <summary>
        /// This code begins lowercase, unlike the other two, so a case-sensitive match must use it
        /// exactly as written.
        /// </summary>
        public const string ResultCodeUserAlreadyExists = "userAlreadyExists";
        public const string ResultCodeSendingActivationRequestFailed = "SendingActivationRequestFailed";

        public RegisterUserResult()
        {
        }

        public RegisterUserResult(string resultCode)
            : base(resultCode)
        {
        }

        public RegisterUserResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Alias of ValidatedProfile from the base result, so reading or writing either one touches
        /// the same value.
        /// </summary>
        public Profile RegisteredProfile
        {
            get
            {
                return ValidatedProfile;
            }
            set
            {
                ValidatedProfile = value;
            }
        }
    }
}
