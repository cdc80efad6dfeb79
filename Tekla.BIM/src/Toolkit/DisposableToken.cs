/*
 * Turns a cleanup action into an IDisposable that runs it at most once; the + operator chains
 * tokens so that one Dispose runs the left token's cleanup first, then the added one's.
 */
namespace Tekla {
	using System;

	public sealed class DisposableToken : IDisposable {
		private Action disposed;

		public DisposableToken() {
		}

		public DisposableToken(Action disposed) {
			this.disposed = disposed;
		}

		public static DisposableToken operator +(DisposableToken disposableToken, IDisposable disposable) {
			if (disposable == null) {
				return disposableToken;
			}

			if (disposableToken == null || disposableToken == None) {
				return new DisposableToken(disposable.Dispose);
			}

			return new DisposableToken(() => {
				disposableToken.Dispose();
				disposable.Dispose();
			});
		}

		public void Dispose() {
			if (disposed != null) {
				try {
					disposed();
				} finally {
					// Cleared even when the action throws, so later Dispose calls do nothing.
					disposed = null;
				}
			}
		}

		public static readonly DisposableToken None = new DisposableToken();
	}
}
