/*
 * Base command for user validation. It carries an optional account and profile plus a nullable
 * generatePassword flag. Each object is held in a one-item list and reached through a property
 * that returns the first element or null and that replaces the list contents on set. The
 * constructors fill these lists through the properties, so the same single-item rule applies.
 */
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ValidateUser : Commands.Command
    {
        /// <summary>
        /// Null means the flag was not set, which is distinct from an explicit false.
        /// </summary>
        [SerializableField("generatePassword")]
        private bool? _generatePassword;

        [SerializableField("account")]
        private IList<Account> _account = new List<Account>(1);

        [SerializableField("profile")]
        private IList<Profile> _profile = new List<Profile>(1);

        public ValidateUser()
        {
        }

        public ValidateUser(Profile profile)
        {
            Profile = profile;
        }

        public ValidateUser(Account account)
        {
            Account = account;
        }

        /// <summary>
        /// Profile is set before Account; each setter touches only its own list, so this order does
        /// not change the result.
        /// </summary>
        public ValidateUser(Account account, Profile profile)
        {
            Profile = profile;
            Account = account;
        }

        public bool? GeneratePassword
        {
            get
            {
                return _generatePassword;
            }
            set
            {
                _generatePassword = value;
            }
        }

        public Account Account
        {
            get
            {
                Account account = null;
                // Null list or no elements gives null; otherwise the first account.
                if (_account != null && _account.Count > 0)
                {
                    account = _account[0];
                }

                return account;
            }
            set
            {
                // Clearing first keeps at most one account, and assigning null leaves the list
                // empty.
                _account.Clear();
                if (value != null)
                {
                    _account.Add(value);
                }
            }
        }

        public Profile Profile
        {
            get
            {
                Profile profile = null;
                // Returns null for a null or empty list, or else the first profile.
                if (_profile != null && _profile.Count > 0)
                {
                    profile = _profile[0];
                }

                return profile;
            }
            set
            {
                // Clearing keeps only the new profile; a null value leaves the list empty, so the
                // getter returns null.
                _profile.Clear();
                if (value != null)
                {
                    _profile.Add(value);
                }
            }


        }
    }
}
