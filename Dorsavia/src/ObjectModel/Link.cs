/*
 * A contact detail holding a single Uri, serialized under "value" with a 2048 limit. Every
 * constructor overload funnels into the four-argument one. Where an overload omits them, it fills
 * in a new Guid, a null preference flag and a null contact-details id. LinkId and Id read and
 * write the same field.
 */
using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {

	[SerializableClass]
	public class Link : ContactDetailObject {
		public const String FieldNameForValue = "value";
		public const int FieldLengthForValue = 2048;

		private Guid? _linkId;
		
		public Link() : this(Guid.NewGuid()) { }

		public Link(Uri link) : this(Guid.NewGuid(), link) { }
		
		public Link(Guid linkId) : this(linkId, null) { }

		public Link(Uri link, Guid? contactDetailsId) : this(Guid.NewGuid(), link, null, contactDetailsId) { }

		public Link(Guid linkId, Uri link) : this(linkId, link, null, null) { }
		
		public Link(Guid linkId, Uri url, bool? isPreferred) : this(linkId, url, isPreferred, null) { }

		/// <summary>
		/// isPreferred and contactDetailsId go to the base constructor; url may be null.
		/// </summary>
		public Link(Guid linkId, Uri url, bool? isPreferred, Guid? contactDetailsId) : base(contactDetailsId, isPreferred) {
			_linkId = linkId;
			_value = url;
		}

		[SerializableField(FieldNameForValue, FieldLengthForValue)]
		private Uri _value;

		public Uri Value {
			get { return _value; }
			set { _value = value; }
		}

		public Guid? LinkId {
			get { return _linkId; }
			set { _linkId = value; }
		}
		
		public override Guid? Id {
			get { return _linkId; }
			set { _linkId = value; }
		}

	}
}
