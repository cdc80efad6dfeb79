namespace Tekla.Reviewer.UserInterface.ProjectWorkspace {
	using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Controls;

    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;
	using Tekla.WPF.Controls;

	/// <summary>
	/// PresentationView control is a container for other controls.
	/// It can be used in conjunction with Expander to implement the standard behaviour of
	/// "Property-workspaces".
	/// </summary>
	[Export(typeof(PresentationView))]
	class PresentationView : Control {
		static PresentationView() {
			// Makes the control look up its template by its own type rather than the base Control
			// style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PresentationView), new FrameworkPropertyMetadata(typeof(PresentationView)));
		}

        public PresentationView() {
            // Accumulate modifications of TextBoxes and other source-mutating editors.
            // Mark the presentation modified after the editing ends.
            AddHandler(TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(EditAccepted));
        }

        /// <summary>
        /// Marks the presentation modified once, when an edit is accepted, rather than on every
        /// keystroke.
        /// </summary>
        private void EditAccepted(object sender, RoutedEventArgs e) {
            var pvm = DataContext as PresentationVM;
            if (pvm != null && pvm.Presentation != null) {
                pvm.Presentation.Modified();

                // Marked handled only when a presentation took the change, so unhandled edits
                // still bubble up to outer views.
                e.Handled = true;
            }
        }
    }
}
