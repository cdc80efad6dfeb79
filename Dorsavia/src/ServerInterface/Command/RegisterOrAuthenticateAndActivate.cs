/*
 * Carries a user-registration command plus an installation identifier string. Only the overloads
 * that take installationId set it. The other overloads pass straight to RegisterUser and leave it
 * null until InstallationId is assigned.
 */
using Dorsavia.ObjectModel;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RegisterOrAuthenticateAndActivate : RegisterUser
    {
        [SerializableField("installationId", 256)]
        private string _installationId;

        public RegisterOrAuthenticateAndActivate()
        {
        }

        /// <summary>
        /// Passes a null account, so only the profile reaches the base.
        /// </summary>
        public RegisterOrAuthenticateAndActivate(Profile profile, string installationId)
            : this(null, profile, installationId)
        {
        }

        /// <summary>
        /// Passes a null profile, so only the account reaches the base.
        /// </summary>
        public RegisterOrAuthenticateAndActivate(Account account, string installationId)
            : this(account, null, installationId)
        {
        }

        /// <summary>
        /// The base (account, profile) call ends in ValidateUser, which fills the profile and
        /// account lists.
        /// </summary>
        public RegisterOrAuthenticateAndActivate(Account account, Profile profile, string installationId)
            : base(account, profile)
        {
            _installationId = installationId;
        }

        public RegisterOrAuthenticateAndActivate(Profile profile)
            : base(profile)
        {
        }

        public RegisterOrAuthenticateAndActivate(Account account)
            : base(account)
        {
        }

        public RegisterOrAuthenticateAndActivate(Account account, Profile profile)
            : base(account, profile)
        {
        }

        public string InstallationId
        {
            get
            {
                return _installationId;
            }
            set
            {
                _installationId = value;
            }
        }
    }
}
