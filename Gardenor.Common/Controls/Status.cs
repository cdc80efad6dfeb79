/*
 * The two states that BaseForm reports, and the event arguments that carry the new state when it
 * changes.
 */
using System;

namespace Gardenor.Common.Controls
{
    public enum Status
    {
        Ready,
        Busy,
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(Status status)
        {
            Status = status;
        }

        public Status Status { get; private set; }
    }
}
