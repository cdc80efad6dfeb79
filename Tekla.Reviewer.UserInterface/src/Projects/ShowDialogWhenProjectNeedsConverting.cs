/*
 * When project management raises OldProjectVersion, this asks the user whether to convert the
 * project. The project is converted through the imported conversion manager only if OK is chosen.
 */
namespace Tekla.Reviewer.UserInterface.Projects {
	using System;
	using System.ComponentModel.Composition;
	using System.Windows;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.WPF.Composition;
	using Tekla.WPF.Controls;

	[SystemComponent]
	public sealed class ShowDialogWhenProjectNeedsConverting : IPartImportsSatisfiedNotification {
		/// <summary>
		/// Access to events about changes in Project
		/// </summary>
		[Import(typeof(ProjectManagement))]
		public ProjectManagement ProjectManagement { private get; set; }

		[Import(typeof(IConversionManager))]
		public IConversionManager ConversionManager { private get; set; }

        /// <summary>
        /// Both imports are set before MEF calls this, so the handler can use ConversionManager
        /// without a null check of its own.
        /// </summary>
        public void OnImportsSatisfied() {
            ProjectManagement.OldProjectVersion += delegate(object s, ProjectCancelEventArgs e)
            {
                var dlg = new ConfirmationDialog();
                var result = dlg.ShowDialog(
                    "Tekla BIMsight - Convert Project Data",
                    "The project is saved with older version of the Tekla BIMsight.\nIf you open this project you will no longer be able to open it with any previous version of Tekla BIMsight.\nA backup copy of the original project will be kept on hard drive along with the converted one.",
                    ConfirmationDialogButtons.OKCancel
                );

                // Any result other than OK leaves the project unconverted and the event arguments
                // unchanged.
                if (result == ConfirmationDialogResults.OK)
                    ConversionManager.ConvertProject(e.Project);
            };
        }
    }
}
