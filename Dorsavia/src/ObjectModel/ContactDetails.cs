using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Contact details of a person or a company.
	/// </summary>
	[SerializableClass]
	public class ContactDetails : DorsaviaObject {

		public const string FieldNameForProfileId = "profileId";

		public const string FieldNameForContactId = "contactId";

		public const string FieldNameForCompanyId = "companyId";

		public const string FieldNameForContactDetailsName = "contactDetailsName";
		public const int FieldLengthForContactDetailsName = 256;

		/// <summary>
		/// Field name for profile. Value: profile.
		/// </summary>
		public const string FieldNameForProfile = "profile";

		/// <summary>
		/// Field name for emails. Value: emails.
		/// </summary>
		public const string FieldNameForEmails = "emails";

		/// <summary>
		/// Field name for phone numbers. Value: phoneNumbers.
		/// </summary>
		public const string FieldNameForPhoneNumbers = "phoneNumbers";

		/// <summary>
		/// Field name for urls. Value: urls.
		/// </summary>
		public const string FieldNameForUrls = "urls";

		/// <summary>
		/// Field name for postal addresses. Value:
		/// postalAddresses.
		/// </summary>
		public const string FieldNameForPostalAddresses = "postalAddresses";

		/// <summary>
		/// This field has no SerializableField attribute. It backs both ContactDetailsId and Id.
		/// </summary>
		private Guid? _contactDetailsId;

		/// <summary>
		/// Gets or sets the profile id.
		/// </summary>
		/// <value>
		/// The profile id.
		/// </value>
		[SerializableField(FieldNameForProfileId)]
		private Guid? _profileId;

		/// <summary>
		/// Gets or sets the contact id.
		/// </summary>
		/// <value>
		/// The contact id.
		/// </value>
		[SerializableField(FieldNameForContactId)]
		private Guid? _contactId;

		/// <summary>
		/// Gets or sets the company id.
		/// </summary>
		/// <value>
		/// The company id.
		/// </value>
		[SerializableField(FieldNameForCompanyId)]
		private Guid? _companyId;

		[SerializableField(FieldNameForContactDetailsName, FieldLengthForContactDetailsName)]
		private string _contactDetailsName;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetails" /> class.
		/// </summary>
		public ContactDetails()
			: this(Guid.NewGuid()) {}

		/// <summary>
		/// Marked OneToOne but held as a list. The Profile setter keeps it at no more than one
		/// entry.
		/// </summary>
		[SerializableField(FieldNameForProfile, SerializableFieldRelation.OneToOne)]
		private IList<Profile> _profile = new List<Profile>(1);

		/// <summary>
		/// A capacity of 1 only presizes these lists and sets no upper bound.
		/// </summary>
		[SerializableField(FieldNameForEmails, SerializableFieldRelation.OneToMany)]
		private IList<EmailAddress> _emails = new List<EmailAddress>(1);

		[SerializableField(FieldNameForPhoneNumbers, SerializableFieldRelation.OneToMany)]
		private IList<TelephoneNumber> _phoneNumbers = new List<TelephoneNumber>(1);

		[SerializableField(FieldNameForUrls, SerializableFieldRelation.OneToMany)]
		private IList<Link> _urls = new List<Link>(1);

		[SerializableField(FieldNameForPostalAddresses, SerializableFieldRelation.OneToMany)]
		private IList<PostalAddress> _postalAddresses = new List<PostalAddress>(1);

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetails" /> class.
		/// </summary>
		/// <param name="contactDetailsId">The contact details id.</param>
		public ContactDetails(Guid contactDetailsId) {
			// This constructor takes a non-nullable Guid, so every instance it creates starts with
			// an id.
			_contactDetailsId = contactDetailsId;
		}

		public Guid? ContactDetailsId {
			get { return _contactDetailsId; }
			set { _contactDetailsId = value; }
		}

		public Guid? ProfileId {
			get { return _profileId; }
			set { _profileId = value; }
		}

		public Guid? ContactId {
			get { return _contactId; }
			set { _contactId = value; }
		}

		public Guid? CompanyId {
			get { return _companyId; }
			set { _companyId = value; }
		}

		public string ContactDetailsName {
			get { return _contactDetailsName; }
			set { _contactDetailsName = value; }
		}

		/// <summary>
		/// Gets or sets the profile.
		/// </summary>
		/// <value>
		/// The profile.
		/// </value>
		public Profile Profile {
			get {
				Profile result = null;
				if ((_profile != null) && (_profile.Count > 0)) {
					result = _profile[0];
				}
				return result;
			}
			// A null value clears the list and adds nothing. This differs from
			// ParentContactDetails, which stores the null.
			set {
				_profile.Clear();
				if (value != null) {
					_profile.Add(value);
				}
			}
		}

		/// <summary>
		/// Gets the email addresses.
		/// </summary>
		/// <value>
		/// The email addresses.
		/// </value>
		public IList<EmailAddress> Emails {
			get { return _emails; }
		}

		/// <summary>
		/// Gets the phone numbers.
		/// </summary>
		/// <value>
		/// The phone numbers.
		/// </value>
		public IList<TelephoneNumber> PhoneNumbers {
			get { return _phoneNumbers; }
		}

		/// <summary>
		/// Gets the URLs.
		/// </summary>
		/// <value>
		/// The URLs.
		/// </value>
		public IList<Link> Urls {
			get { return _urls; }
		}

		/// <summary>
		/// Gets the postal addresses.
		/// </summary>
		/// <value>
		/// The postal addresses.
		/// </value>
		public IList<PostalAddress> PostalAddresses {
			get { return _postalAddresses; }
		}

		/// <inheritdoc />
		public override Guid? Id {
			get { return _contactDetailsId; }
			set { _contactDetailsId = value; }
		}

		/// <summary>
		/// This property and the ones below work through the single PostalAddress. A getter returns
		/// null when there is none, and a setter creates one first. Both throw
		/// InvalidOperationException when two or more addresses exist.
		/// </summary>
		public string StreetAddress {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.StreetAddress;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.StreetAddress = value;
			}
		}

		public string StreetAddress2 {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.StreetAddress2;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.StreetAddress2 = value;
			}
		}

		public string State {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.State;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.State = value;
			}
		}

		public string PostalCode {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.PostalCode;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.PostalCode = value;
			}
		}

		public string CountryName {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.CountryName;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.CountryName = value;
			}
		}

		public string CountryCode {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.CountryCode;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.CountryCode = value;
			}
		}

		/// <summary>
		/// Country reads and writes CountryCode, the same value as the CountryCode property.
		/// CountryName is a separate value.
		/// </summary>
		public string Country {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.CountryCode;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.CountryCode = value;
			}
		}

		public string City {
			get {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.City;
			}
			set {
				PostalAddress quickAccess = GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.City = value;
			}
		}

		/// <summary>
		/// Within this class, EmailAddress names both the type and this property, and C# resolves
		/// which one is meant by context. The single-item rule works here as for postal addresses,
		/// but against Emails.
		/// </summary>
		public string EmailAddress {
			get {
				EmailAddress quickAccess = GetSingleEmailAddressObjectForPostalAddressDetailQuickAccess(false);
				if (quickAccess == null) {
					return null;
				}
				return quickAccess.Value;
			}
			set {
				EmailAddress quickAccess = GetSingleEmailAddressObjectForPostalAddressDetailQuickAccess(true);
				quickAccess.Value = value;
			}
		}

		/// <summary>
		/// Overwrites the item's ContactDetailsId with this object's id before adding it. Parent is
		/// not set here, and duplicates are not checked. A null argument throws before anything is
		/// added.
		/// </summary>
		public void AddEmailAddress(EmailAddress emailAddress) {
			emailAddress.ContactDetailsId = ContactDetailsId;
			_emails.Add(emailAddress);
		}

		/// <summary>
		/// The id is given to the constructor, and the overload below assigns the same value again.
		/// </summary>
		public void AddEmailAddress(string emailAddress) {
			AddEmailAddress(new EmailAddress(emailAddress, ContactDetailsId));
		}
		
		/// <summary>
		/// Same rule as AddEmailAddress: the parent id is overwritten, Parent is left as it is, and
		/// duplicates are accepted.
		/// </summary>
		public void AddTelephoneNumber(TelephoneNumber telephoneNumber) {
			telephoneNumber.ContactDetailsId = ContactDetailsId;
			_phoneNumbers.Add(telephoneNumber);
		}

		public void AddTelephoneNumber(string telephoneNumber) {
			AddTelephoneNumber(new TelephoneNumber(telephoneNumber, ContactDetailsId));
		}

		/// <summary>
		/// Same rule as AddEmailAddress, applied to Urls.
		/// </summary>
		public void AddLink(Link link) {
			link.ContactDetailsId = ContactDetailsId;
			_urls.Add(link);
		}

		public void AddLink(Uri link) {
			AddLink(new Link(link, ContactDetailsId));
		}

		/// <summary>
		/// Same rule as AddEmailAddress. Because this adds to the list, a second address makes
		/// every quick-access property throw.
		/// </summary>
		public void AddPostalAddress(PostalAddress postalAddress) {
			postalAddress.ContactDetailsId = ContactDetailsId;
			_postalAddresses.Add(postalAddress);
		}

		/// <summary>
		/// Gets the single postal address object for postal address detail quick access.
		/// </summary>
		/// <param name="createIfNotExisting">if set to <c>true</c> [create if not existing].</param>
		/// <returns></returns>
		/// <exception cref="System.InvalidOperationException">Methods provided for quick access to
		/// postal address details can be used only when there is a single PostalAddress object.
		/// Please access the specific postal address details via PostalAddress object.
		/// </exception>
		private PostalAddress GetSinglePostalAddressObjectForPostalAddressDetailQuickAccess(bool createIfNotExisting) {
			PostalAddress result = null;
			// Count 1 returns the existing address. Count 0 returns null, or a new address when
			// asked. More than one throws, so quick access never picks among several addresses.
			switch (_postalAddresses.Count) {
				case 1: {
					result = _postalAddresses[0];
					break;
				}
				case 0: {
					if (createIfNotExisting) {
						// The new address is linked by both id and Parent and kept in the list.
						// Setting a quick-access property to null therefore still leaves an empty
						// PostalAddress behind.
						result = new PostalAddress();
						result.ContactDetailsId = ContactDetailsId;
						result.Parent = this;
						_postalAddresses.Add(result);
					}
					break;
				}
				default: {
					throw new InvalidOperationException("Methods provided for quick access to postal address details can be used only when there is a single PostalAddress object. Please access the specific postal address details via PostalAddress object.");
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the single postal address object for postal address detail quick access.
		/// </summary>
		/// <param name="createIfNotExisting">if set to <c>true</c> [create if not existing].</param>
		/// <returns></returns>
		/// <exception cref="System.InvalidOperationException">
		/// Methods provided for quick access to postal address details can be used only when there is a single EmailAddress object.
		/// Please access the specific email address details via EmailAddress object.
		/// </exception>
		private EmailAddress GetSingleEmailAddressObjectForPostalAddressDetailQuickAccess(bool createIfNotExisting) {
			EmailAddress result = null;
			// Same rule as for postal addresses, applied to Emails. Setting EmailAddress to null
			// on an empty list still leaves an empty EmailAddress entry.
			switch (_emails.Count) {
				case 1: {
					result = _emails[0];
					break;
				}
				case 0: {
					if (createIfNotExisting) {
						result = new EmailAddress();
						result.ContactDetailsId = ContactDetailsId;
						result.Parent = this;
						_emails.Add(result);
					}
					break;
				}
				default: {
					throw new InvalidOperationException("Methods provided for quick access to postal address details can be used only when there is a single EmailAddress object. Please access the specific email address details via EmailAddress object.");
				}
			}

			return result;
		}
	}
}
