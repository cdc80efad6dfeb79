/*
 * Persisted object whose only state is a nullable Guid, exposed through Id.
 */
using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	[SerializableClass]
	public class Category : DorsaviaObject {
		private Guid? _id;

		/// <inheritdoc />
		public override Guid? Id {
			get { return _id; }
			set { _id = value; }
		}

		public Category() {}
	}
}
