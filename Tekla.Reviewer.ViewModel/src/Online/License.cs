using System;
using System.ComponentModel.Composition;
using Tekla.Network.Services;

namespace Tekla.Reviewer.ViewModel.Online
{
    /// <summary>
    /// The application may run when it is activated or its evaluation has not expired.
    /// </summary>
    [Export(typeof(License))]
    public sealed class License
    {
        [Import(typeof(IApplicationLicense))]
        public IApplicationLicense ApplicationLicense { private get; set; }

        public bool IsValid
        {
            get { return ApplicationLicense.IsActivated || !ApplicationLicense.HasEvaluationExpired; }
        }

        public event EventHandler<ShowDialogEventArgs> ShowEvaluationDialog;

        /// <summary>
        /// An installation that is not activated tries to activate and shows the evaluation
        /// dialog, which closes itself once the activation succeeds.
        /// </summary>
        public void CheckOnStartup()
        {
            if (ApplicationLicense.IsActivated)
                return;

            var viewModel = new EvaluationDialogVM(ApplicationLicense);
            ApplicationLicense.ActivateAsync();
            ShowEvaluationDialog.Raise(this, new ShowDialogEventArgs(viewModel));
        }
    }
}
