using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// A row of the note list, a note or one of its comments, with the note it belongs to.
    /// </summary>
    public interface INoteListItem
    {
        Note Note { get; }
    }
}
