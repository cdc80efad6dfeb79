/*
 * A bare entity whose only state is a nullable id, null until set, with no serialization
 * attributes.
 */
using System;

namespace Dorsavia.ObjectModel {

	public class ObjectConsumption : DorsaviaObject {

		private Guid? _id;

		public override Guid? Id {
			get { return _id; }
			set { _id = value; }
		}

		public ObjectConsumption() {
		}

	}
}
