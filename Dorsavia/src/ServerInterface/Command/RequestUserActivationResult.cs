/*
 * Result of an activation request. It defines codes for a missing, incomplete or unknown profile,
 * an already-activated profile and a failed activation request, plus the profile concerned. The
 * profile is kept in a one-item list serialized as one-to-one and exposed through Profile. The
 * error constructor leaves that list empty.
 */
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RequestUserActivationResult : OperationResult
    {
        public const string ResultCodeProfileMissing = "ProfileMissing";
        public const string ResultCodeProfileDetailsMissing = "ProfileDetailsMissing";
        public const string ResultCodeProfileNotFound = "ProfileNotFound";
        public const string ResultCodeAlreadyActivated = "AlreadyActivated";
        public const string ResultCodeSendingActivationRequestFailed = "SendingActivationRequestFailed";

        [SerializableField("profile", SerializableFieldRelation.OneToOne)]
        private IList<Profile> _profile = new System.Collections.Generic.List<Profile>(1);

        public RequestUserActivationResult()
        {
        }

        /// <summary>
        /// Keeps only the profile, with no result code passed, and skips a null profile so the list
        /// stays empty.
        /// </summary>
        public RequestUserActivationResult(Profile profile)
        {
            if (profile != null)
            {
                _profile.Add(profile);
            }
        }

        /// <summary>
        /// Passes the code and error texts to the base; Profile stays null until assigned.
        /// </summary>
        public RequestUserActivationResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        public Profile Profile
        {
            get
            {
                Profile profile = null;
                // Returns null for a null or empty list, else the first profile.
                if (_profile != null && _profile.Count > 0)
                {
                    profile = _profile[0];
                }

                return profile;
            }
            set
            {
                // A null list is rebuilt, then cleared, so assigning replaces rather than appends;
                // null leaves it empty.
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
    }
}
