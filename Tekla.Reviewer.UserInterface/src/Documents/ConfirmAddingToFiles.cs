/*
 * Asks the user before a file added to the document list would replace a file the project already
 * holds, and cancels the addition unless they confirm. Once the imports are set, two handlers are
 * attached to the DocumentList AddingToFiles event: one checks the project's document files
 * against the target path, the other its model files. A handler shows its dialog only when a
 * matching entry exists and the target file is present on disk. Any answer other than OK sets
 * Cancel on the shared event arguments, and each handler checks that flag first.
 */
namespace Tekla.Reviewer.UserInterface.Documents
{
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using Tekla.WPF.Controls;

    using ViewModel.Documents;
    using ViewModel.Shell;

    using Reviewer.Primitives;
    using Tekla.WPF.Composition;
    using Resources;

    [SystemComponent]
    internal sealed class ConfirmAddingToFiles : IPartImportsSatisfiedNotification
    {
        #region Import
        
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get;  set; }

        [Import(typeof(DocumentList))]
        public DocumentList DocumentList { private get; set; }

        #endregion

        public void OnImportsSatisfied()
        {
            // Document paths are compared with ==, an ordinal case-sensitive match, so "C:\A.pdf"
            // and "c:\a.pdf" count as different files here.
            DocumentList.AddingToFiles += (s, e) =>
                                              {
                                                  // If the addition is already cancelled, the user is
                                                  // not asked again for the same file.
                                                  if (e.Cancel)
                                                  {
                                                      return;
                                                  }

                                                  DocumentFile foundDocument =
                                                    ProjectData.DocumentFiles.Where(p => p.Location == e.PathToTargetFile).FirstOrDefault();

                                                  if (foundDocument != null && File.Exists(e.PathToTargetFile))
                                                  {
                                                      if (ShowConfirmReplaceDialog(foundDocument) != WpfMessageBoxResult.OK)
                                                      {
                                                          e.Cancel = true;
                                                      }
                                                  }

                                              };

            // Unlike document paths, model paths match while ignoring case under the invariant
            // culture.
            DocumentList.AddingToFiles += (s, e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }

                    var modelFile = ProjectData.ModelFiles
                                               .FirstOrDefault(i => string.Equals(i.Location, e.PathToTargetFile, 
                                                                                        System.StringComparison.InvariantCultureIgnoreCase));

                    // A listed model path whose file is absent from disk raises no question and
                    // leaves Cancel unchanged.
                    if (modelFile != null && File.Exists(e.PathToTargetFile))
                    {
                        // Any result other than OK cancels the addition.
                        if (ShowConfirmReplaceModelDialog(modelFile) != WpfMessageBoxResult.OK)
                        {
                            e.Cancel = true;
                        }
                    }
                };
        }

        private static WpfMessageBoxResult ShowConfirmReplaceDialog(ReferencePrimitive document)
        {
            string name = document.Name;

            // A null or empty Name falls back to the file location, so the message shows the path
            // instead.
            if (string.IsNullOrEmpty(name))
            {
                name = document.Location;
            }

            // The localized text is a format string whose {0} receives the chosen name.
            string text = string.Format(Application.Current.FindStringResource("ConfirmAddingToFiles.DocumentAlreadyExists"), name);

            return ViewModel.Shell.MessageBox.ShowQuestion(text, "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmAddingToFiles.DocumentExistsHeader"), MessageBoxButton.OKCancel);
        }

        private static WpfMessageBoxResult ShowConfirmReplaceModelDialog(ReferencePrimitive modelFile)
        {
            string name = modelFile.Name;

            if (string.IsNullOrEmpty(name))
            {
                name = modelFile.Location;
            }

            string text = string.Format(Application.Current.FindStringResource("ConfirmAddingToFiles.ModelAlreadyExists"), name); 

            return ViewModel.Shell.MessageBox.ShowQuestion(text, "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmAddingToFiles.ModelExistsHeader"), MessageBoxButton.OKCancel);
        }
    }
}
