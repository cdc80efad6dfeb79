using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Notes
{
    public interface INoteIndicators : IPrimitiveIndicators<Note>
    {
    }
}
