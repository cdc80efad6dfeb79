/*
 * Collects non-null disposables; Dispose disposes them in the order they were added, and
 * ToDisposableToken moves the items returned by RemoveAll into a DisposableToken that disposes
 * them when it is disposed.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public sealed class DisposableTokenBuilder : IDisposable, IEnumerable<IDisposable> {
		private readonly List<IDisposable> disposables = new List<IDisposable>();

		public void Add(IDisposable disposable) {
			if (disposable == null) {
				// Nulls are rejected here so that Dispose and the token can call Dispose on every
				// item without checks.
				throw new ArgumentNullException("disposable");
			}

			disposables.Add(disposable);
		}

		public void Dispose() {
			disposables.ForEach(i => i.Dispose());
		}

		public IEnumerator<IDisposable> GetEnumerator() {
			return disposables.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return disposables.GetEnumerator();
		}

		public DisposableToken ToDisposableToken() {
			var disposablesItems = disposables.RemoveAll();
			return new DisposableToken(() => disposablesItems.ForEach(i => i.Dispose()));
		}
	}
}
