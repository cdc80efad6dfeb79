using System;
using System.Collections.Generic;
using Dorsavia.Types;
using Dorsavia.Patterns;
using Dorsavia.ObjectModel;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A result class for validating a user profile and credentials. On successful operation, contains the validated {@code Profile} - that is, <q>effective user rights</q>
    /// </summary>
    [SerializableClass]
    public class ValidateUserResult : FieldValidatingOperationResult
    {
        /// <summary>
        /// A constant result code string for reporting that the specified account ID already exists in user management.
        /// </summary>
        public const String ResultCodeAccountAlreadyExistsInUserManagement = "accountAlreadyExistsInUserManagement";
        /// <summary>
        /// A constant result code string for reporting that the specified account already exists in user business logics.
        /// </summary>
        public const String ResultCodeAccountAlreadyExistsInBusinessLogics = "accountAlreadyExistsInBusinessLogics";
        /// <summary>
        /// A constant result code string for reporting that the specified account's profile already exists.
        /// </summary>
        public const String ResultCodeProfileAlreadyExists = "profileAlreadyExistsInBusinessLogics";
        /// <summary>
        /// A constant result code string for reporting that the specified account's profile's primary contact details already exists.
        /// </summary>
        public const String ResultCodeProfileContactDetailsAlreadyExists = "profileContactDetailsAlreadyExistsInBusinessLogics";
        /// <summary>
        /// A constant result code string for reporting that specified password is too weak.
        /// </summary>
        public const String ResultCodePasswordTooWeak = "passwordTooWeak";
        /// <summary>
        /// A constant result code string for reporting that the old password is required.
        /// </summary>
        public const String ResultCodeOldPasswordRequired = "oldPasswordRequired";
        /// <summary>
        /// A constant result code string for reporting that a password is required.
        /// </summary>
        public const String ResultCodePasswordRequired = "passwordRequired";
        /// <summary>
        /// A constant result code string for reporting that a user name is required.
        /// </summary>
        public const String ResultCodeUserNameRequired = "userNameRequired";
        /// <summary>
        /// A constant result code string for reporting that a user name and a password are required.
        /// </summary>
        public const String ResultCodeUserNameAndPasswordRequired = "userNameAndPasswordRequired";

        /// <summary>
        /// The validated { Profile} - that is, effective rights of the user.
        /// </summary>
        [SerializableField("validatedProfile")]
        private IList<Profile> _validatedProfile = new List<Profile>(1);

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public ValidateUserResult()
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="resultCode">Result code of the execution.</param>
        public ValidateUserResult(String resultCode)
            : base(resultCode)
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="resultCode">Result code of the execution.</param>
        /// <param name="errorMessage">Plain-text, human-readable error message, if the execution fails.</param>
        /// <param name="errorTechnical">Technical error message, if the execution fails.</param>
        public ValidateUserResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// The validated { Profile} - that is, effective rights of the user.
        /// </summary>
        public Profile ValidatedProfile
        {
            // The getter tolerates a null list and returns null instead of throwing.
            get {
                Profile result = null;
                if (_validatedProfile != null)
                {
                    if (_validatedProfile.Count > 0)
                    {
                        result = _validatedProfile[0];
                    }
                }
                return result;
            }
            set {
                // The list is recreated when it is null, so assigning a profile always leaves
                // exactly one element.
                if (_validatedProfile == null)
                {
                    _validatedProfile = new List<Profile>();
                }
                
                _validatedProfile.Clear();
                // Assigning null clears the list and does not store a null element, so
                // ValidatedProfile reads back as null.
                if (value != null)
                {
                    _validatedProfile.Add(value);
                }
            }
        }
    }
}
