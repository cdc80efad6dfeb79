/*
 * Answers ProjectManagement's request for an export target by showing a save dialog. The dialog is
 * filtered to the project package extension and suggests the project name, with unusable
 * characters replaced, as the file name. A confirmed choice is written to the event's Path;
 * anything else sets Cancel. The handler is attached in OnImportsSatisfied, so ProjectManagement
 * must be imported first.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.WPF.Composition;

#endregion

namespace Tekla.Reviewer.UserInterface.Projects
{
    /// <summary>
    ///     Provides dialog handling when selecting a project file path to be exported.
    /// </summary>
    [SystemComponent]
    public sealed class ShowDialogWhenSelectingFileToExport : IPartImportsSatisfiedNotification
    {
        /// <summary>
        ///     Gets/sets the project management.
        /// </summary>
        [Import(typeof (ProjectManagement))]
        public ProjectManagement ProjectManagement { get; set; }

        /// <summary>
        ///     Called when all imports are satisfied
        /// </summary>
        public void OnImportsSatisfied()
        {
            ProjectManagement.SelectingFileToExport += (s, e) =>
                {
                    // A space separates patterns in the visible label and a semicolon separates
                    // them in the pattern part.
                    const string filterSeparator = " ";
                    const string fileExtensionSeparator = ";";

                    var packgeExtensions = new[] {"*" + Tekla.Reviewer.Services.ProjectPackaging.TbpPackage.PackageExtension};

                    var filter = new StringBuilder();
                    // Builds the "label|patterns" pairs that SaveFileDialog expects; for a package
                    // extension E the whole filter is "Package files (*E)|*E|All files (*.*)|*.*".
                    filter.AppendFormat("Package files ({0})|{1}", string.Join(filterSeparator, packgeExtensions),
                        string.Join(fileExtensionSeparator, packgeExtensions));
                    filter.Append('|');
                    filter.Append("All files (*.*)|*.*");

                    // Each invalid path character, and then each invalid file name character,
                    // becomes an underscore, so a project named "A/B" is suggested as "A_B".
                    var fileName = Path.GetInvalidPathChars().Aggregate(e.Project.Name,
                        (current, invalidChar) => current.Replace(invalidChar, '_'));
                    fileName = Path.GetInvalidFileNameChars().Aggregate(fileName,
                        (current, invalidChar) => current.Replace(invalidChar, '_'));

                    // FilterIndex is 1-based, so the package filter is preselected;
                    // RestoreDirectory puts the process's current directory back after the dialog
                    // closes.
                    var dialog = new SaveFileDialog
                        {
                            Filter = filter.ToString(),
                            FilterIndex = 1,
                            ValidateNames = true,
                            CheckPathExists = true,
                            RestoreDirectory = true,
                            FileName = fileName
                        };
                    var result = dialog.ShowDialog();
                    // Only an explicit true (OK) result counts; false or null means the user
                    // dismissed the dialog.
                    if (result.GetValueOrDefault() && result != null)
                    {
                        e.Path = dialog.FileName;
                    }
                    else
                    {
                        // Tells the caller to abandon the export.
                        e.Cancel = true;
                    }
                };
        }
    }
}
