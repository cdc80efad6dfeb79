/*
 * Composes the Update part with the network services and the parts it uses, then starts the
 * startup update check. It waits for the deployment's completion event before expecting that no
 * new version is available.
 */
using System;
using System.Threading;
using Tekla.Network.Services;
using Tekla.Reviewer.ViewModel.Principal;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void StartupCheckOnTheStandInFindsNoNewVersion()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            using (var composition = new Composition(typeof(Update), typeof(ExternalAppLauncher), typeof(TeklaPrincipal), typeof(NavigationManager)))
            {
                var update = composition.Get<Update>();
                var completed = new ManualResetEventSlim();
                // Subscribed before the check starts, so the completion event cannot be missed.
                composition.Get<IApplicationDeployment>().CheckForUpdateCompleted += (s, e) => completed.Set();

                update.CheckForUpdateOnStartup();

                Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
                Assert.False(update.NewVersionAvailable);
            }
        }
    }
}
