/*
 * A disposable type built from a message; its constructor and Dispose have empty bodies.
 */
namespace Tekla.Diagnostics
{
    using System;

    public class PerformanceTracer : IDisposable
    {
        public PerformanceTracer(string message)
        {
        }

        public void Dispose()
        {
        }
    }
}
