/*
 * A lookless WPF control for notes, drawn by the default style keyed to its own type.
 */
namespace Tekla.Reviewer.UserInterface.Notes
{
	using System.Windows;
	using System.Windows.Controls;

	internal class NoteView : Control
	{
		static NoteView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NoteView), new FrameworkPropertyMetadata(typeof(NoteView)));
		}

		public NoteView()
		{
		}
	}
}
