using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Base class for features.
	/// </summary>
	public class FeatureBase : DorsaviaObject {
		/// <summary>
		/// Unlike the other model classes here, this one has no SerializableClass attribute, and
		/// its fields have no SerializableField attributes.
		/// </summary>
		private Guid? _id;

		/// <inheritdoc />
		public override Guid? Id {
			get { return _id; }
			set { _id = value; }
		}

		private string _key;

		/// <summary>
		/// Gets or sets the key of this <see cref="FeatureBase" /> object.
		/// </summary>
		/// <value>
		/// The key.
		/// </value>
		public string Key {
			get { return _key; }
			set { _key = value; }
		}

		public FeatureBase() {}
	}
}
