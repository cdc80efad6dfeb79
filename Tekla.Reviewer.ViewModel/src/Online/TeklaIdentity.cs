/*
 * Presents the current user either from an online profile or, when no profile is set, as the
 * Windows account name. Initialize swaps the profile, and every property reads it at call time, so
 * a change takes effect for all readers at once.
 */
using System;
using Dorsavia.ObjectModel;
using Tekla.Principal;

namespace Tekla.Reviewer.ViewModel.Online
{
    /// <summary>
    /// The user as the online profile tells; with no profile, the anonymous Windows user.
    /// </summary>
    public sealed class TeklaIdentity : ITeklaIdentity
    {
        private Profile _profile;

        /// <summary>
        /// Takes the profile (null for anonymous); true when the user changed.
        /// </summary>
        public bool Initialize(Profile profile)
        {
            // Users are compared by profile id: signing out after having a profile, or switching
            // profiles, reports a change, while passing another profile with the same id does not.
            var changed = ProfileIdentifier != (profile == null ? null : profile.ProfileId);
            _profile = profile;
            return changed;
        }

        public bool IsAuthenticated { get { return _profile != null; } }

        public string AuthenticationType { get { return IsAuthenticated ? AuthenticationTypes.MyTekla : AuthenticationTypes.Windows; } }

        public string Name { get { return DisplayName; } }

        public string Email { get { return IsAuthenticated ? _profile.EmailAddress : null; } }

        public string DisplayName
        {
            get
            {
                if (!IsAuthenticated)
                    return Environment.UserName;
                // Without a display name, the first and last names are joined; Trim drops the
                // extra space when either one is empty.
                return string.IsNullOrEmpty(_profile.DisplayName) ? string.Format("{0} {1}", _profile.FirstName, _profile.LastName).Trim() : _profile.DisplayName;
            }
        }

        /// <summary>
        /// Signed-in users are identified by their profile id as text, anonymous users by the
        /// Windows user name.
        /// </summary>
        public string Identifier { get { return IsAuthenticated ? _profile.ProfileId.ToString() : Environment.UserName; } }

        public Guid? ProfileIdentifier { get { return IsAuthenticated ? _profile.ProfileId : null; } }
    }
}
