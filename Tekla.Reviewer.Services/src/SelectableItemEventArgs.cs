namespace Tekla.Reviewer.Services
{
  using System;
  using Tekla.Common.Geometry;

  /// <summary>
  /// An item the mouse acted on in the view, with the mouse position and the size of the view.
  /// </summary>
  public class SelectableItemEventArgs : EventArgs
  {
    public SelectableItemEventArgs(Vector2 mousePosition, Vector2 viewSize, ISelectableItem selectableItem)
    {
      MousePosition = mousePosition;
      ViewSize = viewSize;
      SelectableItem = selectableItem;
    }

    public Vector2 MousePosition { get; private set; }

    public Vector2 ViewSize { get; private set; }

    public ISelectableItem SelectableItem { get; private set; }
  }
}
