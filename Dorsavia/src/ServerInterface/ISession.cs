using System;
using System.ServiceModel;
using System.Security.Cryptography;

using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface
{
    /// <summary>
    /// A WCF contract: every call returns a Response, and the result objects are carried inside it.
    /// </summary>
    [ServiceContract]
    public interface ISession
    {
        /// <summary>
        /// Logs in to a Dorsavia License Manager server. If login succeeds, a new session is created.
        /// </summary>
        /// <param name="userName">The user name to use in authentication, it must not be null.</param>
        /// <param name="password">The password to use in authentication, it must not be null, and longer than 1 character.</param>
        /// <param name="clientIdentifier">The identifier of the client.</param>
        /// <param name="clientSessionId">An optional session identifier for the client. May be null. If given, the client uses this as
        /// the identifier of its session. This may be used when creating multiple sessions in parallell. For tracking purposes, it is recommended
        /// that application creates the client session identifier, or combination of process identifier and thread identifier.</param>
        /// <returns>A successful UserSessionResult, which contains the login information, or an error result otherwise.</returns>
        [OperationContract]
        Response Login(String userName, String password, String clientIdentifier, String clientSessionId);

        /// <summary>
        /// Logs out the session: the server terminates the session. Client is responsible of terminating all actions -- server only
        /// terminates the session resources.
        /// </summary>
        /// <returns>Operation status, with 'ok' code if called succeed, or an error code.</returns>
        [OperationContract]
        Response Logout();

        /// <summary>
        /// Tests if there exists a session in the server with the given connection. If session exists, returns
        /// a successful UserSessionResult (still alive), otherwise OperationResult with a result and hasSession = ResultCodeSessionNotFound.
        /// </summary>
        /// <returns>A successful UserSessionResult, or an error result otherwise.</returns>
        [OperationContract]
        Response HasSession();

        /// <summary>
        /// Returns the profile of the current session, as a UserSessionResult with SessionProfile
        /// set when a session exists, per the HasSession contract above.
        /// </summary>
        [OperationContract]
        Response QuerySessionProfile();
    }
}
