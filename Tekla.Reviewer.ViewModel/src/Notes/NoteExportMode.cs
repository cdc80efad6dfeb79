/*
 * Chooses whether notes are exported to a file or by email.
 */
namespace Tekla.Reviewer.ViewModel.Notes
{
	public enum NoteExportMode
	{
		File,
		Email
	}
}
