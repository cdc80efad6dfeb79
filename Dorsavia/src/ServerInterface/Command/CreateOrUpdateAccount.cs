using System;
using System.Collections.Generic;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;
using Dorsavia.ObjectModel;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for creating or updating a single {@code Account} or a collection of {@code Account}s.
    /// </summary>
    [SerializableClass]
    public class CreateOrUpdateAccount : Dorsavia.Commands.Command
    {
        /// <summary>
        /// Identifies whether the operation should update an existing account based on the {@code primaryPrincipal} of the specified {@code account(s)} instead of {@code accountId} of the {@code account(s)}.
        /// </summary>
        [SerializableField("updateByPrimaryPrincipal")]
        private Boolean _updateByPrimaryPrincipal;
        /// <summary>
        /// Identifies whether (random) passwords for the users. Users are assumed to be created from some directory like LDAP/AD/..., so they don't know the password, and are required to change it on their first login.
        /// </summary>
        [SerializableField("generatePassword")]
        private Boolean _generatePassword;
        /// <summary>
        /// {@code Account}s to create or update.
        /// </summary>
        [SerializableField("account")]
        private IList<Account> _account = new List<Account>(1);

        /// <summary>
        /// Identifies whether the operation should update an existing account based on the primary principal of the specified <code>account(s)</code> instead of accountId of the <code>account(s)</code>.
        /// </summary>
        public Boolean UpdateByPrimaryPrincipal
        {
            // When true, existing accounts are matched by their primary principal instead of by
            // account ID.
            get { return _updateByPrimaryPrincipal; }
            set { _updateByPrimaryPrincipal = value; }
        }

        /// <summary>
        /// Identifies whether (random) passwords for the users. Users are assumed to be created from some directory like LDAP/AD/..., so they don't know the password, and are required to change it on their first login.
        /// </summary>
        public Boolean GeneratePassword
        {
            get { return _generatePassword; }
            set { _generatePassword = value; }
        }

        /// <summary>
        /// Accounts to create or update.
        /// </summary>
        public IList<Account> Account
        {
            // There is only a getter, so accounts are added to the returned list. One command may
            // carry one or many accounts to create or update.
            get { return _account; }
        }


        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public CreateOrUpdateAccount()
            : base()
        {
        }
    }
}
