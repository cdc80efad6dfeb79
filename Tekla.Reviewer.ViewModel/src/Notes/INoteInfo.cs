namespace Tekla.Reviewer.ViewModel.Notes
{
  using System.Collections.Generic;

  /// <summary>Represents ViewModel of the Review Note.</summary>
  public interface INoteInfo : IMarkupInfo, IEntityContainer
  {
    /// <summary>Gets the Review Notes.</summary>
    /// <value>Read-only collection of Review Notes.</value>
    IEnumerable<Primitives.Note> Primitives { get; }
  }
}
