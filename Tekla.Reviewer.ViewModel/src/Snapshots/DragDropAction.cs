/*
 * Drag-drop outcomes: none, insert before, insert after, or combine.
 */
namespace Tekla.Reviewer.ViewModel.Snapshots
{
	public enum DragDropAction
	{
		None,
		InsertBefore,
		InsertAfter,
		Combine
	}
}
