/*
 * Carries a non-null Document together with the inherited Cancel flag, so handlers of a document
 * event can set Cancel; a null document throws ArgumentNullException.
 */
using System;
using System.ComponentModel;

namespace Tekla.Reviewer.ViewModel.Documents {

    public sealed class DocumentCancelEventArgs : CancelEventArgs {

        public DocumentCancelEventArgs(Document document) {
            if(document == null) {
                throw new ArgumentNullException("document");
            }
            Document = document;
        }

        public Document Document { get; private set; }

    }
}
