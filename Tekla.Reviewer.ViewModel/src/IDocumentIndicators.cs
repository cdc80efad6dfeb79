namespace Tekla.Reviewer
{
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// The markers of documents on the objects they are linked to.
    /// </summary>
    public interface IDocumentIndicators : IPrimitiveIndicators<DocumentFile>
    {
    }
}
