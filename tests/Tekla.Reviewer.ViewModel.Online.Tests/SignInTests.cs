/*
 * Checks the sign-in dialog's validation and a refused sign-in, with the network services and
 * principal parts composed under a per-test registry key. The first test gets the dialog from the
 * ShowLoginDialog event. The second calls IAuthentication directly and waits for its completion
 * event.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Tekla.Network.Services;
using Tekla.Reviewer.ViewModel.Principal;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInDialogNeedsTheAgreementAndAnEmailOfMoreThanFiveCharacters()
        {
            using (var composition = new Composition(typeof(DialogActivator), typeof(TeklaPrincipal), typeof(NavigationManager)))
            {
                var activator = composition.Get<DialogActivator>();
                LoginDialogVM dialog = null;
                // The view model arrives only through this event; the test keeps it to drive its
                // fields.
                activator.ShowLoginDialog += (s, e) => dialog = (LoginDialogVM)e.ViewModel;

                activator.ShowLogin();

                Assert.False(dialog.IsValid);
                dialog.Email = "a@b.c";
                dialog.IsAgreementAccepted = true;
                Assert.False(dialog.IsValid);
                dialog.Email = "someone@example.com";
                Assert.True(dialog.IsValid);
                // Withdrawing the agreement invalidates an address that is long enough.
                dialog.IsAgreementAccepted = false;
                Assert.False(dialog.IsValid);

                dialog = null;
                // With no user signed in, ShowChangePassword must not raise the password dialog.
                // It must open the login dialog again, which the earlier handler captures.
                activator.ShowChangePasswordDialog += (s, e) => Assert.Fail("no user is signed in");
                activator.ShowChangePassword();
                Assert.NotNull(dialog);
            }
        }

        /// <summary>
        /// What the dialog's submit starts (the dialog itself sets the WPF wait cursor, which
        /// does not load here).
        /// </summary>
        [Fact]
        public void SignInOnTheStandInIsRefusedAndTheUserStaysAnonymous()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            using (var composition = new Composition(typeof(TeklaPrincipal), typeof(NavigationManager)))
            {
                var principal = composition.Get<TeklaPrincipal>();
                var identityChanged = false;
                principal.IdentityChanged += (s, e) => identityChanged = true;
                // Runs first; the assertions below expect an unauthenticated identity named after
                // the operating-system user.
                principal.RestoreUserIdentityOnStartup();
                var authentication = composition.Get<IAuthentication>();
                AsyncCompletedEventArgs result = null;
                var completed = new ManualResetEventSlim();
                authentication.AuthenticationCompleted += (s, e) => { result = e; completed.Set(); };

                // The outcome arrives through AuthenticationCompleted, which is waited for below.
                authentication.BeginSessionAsync("someone@example.com", "secret", false);

                Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
                // The refusal arrives as an Error on the event arguments. The identity must
                // neither change nor raise IdentityChanged.
                Assert.NotNull(result.Error);
                Assert.False(principal.Identity.IsAuthenticated);
                Assert.Equal(Environment.UserName, principal.Identity.Identifier);
                Assert.False(identityChanged);
            }
        }
    }
}
