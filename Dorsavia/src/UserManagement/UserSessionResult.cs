using System;
using System.Collections.Generic;
using System.Text;

using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.UserManagement
{
    /// <summary>
    /// Class UserSessionResult
    /// </summary>
    /// ----------------------------------------------------------------------------------
    [SerializableClass]
    public class UserSessionResult : OperationResult
    {
        /// <summary>
        /// Result code for user not activated error.
        /// Value: "userNotActivated", see #ResultCodeUserNotActivated
        /// </summary>
        public const string ResultCodeUserNotActivated = "userNotActivated";

        /// <summary>
        /// Nullable so that "not reported" (null) stays distinct from a reported false.
        /// </summary>
        [SerializableField("hasSession")]
        private bool? _hasSession;

        /// <summary>
        /// Holds at most one profile. The setter always clears before adding, so the list never
        /// grows past one entry.
        /// </summary>
        [SerializableField("sessionProfile")]
        private readonly IList<Profile> _sessionProfile = new List<Profile>(1);

        /// <summary>
        /// Creates a new user session result object with the default values.
        /// </summary>
        public UserSessionResult(): base()
        { 
        }

        /// <summary>
        /// Creates a new user session result object with the given resultCode, errorMessage and errorTechnical.
        /// </summary>
        /// <param name="resultCode">Operation result code.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="errorTechnical">Technical error message.</param>
        public UserSessionResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        { 
        }

        /// <summary>
        /// Creates a new user session result object with the values of the given object.
        /// </summary>
        /// <param name="resultCode">Operation result code.</param>
        public UserSessionResult(String resultCode)
            : this(resultCode, null, null)
        { 
        }

        /// <summary>
        /// Creates a new user session result object with the values of the given object.
        /// </summary>
        /// <param name="copy">The object to copy.</param>
        public UserSessionResult(UserSessionResult copy)
            : base(copy)
        {
            // This copies the list contents, so the copy and the source each keep their own profile
            // list.
            _sessionProfile = new List<Profile>(copy._sessionProfile);
            _hasSession = copy._hasSession;
        }

        /// <summary>
        /// Tests if current session is alive (exists).
        /// </summary>
        public bool? HasSession
        {
            get { return _hasSession; }
            set { _hasSession = value; }
        }

        /// <summary>
        /// Current session's profile, if session exists;
        /// </summary>
        public Profile SessionProfile
        {
            get
            {
                // An empty list means no profile was set, and the getter reports that as null.
                if (_sessionProfile.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return _sessionProfile[0];
                }
            }
            set {
                // Clear first so the single-entry rule holds. Setting null stores a null entry:
                // Count becomes 1 and the getter returns null.
                _sessionProfile.Clear();
                _sessionProfile.Add(value);
            }
        }

        /// <summary>
        /// Returns a String representation of this object.
        /// </summary>
        /// <returns>
        /// The String object representing this UserSessionResult.
        /// </returns>
        public override String ToString()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append(base.ToString());

            buffer.Append(", HasSession: ");
            buffer.Append(this.HasSession);

            // The profile part is left out entirely when there is none, rather than printed as
            // empty.
            if (this.SessionProfile != null)
            {
                buffer.Append(", SessionProfile: ");
                buffer.Append(this.SessionProfile.ToString());
            }

            return buffer.ToString();
        }

    }

}
