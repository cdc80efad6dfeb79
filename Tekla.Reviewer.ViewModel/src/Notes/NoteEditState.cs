/*
 * Combinable note edit flags; NotModified and Unchanged share zero, and New plus Modified gives
 * 0x03.
 */
using System;

namespace Tekla.Reviewer.ViewModel.Notes
{
    [Flags]
    public enum NoteEditState
    {
        NotModified = 0x00,
        Unchanged = NotModified,
        New = 0x01,
        Modified = 0x02,
        CommentRemoved = 0x04,
        CommentAdded = 0x08,
        Deleted = 0x10
    }
}
