using System;
using System.Windows.Input;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Shows a busy cursor over the whole application until disposed, then restores the cursor
    /// that was shown before. A null cursor means the wait cursor.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
            : this(Cursors.Wait)
        {
        }

        public WaitCursor(Cursor cursor)
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor ?? Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
