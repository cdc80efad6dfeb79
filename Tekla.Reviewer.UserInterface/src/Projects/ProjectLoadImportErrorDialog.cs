/*
 * Once the error source is imported, this subscribes to its ShowErrors event and shows each
 * reported message in a modal dialog with only an OK button.
 */
namespace Tekla.Reviewer.UserInterface.Projects {
	using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
	using Tekla.Reviewer.ViewModel;
	using Tekla.Reviewer.ViewModel.Projects;
	using Tekla.WPF.Composition;
	using Tekla.WPF.Controls;

	[SystemComponent]
	[Export(typeof(ProjectLoadImportErrorDialog))]
	public sealed class ProjectLoadImportErrorDialog : IPartImportsSatisfiedNotification {
		[Import(typeof(ProjectLoadImportErrors))]
		public ProjectLoadImportErrors ProjectLoadImportErrors { get; set; }

		public void OnImportsSatisfied() {
			// The subscription is made here rather than in the constructor because MEF sets the
			// imported property only after construction.
			ProjectLoadImportErrors.ShowErrors += ShowErrorsDialog;
		}

        private static void ShowErrorsDialog(object sender, ShowErrorDialogEventArgs e) {
			var dlg = new ConfirmationDialog();
			dlg.ShowDialog("Import/Load Project Failed", e.Message, ConfirmationDialogButtons.OK);

		}
	}
}
