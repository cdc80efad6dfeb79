using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Documents
{
    public interface IDocumentIndicators : IPrimitiveIndicators<DocumentFile>
    {
    }
}
