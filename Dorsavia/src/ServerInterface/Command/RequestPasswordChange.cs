/*
 * Command asking for a password change on one account, with the kind of response chosen from the
 * constants below. The account sits in a one-item list so it serializes as a one-to-one relation.
 * The Account property reads and replaces that single element. ResponseTypes stays null when the
 * one-argument constructor is used.
 */
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Types;
using Dorsavia.Commands;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RequestPasswordChange : Commands.Command
    {
        /// <summary>
        /// ResponseTypeNone (0) is an explicit value the caller can send, while a null field means
        /// nothing was set.
        /// </summary>
        public const long ResponseTypeNone = 0;
        public const long ResponseTypeEmailSetPasswordUrl = 1;

        [SerializableField("responseTypes")]
        private long? _responseTypes;

        [SerializableField("account", SerializableFieldRelation.OneToOne)]
        private IList<Account> _account = new System.Collections.Generic.List<Account>(1);

        public RequestPasswordChange()
        {
        }

        /// <summary>
        /// Passes null response types, so the field stays unset.
        /// </summary>
        public RequestPasswordChange(Account account)
            : this(account, null)
        {
        }

        public RequestPasswordChange(Account account, long? responseTypes)
        {
            // A null account leaves the list empty, so Account returns null.
            if (account != null)
            {
                _account.Add(account);
            }
            _responseTypes = responseTypes;
        }

        public long? ResponseTypes
        {
            get
            {
                return _responseTypes;
            }
            set
            {
                _responseTypes = value;
            }
        }

        public Account Account
        {
            get
            {
                Account account = null;
                // Yields null for a null or empty list, otherwise the first account.
                if (_account != null && _account.Count > 0)
                {
                    account = _account[0];
                }

                return account;
            }
            set
            {
                // Recreates the list if it was null, then clears it so at most this one account
                // remains.
                if (_account == null)
                {
                    _account = new System.Collections.Generic.List<Account>(1);
                }
                _account.Clear();
                if (value != null)
                {
                    _account.Add(value);
                }
            }
        }
    }
}
