/*
 * Hooks file-picking events on the model list and the document list so that each asks the user for
 * files through a standard open-file dialog with multiple selection. Each handler ignores requests
 * another handler has already cancelled. It builds the dialog's filter from a string resource and
 * turns off dropping onto the main window while the dialog is open. It then either puts the chosen
 * paths on the event arguments or cancels the request. Model files are limited to the supported
 * CAD and IFC types and can start in a suggested folder; document files accept any extension.
 */
namespace Tekla.Reviewer.UserInterface.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using Microsoft.Win32;
    using Tekla.Reviewer.Resources;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Documents;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.WPF.Composition;

    [SystemComponent]
    internal sealed class ShowDialogWhenSelectingFilesToAdd : IPartImportsSatisfiedNotification
    {
        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(DocumentList))]
        public DocumentList DocumentList { get; set; }

        public void OnImportsSatisfied()
        {
            // Both handlers are attached only here, once the container has set ModelList and
            // DocumentList, so neither import is used before it is filled.
            ModelList.SelectingFileToAdd += (s, e) =>
            {
                if (e.Cancel)
                {
                    return;
                }

                var openFileDialog = new OpenFileDialog() { Multiselect = true };
                try
                {
                    // The resource string is used as a format with the pattern list as its
                    // argument; the first pair joins every supported extension into one entry,
                    // followed by one entry per format.
                    openFileDialog.Filter = string.Format(
                        Reviewer.Resources.ApplicationExtensions.FindStringResource(
                            Application.Current,
                            "ShowDialogWhenSelectingFilesToAdd.AllSupportedFiles"),
                        "(*.ifc; *.ifcXML; *.ifcZIP; *.dwg; *.dgn; *.igs; *.iges; *.skp; *.stp; *.step; *.xml; *.tczip)|" +
                            "*.ifc; *.ifcXML; *.ifcZIP; *.dwg; *.dgn; *.igs; *.iges; *.skp; *.stp; *.step; *.xml; *.tczip" +
                        "|IFC files (*.ifc; *.ifcXML; *.ifcZIP)|*.ifc;*.ifcXML;*.ifcZIP" +
                        "|DWG files (*.dwg)|*.dwg" +
                        "|DGN files (*.dgn)|*.dgn" +
                        "|Sketchup files (*.skp)|*.skp" +
                        "|IGES files (*.igs; *.iges)|*.igs; *.iges" +
                        "|STEP files (*.stp; *.step)|*.stp; *.step" +
                        "|Web viewer files (*.xml)|*.xml");
                    // FilterIndex is one-based, so 1 selects the combined all-supported entry.
                    openFileDialog.FilterIndex = 1;
                }
                catch (System.Exception)
                {
                }

                // The main window stops accepting drops while the modal dialog is open and takes
                // them again once it returns.
                Application.Current.MainWindow.AllowDrop = false;
                if (!string.IsNullOrEmpty(e.DefaultPath))
                {
                    openFileDialog.InitialDirectory = e.DefaultPath;
                }

                var showDialogResult = openFileDialog.ShowDialog(Application.Current.MainWindow);
                // A null result (closed without a choice) or false both cancel the request, so no
                // paths are handed on.
                if (showDialogResult.GetValueOrDefault() && showDialogResult.HasValue)
                {
                    e.Paths = openFileDialog.FileNames;
                }
                else
                {
                    e.Cancel = true;
                }

                Application.Current.MainWindow.AllowDrop = true;
            };

            DocumentList.SelectingFileToAdd += (s, e) =>
            {
                if (e.Cancel)
                {
                    return;
                }

                var openFileDialog = new OpenFileDialog() { Multiselect = true };
                try
                {
                    openFileDialog.Filter = string.Format(
                        Reviewer.Resources.ApplicationExtensions.FindStringResource(
                            Application.Current,
                            "ShowDialogWhenSelectingFilesToAdd.AllFiles"),
                        "(*.*)|*.*");
                }
                catch (System.Exception)
                {
                }

                Application.Current.MainWindow.AllowDrop = false;
                // Unlike the model dialog, this one is shown without an owner window and without a
                // starting folder.
                var showDialogResult = openFileDialog.ShowDialog();
                if (showDialogResult.GetValueOrDefault() && showDialogResult.HasValue)
                {
                    e.Paths = openFileDialog.FileNames;
                }
                else
                {
                    e.Cancel = true;
                }

                Application.Current.MainWindow.AllowDrop = true;
            };
        }
    }
}
