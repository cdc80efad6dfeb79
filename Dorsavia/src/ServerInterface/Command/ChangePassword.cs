using System;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for changing an accounts password.
    /// </summary>
    [SerializableClass]
    public class ChangePassword : Dorsavia.Commands.Command
    {
        /// <summary>
        /// The primary principal for the connected account.
        /// </summary>
        [SerializableField("primaryPrincipal")]
        private String _primaryPrincipal;
        /// <summary>
        /// The {@code Account} ID.
        /// </summary>
        [SerializableField("accountId")]
        private Guid? _accountId;
        /// <summary>
        /// The current password for the account.
        /// </summary>
        [SerializableField("currentPassword")]
        private String _currentPassword;
        /// <summary>
        /// The new password to be set for the account.
        /// </summary>
        [SerializableField("newPassword")]
        private String _newPassword;

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public ChangePassword()
            : base()
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="accountId">The {@code Account} ID.</param>
        /// <param name="currentPassword">The current password for the account.</param>
        /// <param name="newPassword">The new password to be set for the account.</param>
        public ChangePassword(Guid? accountId, String currentPassword, String newPassword)
            : base()
        {
            // The account is named either by this ID or, in the other constructor, by primary
            // principal. Whichever identifier is not given stays null. A bare null first argument
            // does not compile, because it matches both constructors, so cast it to Guid? or
            // String.
            _accountId = accountId;
            _currentPassword = currentPassword;
            _newPassword = newPassword;
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="primaryPrincipal">The primary principal for the connected account.</param>
        /// <param name="currentPassword">The current password for the account.</param>
        /// <param name="newPassword">The new password to be set for the account.</param>
        public ChangePassword(String primaryPrincipal, String currentPassword, String newPassword)
            : base()
        {
            // These fields have no public accessors, so their values can only be supplied through
            // the constructors.
            _primaryPrincipal = primaryPrincipal;
            _currentPassword = currentPassword;
            _newPassword = newPassword;
        }

    }

    /// <summary>
    /// A result for a mutating change password operation.
    /// </summary>
    [SerializableClass]
    public class ChangePasswordResult : OperationResult
    {
        /// <summary>
        /// A constant result code string for reporting that the specified {@code Account} does not exist.
        /// </summary>
        public const String ResultCodeSpecifiedAccountDoesNotExist = "specifiedAccountDoesNotExist";
        /// <summary>
        /// A constant result code string for reporting that the specified current password is invalid.
        /// </summary>
        public const String ResultCodeCurrentPasswordInvalid = "currentPasswordInvalid";
        /// <summary>
        /// A constant result code string for reporting that specified new password is invalid.
        /// </summary>
        public const String ResultCodeNewPasswordInvalid = "newPasswordInvalid";

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ChangePasswordResult() : base()
        {
        }
    }
}
