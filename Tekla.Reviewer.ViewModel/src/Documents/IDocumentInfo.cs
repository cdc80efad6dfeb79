namespace Tekla.Reviewer.ViewModel.Documents
{
  using System.Collections.Generic;
  /// <summary>ViewModel of a document.</summary>
  public interface IDocumentInfo : IMarkupInfo, IEntityContainer
  {
    /// <summary>Gets the documents.</summary>
    /// <value>An enumeration of associated documents. Always returns the same, never empty sequence.</value>
    /// <remarks>Name does not fit here, but it is used widely by the markups metadata mechanism.</remarks>
    IEnumerable<Document> Primitives { get; }
  }
}
