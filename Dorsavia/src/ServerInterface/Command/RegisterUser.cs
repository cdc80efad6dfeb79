/*
 * Registration command that adds activation options to the account and profile carried by
 * ValidateUser. The activation types, the geo-IP placemark flag and the company update cases are
 * nullable values serialized by name, where null means not set. Overloads without an
 * activationTypes argument leave it null rather than ActivationTypeNone.
 */
using Dorsavia.ObjectModel;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RegisterUser : ValidateUser
    {
        /// <summary>
        /// The values 1, 2 and 4 are distinct powers of two, so combining them with bitwise OR
        /// keeps each one recoverable; for example Default | ValidatePrimaryEmail gives 3.
        /// </summary>
        public const long ActivationTypeNone = 0;
        public const long ActivationTypeDefault = 1;
        public const long ActivationTypeValidatePrimaryEmail = 2;
        public const long ActivationTypeOptionalValidatePrimaryEmail = 4;

        /// <summary>
        /// Null and ActivationTypeNone (0) are different states: null is not serialized as a chosen
        /// value, while 0 is an explicit choice.
        /// </summary>
        [SerializableField("activationTypes")]
        private long? _activationTypes;

        [SerializableField("geoIpProfilePlacemarkEnabled")]
        private bool? _geoIpProfilePlacemarkEnabled;

        [SerializableField("companyUpdateCases")]
        private long? _companyUpdateCases;

        public RegisterUser()
        {
        }

        public RegisterUser(Profile profile)
            : base(profile)
        {
        }

        /// <summary>
        /// Only the profile goes to the base, so the account stays empty and Account returns null.
        /// </summary>
        public RegisterUser(Profile profile, long? activationTypes)
            : base(profile)
        {
            _activationTypes = activationTypes;
        }

        public RegisterUser(Account account)
            : base(account)
        {
        }

        /// <summary>
        /// Only the account goes to the base, so Profile returns null.
        /// </summary>
        public RegisterUser(Account account, long? activationTypes)
            : base(account)
        {
            _activationTypes = activationTypes;
        }

        public RegisterUser(Account account, Profile profile)
            : base(account, profile)
        {
        }

        /// <summary>
        /// Sets both objects through the base, then stores the activation types; the other two
        /// options stay null.
        /// </summary>
        public RegisterUser(Account account, Profile profile, long? activationTypes)
            : base(account, profile)
        {
            _activationTypes = activationTypes;
        }

        public long? ActivationTypes
        {
            get
            {
                return _activationTypes;
            }
            set
            {
                _activationTypes = value;
            }
        }

        public bool? GeoIpProfilePlacemarkEnabled
        {
            get
            {
                return _geoIpProfilePlacemarkEnabled;
            }
            set
            {
                _geoIpProfilePlacemarkEnabled = value;
            }
        }

        public long? CompanyUpdateCases
        {
            get
            {
                return _companyUpdateCases;
            }
            set
            {
                _companyUpdateCases = value;
            }
        }
    }
}
