/*
 * Result of a password-change request. It defines codes for a missing, unfound or unsaveable
 * account and for a failed response, plus the account the request concerned. That account is held
 * in a one-item list serialized as one-to-one and reached through Account. The error constructor
 * leaves the list empty, so Account is null on that path unless it is set afterwards.
 */
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class RequestPasswordChangeResult : OperationResult
    {
        public const string ResultCodeAccountMissing = "AccountMissing";
        public const string ResultCodeAccountDetailsMissing = "AccountDetailsMissing";
        public const string ResultCodeAccountNotFound = "AccountNotFound";
        public const string ResultCodeAccountPreparationFailed = "AccountPreparationFailed";
        public const string ResultCodeAccountSaveStateFailed = "AccountSaveStateFailed";
        public const string ResultCodeSendingResponseFailed = "SendingResponseFailed";

        [SerializableField("account", SerializableFieldRelation.OneToOne)]
        private IList<Account> _account = new System.Collections.Generic.List<Account>(1);

        public RequestPasswordChangeResult()
        {
        }

        /// <summary>
        /// Stores only the account; no result code is passed here, unlike the error constructor.
        /// </summary>
        public RequestPasswordChangeResult(Account account)
        {
            if (account != null)
            {
                _account.Add(account);
            }
        }

        /// <summary>
        /// Leaves the account list empty; only the code and error texts go to the base.
        /// </summary>
        public RequestPasswordChangeResult(string resultCode, string errorMessage, string errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        public Account Account
        {
            get
            {
                Account account = null;
                // A null or empty list gives null; otherwise the first account is returned.
                if (_account != null && _account.Count > 0)
                {
                    account = _account[0];
                }

                return account;
            }
            set
            {
                // Rebuilds the list when null, then clears it so a new value replaces any earlier
                // one instead of adding a second.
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
