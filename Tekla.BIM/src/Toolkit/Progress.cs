/*
 * Delivers progress reports to a handler by posting each value to the synchronization context that
 * was current when the instance was built, or to a default one when none was.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Threading;

	public sealed class Progress<T> : IProgress<T> {
		private readonly Action<T> handler;
		/// <summary>
		/// A plain SynchronizationContext posts to the thread pool, so without a captured context
		/// the handler runs on pool threads and calls may overlap.
		/// </summary>
		private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();

		public Progress(Action<T> handler) {
			if (handler == null) {
				throw new ArgumentNullException("handler");
			}

			this.handler = handler;
		}

		void IProgress<T>.Report(T value) {
			synchronizationContext.Post(InvokeHandler, value);
		}

		private void InvokeHandler(object value) {
			handler((T)value);
		}
	}
}
