/*
 * Answers ProjectManagement's request for a file to import by showing a single-selection open
 * dialog. The filter lists package and model extensions together first, then each group on its
 * own, then all files. A confirmed choice is written to the event's Path; anything else sets
 * Cancel. The handler is attached in OnImportsSatisfied, so ProjectManagement must be imported
 * first.
 */
#region

using System.ComponentModel.Composition;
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
    ///     Provides dialog handling when selecting a project file to be imported.
    /// </summary>
    [SystemComponent]
    public sealed class ShowDialogWhenSelectingFileToImport : IPartImportsSatisfiedNotification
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
            ProjectManagement.SelectingFileToImport += (s, e) =>
                {
                    // A space separates patterns in each visible label and a semicolon separates
                    // them in each pattern part.
                    const string filterSeparator = " ";
                    const string fileExtensionSeparator = ";";

                    var packageExtensions = new[] {"*" + Tekla.Reviewer.Services.ProjectPackaging.TbpPackage.PackageExtension};
                    // Each model extension is turned into a wildcard pattern by prefixing "*".
                    var modelExtensions = ModelFile.ModelFileExtensions.Select(i => "*" + i).ToArray();
                    // The package pattern comes first, followed by the model patterns in their
                    // original order.
                    var supportedExtensions = packageExtensions.Concat(modelExtensions).ToArray();

                    var filter = new StringBuilder();
                    // With package extension E and model extensions M1 and M2, this produces
                    // "Supported files (*E *M1 *M2)|*E;*M1;*M2".
                    filter.AppendFormat("Supported files ({0})|{1}", string.Join(filterSeparator, supportedExtensions),
                        string.Join(fileExtensionSeparator, supportedExtensions));
                    filter.Append('|');
                    filter.AppendFormat("Package files ({0})|{1}",
                        string.Join(filterSeparator, packageExtensions),
                        string.Join(fileExtensionSeparator, packageExtensions));
                    filter.Append('|');
                    filter.AppendFormat("Model files ({0})|{1}",
                        string.Join(filterSeparator, modelExtensions), string.Join(fileExtensionSeparator, modelExtensions));
                    filter.Append('|');
                    filter.Append("All files (*.*)|*.*");

                    // FilterIndex 1 preselects the combined "Supported files" entry;
                    // RestoreDirectory puts the current directory back afterwards.
                    var dialog = new OpenFileDialog
                        {
                            Filter = filter.ToString(),
                            Multiselect = false,
                            FilterIndex = 1,
                            RestoreDirectory = true
                        };
                    var result = dialog.ShowDialog();
                    // Only an explicit true (OK) result counts; false or null means the dialog was
                    // dismissed.
                    if (result.GetValueOrDefault() && result != null)
                    {
                        e.Path = dialog.FileName;
                    }
                    else
                    {
                        // Tells the caller to abandon the import.
                        e.Cancel = true;
                    }
                };
        }
    }
}
