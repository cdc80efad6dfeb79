/*
 * Exercises the License part composed with the network services under a per-test registry key. On
 * a first start it must show the evaluation dialog, and that dialog must stay open after
 * activation completes. An ActivationRequiredData value set to arbitrary text must leave the
 * license invalid.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using Tekla.ArrowheadOnline.Client;
using Tekla.Network.Services;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void TrialStartShowsTheEvaluationDialogWhichStaysOpenWhenActivationIsRefused()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            using (var composition = new Composition(typeof(License)))
            {
                var license = composition.Get<License>();
                ShowDialogEventArgs shown = null;
                license.ShowEvaluationDialog += (s, e) => shown = e;
                var activated = new ManualResetEventSlim();
                // Subscribed before CheckOnStartup, so the activation's completion cannot be
                // missed.
                composition.Get<IApplicationLicense>().ActivateCompleted += (s, e) => activated.Set();

                license.CheckOnStartup();

                var dialog = Assert.IsType<EvaluationDialogVM>(shown.ViewModel);
                var closed = false;
                dialog.RequestClose += (s, e) => closed = true;
                // This start-up uses one of the allowed start-ups, so one fewer is left.
                Assert.Equal(EvaluationStatus.AllowedStartUps - 1, dialog.EvaluationStartUpsLeft);
                Assert.False(dialog.HasEvaluationExpired);
                // Activation must complete within ten seconds, yet the dialog must not have asked
                // to close, and the license still counts as valid.
                Assert.True(activated.Wait(TimeSpan.FromSeconds(10)));
                Assert.False(closed);
                Assert.True(license.IsValid);
            }
        }

        [Fact]
        public void ExpiredTrialIsNotValid()
        {
            using (var composition = new Composition(typeof(License)))
            {
                // Written before the License part is first resolved, so the part sees the value.
                using (var values = Registry.CurrentUser.CreateSubKey(composition.Key))
                    values.SetValue("ActivationRequiredData", "unreadable");

                var license = composition.Get<License>();

                Assert.False(license.IsValid);
            }
        }
    }
}
