using System;
using System.Collections.Generic;
using Dorsavia.Types;


namespace Dorsavia.ObjectModel {
	/// <summary>
	/// Implements a comment that can be attached to one or many objects.
	/// </summary>
	/// <typeparam name="T">
	/// Type of the commented objects. Used when commentedObjects is
	/// deserialized.
	/// </typeparam>
	[SerializableClass]
	public class Comment<T> : DorsaviaObject {
		/// <summary>
		/// CommentId and Id read and write this one field, so setting either one changes both.
		/// </summary>
		private Guid? _commentId;

		[SerializableField("value", 4096)]
		private string _value;

		/// <summary>
		/// The list is created here and never reassigned in this class. CommentedObjects returns
		/// this same instance, so callers change it in place.
		/// </summary>
		[SerializableField("commentedObjects")]
		private IList<T> _commentedObjects = new List<T>();

		public Comment() {}

		public Guid? CommentId {
			get { return _commentId; }
			set { _commentId = value; }
		}

		public string Value {
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Gets the commented objects.
		/// </summary>
		/// <value>
		/// The commented objects.
		/// </value>
		public IList<T> CommentedObjects {
			get { return _commentedObjects; }
		}

		/// <inheritdoc />
		public override Guid? Id {
			get { return _commentId; }
			set { _commentId = value; }
		}
	}
}
