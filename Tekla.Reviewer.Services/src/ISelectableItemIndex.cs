namespace Tekla.Reviewer.Services
{
  /// <summary>
  /// Finds the selectable entity of a part identifier or a reference object.
  /// </summary>
  public interface ISelectableItemIndex : ISelectableEntityIndex
  {
  }
}
