using System;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Genres are used to describe the type of a media.
	/// </summary>
	[SerializableClass]
	public class Genre : DorsaviaObject {

		public Genre() {
		}

		/// <inheritdoc />
		public override Guid? Id {
			// Id always reads null and the setter discards its value, so a Genre never keeps an
			// id.
			get { return null; }
			set {}
		}
	}
}
