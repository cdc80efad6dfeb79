// Stand-in for the user session part of the Tekla online service client: nobody can sign in,
// register or change a password, so no profile is ever logged in or stored.
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;

namespace Tekla.ArrowheadOnline.Client
{
    public static class User
    {
        public static Profile LoggedInProfile
        {
            get { return null; }
        }

        public static Profile StoredProfile
        {
            get { return null; }
        }

        public static string ReadStoredPassword()
        {
            return string.Empty;
        }

        public static Response Login(string username, string password, bool storeCredentials)
        {
            return Offline.Refused(Response.StatusCodeClientErrorUnauthorized);
        }

        public static Response SwitchUser(string username, string password, bool storeCredentials)
        {
            return Offline.Refused(Response.StatusCodeClientErrorUnauthorized);
        }

        public static Response ContinueSession()
        {
            return Offline.Refused(Response.StatusCodeClientErrorUnauthorized);
        }

        /// <summary>
        /// Signing out needs no server: there is no session, so it succeeds.
        /// </summary>
        public static Response Logout(bool clearStoredCredentials)
        {
            return new Response(Response.StatusCodeSuccessOk, new OperationResult(OperationResult.ResultCodeSuccess));
        }

        public static Response Register(string email, string password, string firstName, string lastName, string countryCode,
            string marketSegment, string companyName, string modelingSoftware)
        {
            return Offline.Refused(Response.StatusCodeClientErrorForbidden);
        }

        public static Response ChangePassword(string oldPassword, string newPassword)
        {
            return Offline.Refused(Response.StatusCodeClientErrorUnauthorized);
        }

        public static Response RequestPasswordChange(string email)
        {
            return Offline.Refused(Response.StatusCodeClientErrorForbidden);
        }
    }
}
