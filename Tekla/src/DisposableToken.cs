/*
 * Runs a supplied action on the first Dispose and then clears it, so later Dispose calls do
 * nothing. Empty holds a null action and does nothing on any call.
 */
namespace Tekla
{
    using System;

    public sealed class DisposableToken : IDisposable
    {
        public static readonly DisposableToken Empty = new DisposableToken(null);

        public DisposableToken(Action disposing)
        {
            this.disposing = disposing;
        }

        public void Dispose()
        {
            if (disposing != null)
            {
                disposing();
                disposing = null;
            }
        }

        private Action disposing;
    }
}
