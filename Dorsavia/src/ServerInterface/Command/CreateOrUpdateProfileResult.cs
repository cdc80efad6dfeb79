using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A result class for creating or updating a user profile and credentials. On successful operation, contains the validated {@code Profile} - that is, <q>effective user rights</q>
    /// </summary>
    [SerializableClass]
    public class CreateOrUpdateProfileResult : ValidateUserResult
    {
        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public CreateOrUpdateProfileResult() : base()
        {
        }
    }
}
