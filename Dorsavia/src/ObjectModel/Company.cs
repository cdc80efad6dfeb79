/*
 * Company holds a profile's employer or organisation data. Scalar details (name, description,
 * founding date, logo URI, competencies, country and primary market segment) sit in serializable
 * fields, each tagged with a field-name constant and, for text and URI values, a length constant.
 * Profiles, placemarks and contact details are kept in readonly lists tagged as many-to-many or
 * one-to-many relations. The parameterless constructor assigns a fresh Guid. CompanyId and Id read
 * and write the same backing field.
 */
using System;
using System.Collections.Generic;

using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Implements a company that may contain multiple profiles, placemarks
	/// and other information.
	/// </summary>
	[SerializableClass]
	public class Company : DorsaviaObject {

		public const string FieldNameForCompanyName = "companyName";
		public const int FieldLengthForCompanyName = 128;
		[SerializableField(FieldNameForCompanyName, Company.FieldLengthForCompanyName)]
		private string _companyName;

		public const string FieldNameForDescription = "description";
		public const int FieldLengthForDescription = 4096;
		[SerializableField(FieldNameForDescription, Company.FieldLengthForDescription)]
		private string _description;

		public const string FieldNameForFounded = "founded";
		[SerializableField(FieldNameForFounded)]
		private DateTime? _founded;

		public const string FieldNameForLogoUrl = "logoUrl";
		public const int FieldLengthForLogoUrl = 2048;
		[SerializableField(FieldNameForLogoUrl, Company.FieldLengthForLogoUrl)]
		private Uri _logoUrl;

		/// <summary>
		/// These three name and length pairs are declared here, but their attributes are applied to
		/// fields further down.
		/// </summary>
		public const string FieldNameForPrimaryMarketSegment = "primaryMarketSegment";
		public const int FieldLengthForPrimaryMarketSegment = 2048;

		public const string FieldNameForCountry = "country";
		public const int FieldLengthForCountry = 128;

		public const string FieldNameForCompetencies = "competencies";

		public const int FieldLengthForCompetencies = 1024;

		/// <summary>
		/// Field name for contact details. Value: contactDetails.
		/// </summary>
		public const string FieldNameForContactDetails = "contactDetails";

		/// <summary>
		/// Not tagged as serializable; it backs both CompanyId and the overridden Id.
		/// </summary>
		private Guid? _companyId;

		[SerializableField(FieldNameForCompetencies, Company.FieldLengthForCompetencies)]
		private string _competencies;

		[SerializableField(FieldNameForCountry, Company.FieldLengthForCountry)]
		private string _country;

		[SerializableField(FieldNameForPrimaryMarketSegment, Company.FieldLengthForPrimaryMarketSegment)]
		private string _primaryMarketSegment;

		/// <summary>
		/// Default constructor
		/// </summary>
		public Company()
			: this(Guid.NewGuid()) {}

		/// <summary>
		/// A null id is stored as is, so Id stays null until a caller assigns one.
		/// </summary>
		public Company(Guid? id)
			: base() {
			_companyId = id;
		}

		/// <summary>
		/// The relation lists are readonly and created non-null, so callers change their contents
		/// and never replace the list.
		/// </summary>
		[SerializableField("profiles", SerializableFieldRelation.ManyToMany)]
		private readonly IList<Profile> _profiles = new List<Profile>();

		[SerializableField("placemarks", SerializableFieldRelation.ManyToMany)]
		private readonly IList<Placemark<Company>> _placemarks = new List<Placemark<Company>>(1);

		/// <summary>
		/// The relation name is a literal equal to FieldNameForContactDetails, so both must be
		/// renamed together.
		/// </summary>
		[SerializableField("contactDetails", SerializableFieldRelation.OneToMany)]
		private readonly IList<ContactDetails> _contactDetails = new List<ContactDetails>(1);

		/// <summary>
		/// Setting either CompanyId or Id changes the other, because both use _companyId.
		/// </summary>
		public Guid? CompanyId {
			get { return _companyId; }
			set { _companyId = value; }
		}

		public string CompanyName {
			get { return _companyName; }
			set { _companyName = value; }
		}

		public string Description {
			get { return _description; }
			set { _description = value; }
		}

		public string Competencies {
			get { return _competencies; }
			set { _competencies = value; }
		}

		public string Country {
			get { return _country; }
			set { _country = value; }
		}

		public DateTime? Founded {
			get { return _founded; }
			set { _founded = value; }
		}

		public Uri LogoUrl {
			get { return _logoUrl; }
			set { _logoUrl = value; }
		}

		/// <summary>
		/// Gets the profiles.
		/// </summary>
		/// <value>
		/// The profiles.
		/// </value>
		public IList<Profile> Profiles {
			// Returns the live list, so adding or removing items changes this company's relations
			// directly.
			get { return _profiles; }
		}

		/// <summary>
		/// Gets the placemarks.
		/// </summary>
		/// <value>
		/// The placemarks.
		/// </value>
		public IList<Placemark<Company>> Placemarks {
			get { return _placemarks; }
		}

		/// <inheritdoc />
		public override Guid? Id {
			get { return _companyId; }
			set { _companyId = value; }
		}

		public string PrimaryMarketSegment {
			get { return _primaryMarketSegment; }
			set { _primaryMarketSegment = value; }
		}

		/// <summary>
		/// Gets the contact details.
		/// </summary>
		/// <value>
		/// The contact details.
		/// </value>
		public IList<ContactDetails> ContactDetails {
			get { return _contactDetails; }
		}
	}
}
