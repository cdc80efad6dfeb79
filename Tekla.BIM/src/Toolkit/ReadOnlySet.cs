/*
 * Presents any ISet<T> as read-only: counting, membership, set comparisons, copying and
 * enumeration pass straight to the wrapped set, while all eight mutating members throw
 * NotSupportedException.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class ReadOnlySet<T> : ISet<T> {
		/// <summary>
		/// Held by reference, not copied: whoever still owns the original set can change it, and
		/// those changes show through this view.
		/// </summary>
		private readonly ISet<T> set;

		public ReadOnlySet(ISet<T> set) {
			if (set == null) {
				throw new ArgumentNullException("set");
			}

			this.set = set;
		}

		public int Count {
			get { return set.Count; }
		}

		/// <summary>
		/// Reports true whatever the wrapped set would report, since this view never allows
		/// changes.
		/// </summary>
		bool ICollection<T>.IsReadOnly {
			get { return true; }
		}

		public bool Contains(T item) {
			return set.Contains(item);
		}

		public bool IsProperSubsetOf(IEnumerable<T> other) {
			return set.IsProperSubsetOf(other);
		}

		public bool IsProperSupersetOf(IEnumerable<T> other) {
			return set.IsProperSupersetOf(other);
		}

		public bool IsSubsetOf(IEnumerable<T> other) {
			return set.IsSubsetOf(other);
		}

		public bool IsSupersetOf(IEnumerable<T> other) {
			return set.IsSupersetOf(other);
		}

		public bool Overlaps(IEnumerable<T> other) {
			return set.Overlaps(other);
		}

		public bool SetEquals(IEnumerable<T> other) {
			return set.SetEquals(other);
		}

		public void CopyTo(T[] array, int arrayIndex) {
			set.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Returns the wrapped set's own enumerator, so that set's rules on changes made during a
		/// loop apply here too.
		/// </summary>
		public IEnumerator<T> GetEnumerator() {
			return set.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return set.GetEnumerator();
		}

		/// <summary>
		/// Mutators are explicit interface members, so they don't appear on ReadOnlySet&lt;T&gt;
		/// and fail only when called through an ICollection&lt;T&gt; or ISet&lt;T&gt; reference.
		/// </summary>
		void ICollection<T>.Clear() {
			throw new NotSupportedException();
		}

		void ICollection<T>.Add(T item) {
			throw new NotSupportedException();
		}

		bool ICollection<T>.Remove(T item) {
			throw new NotSupportedException();
		}

		bool ISet<T>.Add(T item) {
			throw new NotSupportedException();
		}

		void ISet<T>.ExceptWith(IEnumerable<T> other) {
			throw new NotSupportedException();
		}

		void ISet<T>.IntersectWith(IEnumerable<T> other) {
			throw new NotSupportedException();
		}

		void ISet<T>.SymmetricExceptWith(IEnumerable<T> other) {
			throw new NotSupportedException();
		}

		void ISet<T>.UnionWith(IEnumerable<T> other) {
			throw new NotSupportedException();
		}
	}
}
