namespace Tekla.Reviewer.UserInterface.Notes
{
    using System.ComponentModel.Composition;
    using Microsoft.Win32;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Asks for the BCF file when notes are exported to a file or imported from one.
    /// </summary>
    [SystemComponent]
    public sealed class ShowDialogWhenSelectingNoteFile : IPartImportsSatisfiedNotification
    {
        private const string Filter = "BCF files (*" + NotePackaging.BcfFormatExtension + ")|*" + NotePackaging.BcfFormatExtension + "|All files (*.*)|*.*";

        [Import(typeof(NotePackaging))]
        public NotePackaging NotePackaging { get; set; }

        public void OnImportsSatisfied()
        {
            NotePackaging.SelectingFileToExport += (s, e) =>
                Select(new SaveFileDialog { Filter = Filter, DefaultExt = NotePackaging.BcfFormatExtension, ValidateNames = true, CheckPathExists = true, RestoreDirectory = true }, e);
            NotePackaging.SelectingFileToImport += (s, e) =>
                Select(new OpenFileDialog { Filter = Filter, CheckFileExists = true, RestoreDirectory = true }, e);
        }

        private static void Select(FileDialog dialog, SelectPathEventArgs e)
        {
            // Only an explicit true is a choice; a dismissed dialog cancels the export or import.
            if (dialog.ShowDialog() == true)
            {
                e.Path = dialog.FileName;
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
