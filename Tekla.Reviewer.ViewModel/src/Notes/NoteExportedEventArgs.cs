/*
 * Carries a note export's mode and note count to event handlers, and both are set only by the
 * constructor.
 */
namespace Tekla.Reviewer.ViewModel.Notes
{
  using System;

  public class NoteExportedEventArgs : EventArgs
  {
    public NoteExportedEventArgs(NoteExportMode exportMode, int numberOfNotes)
    {
      this.ExportMode = exportMode;
      this.NumberOfNotes = numberOfNotes;
    }

    public int NumberOfNotes { get; private set; }

    public NoteExportMode ExportMode { get; private set; }
  }
}
