/*
 * Closes a document's item on the right panel whenever that document is removed from the document
 * list.
 */
using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    internal sealed class DocumentTabOnRightPanel : IPartImportsSatisfiedNotification
    {
        [Import]
        public DocumentList DocumentList { private get; set; }

        [Import]
        public IRightPanel RightPanel { private get; set; }

        #region IPartImportsSatisfiedNotification Members
        public void OnImportsSatisfied()
        {
            // The handler is attached here because both imported properties are set only once
            // composition calls this method.
            DocumentList.Removed += (s, e) => RightPanel.CloseItem(e.Value);
        }
        #endregion
    }
}
