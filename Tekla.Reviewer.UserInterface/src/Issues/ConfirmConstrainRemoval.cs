/*
 * Once MEF supplies the rule controller, this hooks its Removing event and asks the user to
 * confirm each rule removal, cancelling it unless OK is chosen.
 */
namespace Tekla.Reviewer.UserInterface.Issues {
	using System.ComponentModel.Composition;
	using System.ComponentModel.Composition.Hosting;
	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.ViewModel.Issues;
	using Tekla.WPF.Composition;
	using Tekla.WPF.Controls;

	[SystemComponent]
	internal sealed class ConfirmConstrainRemoval : IPartImportsSatisfiedNotification {
		[Import(typeof(ConstrainController))]
		public ConstrainController ConstrainController { get; set; }

		public void OnImportsSatisfied() {
			ConstrainController.Removing += (s, e) => {
				// A removal that an earlier handler already cancelled is left alone, and no dialog
				// is shown.
				if (e.Cancel == true)
					return;
				// Any answer other than OK, including Cancel, sets Cancel so the removal is
				// stopped.
				if (ShowConfirmRemoveDialog(e.ConstrainInfo) != ConfirmationDialogResults.OK)
					e.Cancel = true;
			};
		}

		private static ConfirmationDialogResults ShowConfirmRemoveDialog(IConstrainInfo constrain) {
			return
				new ConfirmationDialog().ShowDialog(
					"Remove Rule", string.Format("Are you sure you want to permanently remove the rule '{0}'?", constrain.Constrain.Name),
					ConfirmationDialogButtons.OKCancel);
		}
	}
}
