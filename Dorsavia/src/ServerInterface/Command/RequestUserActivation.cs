/*
 * Command asking the server to start activation of one profile, with the kind of activation chosen
 * from the constants below. The profile sits in a one-item list serialized as a one-to-one
 * relation, and the Profile property reads or replaces its single element. The one-argument
 * constructor leaves ActivationTypes null.
 */
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Types;
using Dorsavia.Commands;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RequestUserActivation : Commands.Command
    {
        /// <summary>
        /// Same values as the RegisterUser constants but declared separately, so changing one set
        /// does not change the other. Distinct bits allow combinations such as Default |
        /// OptionalValidatePrimaryEmail = 5.
        /// </summary>
        public const long ActivationTypeNone = 0;
        public const long ActivationTypeDefault = 1;
        public const long ActivationTypeValidatePrimaryEmail = 2;
        public const long ActivationTypeOptionalValidatePrimaryEmail = 4;

        [SerializableField("activationTypes")]
        private long? _activationTypes;

        [SerializableField("profile", SerializableFieldRelation.OneToOne)]
        private IList<Profile> _profile = new System.Collections.Generic.List<Profile>(1);

        public RequestUserActivation()
        {
        }

        /// <summary>
        /// Forwards null activation types, leaving the field unset rather than ActivationTypeNone.
        /// </summary>
        public RequestUserActivation(Profile profile)
            : this(profile, null)
        {
        }

        public RequestUserActivation(Profile profile, long? activationTypes)
        {
            // A null profile leaves the list empty, so Profile returns null.
            if (profile != null)
            {
                _profile.Add(profile);
            }
            _activationTypes = activationTypes;
        }

        public Profile Profile
        {
            get
            {
                Profile profile = null;
                // Falls back to null for a null or empty list and otherwise returns the first
                // profile.
                if (_profile != null && _profile.Count > 0)
                {
                    profile = _profile[0];
                }

                return profile;
            }
            set
            {
                // Creates the list if it is null, then clears it so the command never holds more
                // than the assigned profile.
                if (_profile == null)
                {
                    _profile = new System.Collections.Generic.List<Profile>(1);
                }
                _profile.Clear();
                if (value != null)
                {
                    _profile.Add(value);
                }
            }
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
    }
}
