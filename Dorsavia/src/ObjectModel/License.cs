/*
 * Holds a license record as a serializable object. Each private field carries a SerializableField
 * attribute that names its stored field and, for strings, gives a maximum length. The public
 * properties read and write those fields directly, with no checks. The ordering profile is kept in
 * two separate forms: a plain id, and a one-element list marked as a many-to-one relation that the
 * OrderingProfile property presents as a single value. The parameterless constructor assigns a new
 * Guid as the id, while the other constructor takes any id, including null.
 */
using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {

	[SerializableClass]
	public class License : DorsaviaObject {

		/// <summary>
		/// These names are the keys the serialization attributes below use, so renaming one changes
		/// the stored field name.
		/// </summary>
		public const string FieldNameOrderingProfileId = "orderingProfileId";
		public const string FieldNameOrderingProfile = "orderingProfile";
		public const string FieldNameLicensedItemId = "licensedItemId";
		public const string FieldNameLicensedItemCount = "licensedItemCount";
		public const string FieldNameLicenseName = "name";
		/// <summary>
		/// Length limits reach only the attribute as its second argument; the property setters do
		/// not enforce them.
		/// </summary>
		public const int FieldLengthLicenseName = 128;
		public const string FieldNameLicenseType = "type";
		public const int FieldLengthLicenseType = 256;
		public const string FieldNameLicenseDescription = "description";
		public const int FieldLengthLicenseDescription = 2048;
		public const string FieldNameLicenseOrderedDate = "orderDate";
		public const string FieldNameLicenseStartDate = "startDate";
		public const string FieldNameLicenseEndDate = "endDate";
		public const string FieldNameSubscriptionLength = "subscriptionLength";
		public const string FieldNameSubscriptionLengthUnit = "subscriptionLengthUnit";
		public const int FieldLengthSubscriptionLengthUnit = 16;

		/// <summary>
		/// Carries no SerializableField attribute and is reached only through the overridden Id.
		/// </summary>
		private Guid? _licenseId;

		public License() : this(Guid.NewGuid()) {
		}

		/// <summary>
		/// Holds at most one profile and is meant to be changed through OrderingProfile; the
		/// capacity of 1 is just a starting size. Setting OrderingProfile does not change
		/// _orderingProfileId, and setting the id does not change the list.
		/// </summary>
		[SerializableField(FieldNameOrderingProfile, SerializableFieldRelation.ManyToOne)]
		private readonly IList<Profile> _orderingProfile = new List<Profile>(1);

		[SerializableField(FieldNameOrderingProfileId)]
		private Guid? _orderingProfileId;

		[SerializableField(FieldNameLicensedItemId)]
		private Guid? _licensedItemId;

		[SerializableField(FieldNameLicensedItemCount)]
		private int? _licensedItemCount;

		[SerializableField(FieldNameLicenseName, FieldLengthLicenseName)]
		private String _name;

		[SerializableField(FieldNameLicenseType, FieldLengthLicenseType)]
		private String _type;

		[SerializableField(FieldNameLicenseDescription, FieldLengthLicenseDescription)]
		private String _description;

		[SerializableField(FieldNameLicenseOrderedDate)]
		private DateTime? _orderDate;

		[SerializableField(FieldNameLicenseStartDate)]
		private DateTime? _startDate;

		[SerializableField(FieldNameLicenseEndDate)]
		private DateTime? _endDate;

		[SerializableField(FieldNameSubscriptionLength)]
		private long? _subscriptionLength;

		[SerializableField(FieldNameSubscriptionLengthUnit, FieldLengthSubscriptionLengthUnit)]
		private String _subscriptionLengthUnit;

		/// <summary>
		/// Null is accepted and leaves Id null.
		/// </summary>
		public License(Guid? licenseId) {
			_licenseId = licenseId;
		}

		public override Guid? Id {
			get { return _licenseId; }
			set { _licenseId = value; }
		}

		public Guid? OrderingProfileId {
			get { return _orderingProfileId; }
			set { _orderingProfileId = value; }
		}

		public Guid? LicensedItemId {
			get { return _licensedItemId; }
			set { _licensedItemId = value; }
		}

		public int? LicensedItemCount {
			get { return _licensedItemCount; }
			set { _licensedItemCount = value; }
		}

		public String Name {
			get { return _name; }
			set { _name = value; }
		}

		public String LicenseType {
			get { return _type; }
			set { _type = value; }
		}

		public String Description {
			get { return _description; }
			set { _description = value; }
		}

		public DateTime? OrderDate {
			get { return _orderDate; }
			set { _orderDate = value; }
		}

		public DateTime? StartDate {
			get { return _startDate; }
			set { _startDate = value; }
		}

		public DateTime? EndDate {
			get { return _endDate; }
			set { _endDate = value; }
		}

		public long? SubscriptionLength {
			get { return _subscriptionLength; }
			set { _subscriptionLength = value; }
		}

		public String SubscriptionLengthUnit {
			get { return _subscriptionLengthUnit; }
			set { _subscriptionLengthUnit = value; }
		}

		/// <summary>
		/// The getter returns the first list entry, or null when the list is empty. The setter
		/// clears the list and then adds the value only if it is non-null, so assigning null
		/// empties the relation. For example, after setting p the getter returns p, and after
		/// setting null it returns null.
		/// </summary>
		public Profile OrderingProfile {
			get {
				Profile value = null;
				if (_orderingProfile.Count > 0) {
					value = _orderingProfile[0];
				}
				return value;
			}
			set {
				_orderingProfile.Clear();
				if (value != null) {
					_orderingProfile.Add(value);
				}
			}
		}

	}
}
