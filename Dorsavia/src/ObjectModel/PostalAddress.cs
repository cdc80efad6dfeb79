/*
 * Holds a postal address as a serializable contact detail: two street lines, state, city, postal
 * code, country name and country code. Each is stored under a named field with a length limit and
 * exposed through an unchecked property. Country is an alias for CountryCode, while CountryName
 * reads the field stored as "country". The id lives in _postalAddressId, which PostalAddressId and
 * Id share, and it defaults to a new Guid with isPreferred false.
 */
using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {

	[SerializableClass]
	public class PostalAddress : ContactDetailObject {
		public const String FieldNameForStreetAddress = "streetAddress";
		public const int FieldLengthForStreetAddress = 256;
		public const String FieldNameForStreetAddress2 = "streetAddress2";
		public const int FieldLengthForStreetAddress2 = 256;
		public const String FieldNameForState = "state";
		public const int FieldLengthForState = 128;
		public const String FieldNameForCity = "city";
		public const int FieldLengthForCity = 128;
		public const String FieldNameForPostalCode = "postalCode";
		public const int FieldLengthForPostalCode = 64;
		public const String FieldNameForCountry = "country";
		public const int FieldLengthForCountry = 256;
		public const String FieldNameForCountryCode = "countryCode";
		/// <summary>
		/// Allows three characters in storage; the setter does not enforce it.
		/// </summary>
		public const int FieldLengthForCountryCode = 3; 

		private Guid? _postalAddressId;
		
		public PostalAddress() : this(Guid.NewGuid()) { }

		/// <summary>
		/// Defaults isPreferred to false, whereas Link passes null when the flag is omitted.
		/// </summary>
		public PostalAddress(Guid postalAddressId) : this(postalAddressId, false) { }
		/// <summary>
		/// Assigns the id through the property, which writes the same field that Id reads.
		/// </summary>
		public PostalAddress(Guid postalAddressId, bool isPreferred) : base(isPreferred) {
			this.PostalAddressId = postalAddressId;
		}

		[SerializableField(FieldNameForStreetAddress, FieldLengthForStreetAddress)]
		private String _streetAddress;

		[SerializableField(FieldNameForStreetAddress2, FieldLengthForStreetAddress2)]
		private String _streetAddress2;

		[SerializableField(FieldNameForState, FieldLengthForState)]
		private String _state;

		[SerializableField(FieldNameForCity, FieldLengthForCity)]
		private String _city;

		[SerializableField(FieldNameForPostalCode, FieldLengthForPostalCode)]
		private String _postalCode;

		[SerializableField(FieldNameForCountry, FieldLengthForCountry)]
		private String _country;
		[SerializableField(FieldNameForCountryCode, FieldLengthForCountryCode)]
		private String _countryCode;

		public String StreetAddress {
			get { return _streetAddress; }
			set { _streetAddress = value; }
		}

		public String StreetAddress2 {
			get { return _streetAddress2; }
			set { _streetAddress2 = value; }
		}

		public String State {
			get { return _state; }
			set { _state = value; }
		}

		public String PostalCode {
			get { return _postalCode; }
			set { _postalCode = value; }
		}

		public Guid? PostalAddressId {
			get { return _postalAddressId; }
			set { _postalAddressId = value; }
		}

		/// <summary>
		/// Backs onto the field serialized as "country", not onto the Country property below.
		/// </summary>
		public String CountryName {
			get { return _country; }
			set { _country = value; }
		}

		public String CountryCode {
			get { return _countryCode; }
			set { _countryCode = value; }
		}

		/// <summary>
		/// Passes through to CountryCode. Reading Country returns the code, and setting it
		/// overwrites the code while leaving CountryName untouched; for example, after Country =
		/// "DE", CountryCode is "DE".
		/// </summary>
		public String Country {
			get { return CountryCode; }
			set { CountryCode = value; }
		}

		public String City {
			get { return _city; }
			set { _city = value; }
		}

		public override Guid? Id {
			get { return _postalAddressId; }
			set { _postalAddressId = value; }
		}

	}
}
