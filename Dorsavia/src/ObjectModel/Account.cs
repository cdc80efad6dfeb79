using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Implements user account (a human owner of a profile). Account represents
	/// a real person, while a profile represents a person's role in community.
	/// Person can have one or more profiles, each representing his/her role
	/// as part of a community. Username and password with possibly email address
	/// is attached to Account object. Profile contains all other details that
	/// user may share within community.
	/// <para />Account may be inactive (not activated) or active. Being inactive
	/// means that user has not yet verified his/her email address. This is used
	/// to prevent (or at least reduce) creation of fake accounts.
	/// </summary>
	[SerializableClass]
	public class Account : DorsaviaObject {

		/// <summary>
		/// Each name and length constant is passed to the SerializableField attribute that follows
		/// it, so changing a constant's value changes what that attribute receives.
		/// </summary>
		public const string FieldNameForPrimaryPrincipal = "primaryPrincipal";
		public const int FieldLengthForPrimaryPrincipal = 256;
		[SerializableField(FieldNameForPrimaryPrincipal, Account.FieldLengthForPrimaryPrincipal)]
		private string _primaryPrincipal;

		public const string FieldNameForPrimaryPassword = "primaryPassword";
		public const int FieldLengthForPrimaryPassword = 64;
		[SerializableField(FieldNameForPrimaryPassword, Account.FieldLengthForPrimaryPassword)]
		private string _primaryPassword;


		/// <summary>
		/// These two constants belong to _primaryPasswordPlain, whose attributed field is declared
		/// further down rather than here.
		/// </summary>
		public const string FieldNameForPrimaryPasswordPlain = "primaryPasswordPlain";
		public const int FieldLengthForPrimaryPasswordPlain = 64;

		public const string FieldNameForPrimaryEmail = "primaryEmail";
		public const int FieldLengthForPrimaryEmail = 256;
		[SerializableField(FieldNameForPrimaryEmail, Account.FieldLengthForPrimaryEmail)]
		private string _primaryEmail;

		public const string FieldNameForActivated = "activated";
		[SerializableField(FieldNameForActivated)]
		private DateTime? _activated;

		[SerializableField(FieldNameForPrimaryPasswordPlain, Account.FieldLengthForPrimaryPasswordPlain)]
		private string _primaryPasswordPlain;

		/// <summary>
		/// This field has no SerializableField attribute and is reached only through Id.
		/// </summary>
		private Guid? _accountId;

		/// <summary>
		/// Every account built this way gets a fresh GUID. Pass null to the other constructor for
		/// an account with no id.
		/// </summary>
		public Account()
			: this(Guid.NewGuid()) {}

		public Account(Guid? accountId)
			: base() {
			_accountId = accountId;
		}

		public string PrimaryPrincipal {
			get { return _primaryPrincipal; }
			set { _primaryPrincipal = value; }
		}

		public string PrimaryPassword {
			get { return _primaryPassword; }
			set { _primaryPassword = value; }
		}

		public string PrimaryPasswordPlain {
			get { return _primaryPasswordPlain; }
			set { _primaryPasswordPlain = value; }
		}

		public string PrimaryEmail {
			get { return _primaryEmail; }
			set { _primaryEmail = value; }
		}

		public DateTime? Activated {
			get { return _activated; }
			set { _activated = value; }
		}

		/// <inheritdoc />
		public override Guid? Id {
			get { return _accountId; }
			set { _accountId = value; }
		}
	}
}
