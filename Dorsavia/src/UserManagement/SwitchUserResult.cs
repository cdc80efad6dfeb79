using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.UserManagement
{
    /// <summary>
    /// Class SwitchUserResult
    /// </summary>
    /// ----------------------------------------------------------------------------------
    [SerializableClass]
    public class SwitchUserResult: CachedUserSessionResult
    {
        /// <summary>
        /// Result code when login to the as the current user succeeded.
        /// Value: "LoggedInAsCurrentUser", see #ResultCodeLoggedInAsCurrentUser
        /// </summary>
        public const string ResultCodeLoggedInAsCurrentUser = "LoggedInAsCurrentUser";

        /// <summary>
        /// Result code when login as current user failed.
        /// Value: "LoginAsCurrentUserFailed", see #ResultCodeLoginAsCurrentUserFailed
        /// </summary>
        public const string ResultCodeLoginAsCurrentUserFailed = "LoginAsCurrentUserFailed";

        /// <summary>
        /// Not marked as a serializable field, so it is not among the fields that the
        /// attribute-based cloning and serialization pick up.
        /// </summary>
        private string _loginResultCode;

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        public SwitchUserResult()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        /// <param name="resultCode">The result code for the result.</param>
        /// <param name="errorMessage">The result error message (may be null).</param>
        /// <param name="errorTechnical">The result technical error message (may be null).</param>
        public SwitchUserResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        /// <param name="resultCode">The result code for the result.</param>
        public SwitchUserResult(string resultCode)
            : this (resultCode, null, null)
        {
        }

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        /// <param name="copy">From which the values of the properties of this instance are copied.</param>
        public SwitchUserResult(SwitchUserResult copy): base(copy)
        {
            _loginResultCode = copy._loginResultCode;
        }

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        /// <param name="copy">From which the values of the properties of this instance are copied.</param>
        public SwitchUserResult(CachedUserSessionResult copy)
            : base(copy)
        {
            // The source's code must be saved before ResultCode is overwritten below. Reversing
            // these steps would lose the original login code.
            _loginResultCode = copy.ResultCode;
            //
            // ResultCode reflects if login to server succeeded. The result code of
            // the login attempt is the converted to LoginResultCode.
            //
            if (copy.IsSuccessful())
            {
                // From here on, ResultCode reports only whether login as the current user worked.
                // The detailed code lives in LoginResultCode.
                ResultCode = ResultCodeLoggedInAsCurrentUser;
            }
            else
            {
                ResultCode = ResultCodeLoginAsCurrentUserFailed;
            }
        }

        /// <summary>
        /// Creates a new instance of SwitchUserResult.
        /// </summary>
        /// <param name="copy">From which the values of the properties of this instance are copied.</param>
        public SwitchUserResult(UserSessionResult copy)
            : base(copy)
        {
        }

        /// <summary>
        /// The result code returned by login.
        /// </summary>
        public string LoginResultCode
        {
            get { return _loginResultCode; }
            set { _loginResultCode = value; }
        }
    }

}
