/*
 * Checks how the network services behave when no online service is reachable. Sign-in completes
 * with an unauthorized error, registration and password requests are refused, the advertisement
 * and update checks return nothing usable, and usage reporting runs without error. Each test
 * composes its services under a fresh registry key. Parallel runs are disabled for the assembly
 * because Services writes that key into a static client setting that concurrent tests would
 * overwrite.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using Dorsavia.Patterns;
using Tekla.Network.Services.Reporting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tekla.Network.Services.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// The message the services give when the online service is unreachable, shared by the
        /// sign-in and password-reset checks.
        /// </summary>
        private const string Offline = "The online service is not available.";

        [Fact]
        public void SignInIsRefusedWithTheServiceMessage()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                var authentication = services.Get<IAuthentication>();
                AuthenticationCompletedEventArgs completed = null;
                var done = new ManualResetEventSlim();
                // The result arrives asynchronously, so the handler records the event arguments
                // and releases the wait.
                authentication.AuthenticationCompleted += (s, e) => { completed = e; done.Set(); };
                // A plain SynchronizationContext is installed for the asynchronous call to post
                // its completion to, since a test has no UI message loop.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

                authentication.BeginSessionAsync("someone@example.com", "secret");

                // The wait is bounded at twenty seconds. The error comes wrapped in an
                // AggregateException, and its inner exception carries the unauthorized status and
                // the offline message.
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                Assert.Null(completed.Profile);
                var error = Assert.IsType<NetworkServiceException>(Assert.IsType<AggregateException>(completed.Error).InnerException);
                Assert.Equal(Response.StatusCodeClientErrorUnauthorized, error.StatusCode);
                Assert.Equal(Offline, error.Message);
            }
        }

        [Fact]
        public void NoStoredSessionToResumeAndSignOutNeedsNoServer()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                var authentication = services.Get<IAuthentication>();
                // With no stored session ContinueSession throws, while EndSession returns quietly
                // without a server.
                Assert.Throws<InvalidOperationException>(() => authentication.ContinueSession());
                authentication.EndSession();
            }
        }

        [Fact]
        public void RegistrationAndPasswordRequestsAreRefused()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                var profiles = services.Get<IUserProfileManagement>();
                var registration = new RegistrationInfo { Email = "someone@example.com", Password = "secret", Country = new CountryInfo { TwoLetterName = "FI" } };

                // Registration is Forbidden and the password reset fails with the offline message.
                // Changing a password without signing in throws InvalidOperationException.
                Assert.Equal(Response.StatusCodeClientErrorForbidden, Assert.Throws<NetworkServiceException>(() => profiles.RegisterUser(registration)).StatusCode);
                Assert.Equal(Offline, Assert.Throws<NetworkServiceException>(() => profiles.ResetPassword("someone@example.com")).Message);
                Assert.Throws<InvalidOperationException>(() => profiles.ChangePassword("old", "new"));
            }
        }

        [Fact]
        public void ThereIsNoAdvertisement()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                Assert.Null(services.Get<IAdvertisementService>().GetAdvertisementData("start", CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void UpdateCheckFindsNoInstaller()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                var deployment = services.Get<IApplicationDeployment>();
                // With no installer selected the update check returns that status as a string, yet
                // an installation id is still present.
                Assert.Equal("NoCurrentInstallerSelected", deployment.CheckForUpdate());
                Assert.False(string.IsNullOrEmpty(deployment.InstallationId));
            }
        }

        [Fact]
        public void UsageIsReportedWithoutErrorAndProjectIdIsRequired()
        {
            using (var services = new Services(Services.NewRegistryKey()))
            {
                var usage = services.Get<IUsageReporting>();
                usage.ReportProjectCreated("project");
                services.Get<INoteUsageReporting>().BcfExportedAsFile(2);
                // An empty project id is rejected with ArgumentNullException, just as a null one
                // would be.
                Assert.Throws<ArgumentNullException>(() => usage.ReportProjectCreated(string.Empty));
            }
        }

        [Fact]
        public void UnreachableServerFailsTheCall()
        {
            // An EndpointNotFoundException thrown inside the call becomes a
            // NetworkServiceException with the internal-server-error status.
            var error = Assert.Throws<NetworkServiceException>(() => new Probe().Run(() => throw new EndpointNotFoundException("no route")));
            Assert.Equal(Response.StatusCodeServerErrorInternalServerError, error.StatusCode);
        }

        /// <summary>
        /// Exposes NetworkService.Call through a public method so that its error translation can be
        /// tested without a real service.
        /// </summary>
        private sealed class Probe : NetworkService
        {
            public Response Run(Func<Response> call)
            {
                return Call(call);
            }
        }
    }
}
