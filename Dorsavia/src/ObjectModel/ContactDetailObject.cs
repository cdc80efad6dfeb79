using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Abstract base class for contact details.
	/// </summary>
	[SerializableClass]
	public abstract class ContactDetailObject : DorsaviaObject {
		/// <summary>
		/// Field name for contact details id. Value: contactDetailsId.
		/// </summary>
		public const string FieldNameForContactDetailsId = "contactDetailsId";
		/// <summary>
		/// Field name for preferred flag. Value: isPreferred.
		/// </summary>
		public const string FieldNameForIsPreferred = "isPreferred";
		/// <summary>
		/// Field name for contact details. Value: contactDetails.
		/// </summary>
		public const string FieldNameForContactDetails = "contactDetails";

		[SerializableField(FieldNameForContactDetailsId)]
		private Guid? _contactDetailsId;
		/// <summary>
		/// Gets or sets a value indicating whether this instance is preferred.
		/// </summary>
		/// <value>
		/// <c>true</c> if preferred; otherwise, <c>false</c>.
		/// </value>
		[SerializableField(FieldNameForIsPreferred)]
		private bool? _preferred = false;

		/// <summary>
		/// Unlike ContactDetails, this attribute names no relation type.
		/// </summary>
		[SerializableField(FieldNameForContactDetails)]
		private IList<ContactDetails> _contactDetails = new List<ContactDetails>(1);

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetailObject" /> class.
		/// </summary>
		protected ContactDetailObject() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetailObject" /> class.
		/// </summary>
		/// <param name="contactDetailsId">The contact details id.</param>
		protected ContactDetailObject(Guid? contactDetailsId) : this(contactDetailsId, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetailObject" /> class.
		/// </summary>
		/// <param name="isPreferred">if set to <c>true</c> [is preferred].</param>
		protected ContactDetailObject(bool? isPreferred) : this(null, isPreferred) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ContactDetailObject" /> class.
		/// </summary>
		/// <param name="contactDetailsId">The contact details id.</param>
		/// <param name="isPreferred">if set to <c>true</c> [is preferred].</param>
		protected ContactDetailObject(Guid? contactDetailsId, bool? isPreferred) {
			_contactDetailsId = contactDetailsId;
			// The Guid-only constructor passes null for isPreferred, which overwrites the false
			// initializer. Only the parameterless constructor keeps false.
			_preferred = isPreferred;
		}

		public bool? Preferred {
			get { return _preferred; }
			set { _preferred = value; }
		}

		/// <summary>
		/// Gets or sets the contact details id of this <see cref="ContactDetailObject" /> object.
		/// </summary>
		/// <value>
		/// The contact details id.
		/// </value>
		public Guid? ContactDetailsId {
			get { return _contactDetailsId; }
			set { _contactDetailsId = value; }
		}

		/// <summary>
		/// Gets the parent contact details of this contact detail object.
		/// </summary>
		/// <value>
		/// The parent contact details.
		/// </value>
		public IList<ContactDetails> ContactDetails {
			get { return _contactDetails; }
		}

		/// <summary>
		/// Gets or sets the parent contact details of this <see cref="ContactDetailObject" /> object.
		/// </summary>
		/// <value>
		/// The parent.
		/// </value>
		public ContactDetails ParentContactDetails {
			// Returns the first entry, or null when the list is null or empty. Any later entries
			// are ignored.
			get {
				ContactDetails result = null;
				if ((_contactDetails != null) && (_contactDetails.Count > 0)) {
					result = _contactDetails[0];
				}
				return result;
			}
			// Replaces every entry with the single value. A null value is still added, so Count
			// becomes 1 while the getter returns null.
			set {
				if (_contactDetails == null) {
					_contactDetails = new List<ContactDetails>(1);
				} else {
					_contactDetails.Clear();
				}
				_contactDetails.Add(value);
			}
		}

		/// <summary>
		/// Clears the list, then copies the given entries in order, so later changes to the
		/// argument do not show here. A null argument leaves the list empty. Passing this object's
		/// own ContactDetails also empties it, because it is cleared before the copy.
		/// </summary>
		public void SetParentContactDetails(IList<ContactDetails> contactDetails) {
			if (_contactDetails == null) {
				_contactDetails = new List<ContactDetails>(2);
			}
			_contactDetails.Clear();
			if (contactDetails != null) {
				foreach (ContactDetails curr in contactDetails) {
					_contactDetails.Add(curr);
				}
			}
		}
	}
}
