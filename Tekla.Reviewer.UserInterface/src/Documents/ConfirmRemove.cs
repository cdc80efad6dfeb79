/*
 * Asks the user to confirm before a document is removed from the document list, and cancels the
 * removal unless the answer is OK. The question names the document, or its location when it has no
 * name, together with the active project.
 */
namespace Tekla.Reviewer.UserInterface.Documents
{
    using System.ComponentModel.Composition;
    using System.Windows;

    using Tekla.WPF.Controls;

    using ViewModel.Documents;
    using ViewModel.Projects;
    using ViewModel.Shell;

    using Tekla.Reviewer.Primitives;
    using Tekla.WPF.Composition;
    using Resources;

    [SystemComponent]
    internal sealed class ConfirmRemove : IPartImportsSatisfiedNotification
    {
        #region Import
        
        [Import(typeof(DocumentList))]
        public DocumentList DocumentList { private get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { private get; set; }

        #endregion
        
        public void OnImportsSatisfied()
        {
            DocumentList.Removing += (s, e) =>
            {
                // A removal that has already been cancelled is not asked about again.
                if (e.Cancel)
                {
                    return;
                }

                if (ShowConfirmDialog(e.Value.File, ProjectManagement.ActiveProject) != WpfMessageBoxResult.OK)
                {
                    e.Cancel = true;
                }
            };
        }

        private static WpfMessageBoxResult ShowConfirmDialog(ReferencePrimitive document, ProjectViewModel project)
        {
            string name = document.Name;

            if (string.IsNullOrEmpty(name))
            {
                name = document.Location;
            }
            
            // The localized format string takes the document name as {0} and the active project's
            // name as {1}.
            return ViewModel.Shell.MessageBox.ShowQuestion(string.Format(Application.Current.FindStringResource("ConfirmRemove.RemoveDocument"), name, project.Name), "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmRemove.RemoveDocumentHeader"), MessageBoxButton.OKCancel);
        }
    }
}
