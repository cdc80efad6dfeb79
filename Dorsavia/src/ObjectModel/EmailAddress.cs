using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Email address as part of contact details.
	/// </summary>
	[SerializableClass]
	public class EmailAddress : ContactDetailObject {
		/// <summary>
		/// Field name for value. Value: value.
		/// </summary>
		public const string FieldNameForValue = "value";
		/// <summary>
		/// Field length for value.
		/// </summary>
		public const int FieldLengthForValue = 1024;

		/// <summary>
		/// This is the address's own id. The base ContactDetailsId links it to its parent
		/// ContactDetails.
		/// </summary>
		private Guid? _emailAddressId;

		[SerializableField(FieldNameForValue, EmailAddress.FieldLengthForValue)]
		private string _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		public EmailAddress()
			: this(Guid.NewGuid()) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		public EmailAddress(string emailAddress)
			: this(Guid.NewGuid(), emailAddress, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		/// <param name="emailAddressId">The email address id.</param>
		public EmailAddress(Guid emailAddressId)
			: this(emailAddressId, null, false) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="contactDetailsId">The contact details id.</param>
		public EmailAddress(string emailAddress, Guid? contactDetailsId)
			: this(Guid.NewGuid(), emailAddress, null, contactDetailsId) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		/// <param name="emailAddressId">The email address id.</param>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="isPreferred">if set to <c>true</c> [is preferred].</param>
		public EmailAddress(Guid emailAddressId, string emailAddress, bool? isPreferred)
			: this(emailAddressId, emailAddress, isPreferred, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailAddress" /> class.
		/// </summary>
		/// <param name="emailAddressId">The email address id.</param>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="isPreferred">if set to <c>true</c> [is preferred].</param>
		/// <param name="contactDetailsId">The contact details id.</param>
		public EmailAddress(Guid emailAddressId, string emailAddress, bool? isPreferred, Guid? contactDetailsId)
			: base(contactDetailsId, isPreferred) {
			// Preferred depends on the constructor used. The parameterless and Guid-only
			// constructors pass false. The constructors that take a string pass null, which
			// overrides the base initializer.
			_emailAddressId = emailAddressId;
			_value = emailAddress;
		}

		/// <summary>
		/// Gets or sets the email address of this <see cref="EmailAddress" /> object.
		/// </summary>
		/// <value>
		/// The email address.
		/// </value>
		public string Value {
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Gets or sets the email address id of this <see cref="EmailAddress" /> object.
		/// </summary>
		/// <value>
		/// The email address id.
		/// </value>
		public Guid? EmailAddressId {
			get { return _emailAddressId; }
			set { _emailAddressId = value; }
		}

		/// <inheritdoc />
		public override Guid? Id {
			// Id and EmailAddressId share this field.
			get { return _emailAddressId; }
			set { _emailAddressId = value; }
		}
	}
}
