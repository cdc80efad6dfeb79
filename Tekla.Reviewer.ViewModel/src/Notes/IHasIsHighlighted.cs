namespace Tekla.Reviewer.ViewModel.Notes
{
  /// <summary>Represents an item that can be highlighted.</summary>
  public interface IHasIsHighlighted
  {
    /// <summary>Gets or sets value indicating whether the item is highlighted.</summary>
    bool IsHighlighted { get; set; }
  }
}
