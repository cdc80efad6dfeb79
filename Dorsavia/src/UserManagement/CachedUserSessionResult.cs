namespace Dorsavia.UserManagement
{
    /// <summary>
    /// Class CachedUserSessionResult
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public class CachedUserSessionResult : UserSessionResult
    {
        /// <summary>
        /// Result code when there are no cached credentials.
        /// Value: "NoCachedCredentialsFound", see #ResultCodeNoCachedCredentialsFound
        /// </summary>
        public const string ResultCodeNoCachedCredentialsFound = "NoCachedCredentialsFound";

        /// <summary>
        /// Creates a new cached user session result object with the default values.
        /// </summary>
        public CachedUserSessionResult() : base()
        {
        }

        /// <summary>
        /// Creates a new cached user session result object with the given resultCode, errorMessage and errorTechnical.
        /// </summary>
        /// <param name="resultCode">Operation result code.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="errorTechnical">Technical error message.</param>
        public CachedUserSessionResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Creates a new cached user session result object with the values of the given object.
        /// </summary>
        /// <param name="resultCode">Operation result code.</param>
        public CachedUserSessionResult(string resultCode)
            : this(resultCode, null, null)
        {
        }

        /// <summary>
        /// Creates a new cached user session result object with the values of the given object.
        /// </summary>
        /// <param name="copy">The object to copy.</param>
        public CachedUserSessionResult(CachedUserSessionResult copy)
            : base(copy)
        {
        }

        /// <summary>
        /// Creates a new cached user session result object with the values of the given object.
        /// </summary>
        /// <param name="copy">The object to copy.</param>
        public CachedUserSessionResult(UserSessionResult copy)
            : base(copy)
        {
        }
    }
}
