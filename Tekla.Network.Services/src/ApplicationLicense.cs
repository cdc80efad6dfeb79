/*
 * Tracks whether the installation is activated and, if it is not, counts evaluation start-ups
 * against EvaluationStatus.AllowedStartUps. The count is stored as XML in the installation's
 * activation-required data. Each time an instance is built for a non-activated installation, the
 * count is read, raised by one and written back, and the exposed properties are set from it.
 * Activate, or ActivateAsync with its completion event, performs activation through the shared
 * Call helper.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.Commands;
using Tekla.Diagnostics;
using Tekla.XmlSerialization;
using InstallationTools = Tekla.ArrowheadOnline.Client.Installation;

namespace Tekla.Network.Services
{
    [Export(typeof(IApplicationLicense))]
    internal sealed class ApplicationLicense : NetworkService, IApplicationLicense
    {
        #region Auxiliary properties

        public bool IsActivated
        {
            get { return InstallationTools.Activated; }
        }

        public bool HasEvaluationExpired { get; private set; }

        public int EvaluationStartUpsUsed { get; private set; }

        public int EvaluationStartUpsLeft { get; private set; }

        #endregion

        #region ctor

        /// <summary>
        /// Building an instance consumes one evaluation start-up, so creating several instances in
        /// one run counts as several start-ups.
        /// </summary>
        public ApplicationLicense()
        {
            if (!IsActivated)
            {
                CheckAndSetEvaluationStatus();
            }
        }

        #endregion

        #region Public methods

        public void Activate()
        {
            // If Call throws, the counters below stay as they were.
            Call(InstallationTools.Activate);
            EvaluationStartUpsUsed = 0;
            EvaluationStartUpsLeft = 0;
        }

        public void ActivateAsync()
        {
            Async.Run(Activate).ContinueInCurrentContext(
                t => ActivateCompleted.Raise(
                    this,
                    new AsyncCompletedEventArgs(t.Exception, t.IsCanceled, null)));
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Worked example with 10 allowed. No stored data gives 0, which is raised to 1: the first
        /// start-up, with 1 used and 9 left. A stored 9 becomes 10: the last start-up, 0 left, not
        /// expired. A stored 10 becomes 11, which is over the limit, so the evaluation is expired
        /// and "left" is clamped from -1 to 0.
        /// </summary>
        private void CheckAndSetEvaluationStatus()
        {
            EvaluationStatus evaluationStatus;
            string activationRequired;
            try
            {
                activationRequired = InstallationTools.ActivationRequiredData;

                if (activationRequired == null)
                {
                    evaluationStatus = EvaluationStatus.FreshInstallation;
                }
                else
                {
                    evaluationStatus = new StringReader(activationRequired)
                        .ReadXml<EvaluationStatus>();
                }

                evaluationStatus.ConsumeStartUp();
            }
            catch (Exception)
            {
                // Any read or parse failure is treated as an expired evaluation with 11 start-ups.
                // That value is also what gets written back below.
                evaluationStatus = EvaluationStatus.ExpiredEvaluation;
                DebugOutput.WriteLine(this, "[{0} UTC] Evaluation error.", DateTime.UtcNow);
            }

            switch (evaluationStatus.NumberOfStartUps)
            {
                case 1:
                    DebugOutput.WriteLine(this, "[{0} UTC] First evaluation startup.", DateTime.UtcNow);
                    break;
                case EvaluationStatus.AllowedStartUps - 1:
                    DebugOutput.WriteLine(this, "[{0} UTC] Second last evaluation startup.", DateTime.UtcNow);
                    break;
                case EvaluationStatus.AllowedStartUps:
                    DebugOutput.WriteLine(this, "[{0} UTC] Last evaluation startup.", DateTime.UtcNow);
                    break;
            }

            if (evaluationStatus.NumberOfStartUps > EvaluationStatus.AllowedStartUps)
            {
                HasEvaluationExpired = true;
                DebugOutput.WriteLine(this, "[{0} UTC] Evaluation has expired.", DateTime.UtcNow);
            }

            EvaluationStartUpsUsed = evaluationStatus.NumberOfStartUps;
            var left = EvaluationStatus.AllowedStartUps - EvaluationStartUpsUsed;
            EvaluationStartUpsLeft = left < 0 ? 0 : left;

            var output = new StringWriter();
            output.WriteXml(evaluationStatus);
            try
            {
                // A failed write is only logged. The properties already reflect this start-up, but
                // the next start will read the old stored count.
                InstallationTools.ActivationRequiredData = output.ToString();
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(
                    "ApplicationLicense",
                    "Cannot update Activation required data: {0}.",
                    ex);
            }
        }

        #endregion

        #region IApplicationLicense members

        public event EventHandler<AsyncCompletedEventArgs> ActivateCompleted;

        #endregion
    }
}
