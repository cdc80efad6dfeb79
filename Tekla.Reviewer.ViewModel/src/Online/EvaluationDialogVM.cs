/*
 * Trial-license dialog model that copies the start-up count and expiry from the license when it is
 * built and listens for activation until it closes.
 */
using System;
using Tekla.Network.Services;

namespace Tekla.Reviewer.ViewModel.Online
{
    /// <summary>
    /// Trial dialog showing start-ups left and expiry as read when it was built; it closes itself
    /// once activation succeeds.
    /// </summary>
    public class EvaluationDialogVM : DialogViewModel
    {
        private readonly IApplicationLicense _applicationLicense;
        private readonly bool _evaluationExpired;
        private readonly int _evaluationStartUpsLeft;

        public EvaluationDialogVM(IApplicationLicense applicationLicense)
        {
            _applicationLicense = applicationLicense;
            // Subscribed here and removed in OnClose, so the license stops calling back into a
            // closed dialog.
            _applicationLicense.ActivateCompleted += OnActivateCompleted;

            // Read once, so later license changes do not show in these properties.
            _evaluationStartUpsLeft = _applicationLicense.EvaluationStartUpsLeft;
            _evaluationExpired = _applicationLicense.HasEvaluationExpired;
        }

        protected override void OnClose()
        {
            // Detached before base.OnClose raises RequestClose.
            _applicationLicense.ActivateCompleted -= OnActivateCompleted;
            base.OnClose();
        }

        private void OnActivateCompleted(object sender, EventArgs e)
        {
            // An activation that completes without activating leaves the dialog open.
            if (_applicationLicense.IsActivated)
                Close();
        }

        public bool HasEvaluationExpired { get { return _evaluationExpired; } }

        public int EvaluationStartUpsLeft { get { return _evaluationStartUpsLeft; } }

    }
}
