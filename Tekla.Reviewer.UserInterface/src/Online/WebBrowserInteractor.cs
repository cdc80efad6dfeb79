/*
 * Pushes the signed-in principal's state into a WPF WebBrowser by navigating it to javascript:
 * URLs that call the page's login or logout functions. The constructor hooks LoadCompleted, and
 * the first qualifying page load runs the login or logout script. A pending flag then stops later
 * loads from repeating it until FlushCredentials ends the WinINet session and sets the flag again.
 * RequestLogin runs the same login on demand, or shows an error box when nobody is signed in.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Tekla.Principal;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF;
using Tekla.WPF.Controls;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.UserInterface.Online
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed class WebBrowserInteractor : IJavaScriptCallbacks, IDisposable
    {
        /// <summary>
        /// WinINet's InternetSetOption; passing a null handle applies the option to the whole
        /// process rather than to one connection, which FlushCredentials relies on.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr h, Int32 option, IntPtr buffer, Int32 bufferLength);

        private readonly WebBrowser _webBrowser;
        private readonly ITeklaPrincipal _principal;
        /// <summary>
        /// Starts true so the first qualifying page load signs in or out. InvokeLogin and
        /// InvokeLogout clear it, and FlushCredentials sets it again.
        /// </summary>
        private bool _authenticationPending = true;

        public WebBrowserInteractor(WebBrowser webBrowser, ITeklaPrincipal principal)
        {
            if (webBrowser == null)
                throw new ArgumentNullException("webBrowser");

            if (principal == null)
                throw new ArgumentNullException("principal");

            _webBrowser = webBrowser;
            _principal = principal;
            _webBrowser.LoadCompleted += AuthenticateOnLoadCompleted;
            // Handled once only: the handler unhooks itself after the first navigation, so script
            // errors are switched off a single time.
            _webBrowser.Navigated += DisableErrorsOnNavigated;
        }

        /// <summary>
        /// Sends the credential at once whatever the pending flag says, and leaves the flag cleared
        /// when a login script is sent; without an authenticated identity only the error box
        /// appears.
        /// </summary>
        public void RequestLogin()
        {
            if (_principal.Identity.IsAuthenticated)
            {
                var credential = _principal.GetMyTeklaCredential();
                InvokeLogin(credential.UserName, credential.Password);
            }
            else
            {
                MessageBox.ShowError(Application.Current.FindStringResource("WebBrowserInteractor.RequireLoginMessage"), "Tekla BIMsight - " + Application.Current.FindStringResource("WebBrowserInteractor.RequireLoginMessageHeader"));
            }
        }

        public void Dispose()
        {
            _webBrowser.LoadCompleted -= AuthenticateOnLoadCompleted;
        }

        public void FlushCredentials()
        {
            const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
            // Ends the WinINet browser session for the process, so session state the browser held
            // is dropped before the next sign-in.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
            // Setting the flag again makes the next non-local page load sign in or out by the
            // principal's state at that time.
            _authenticationPending = true;
        }

        private void AuthenticateOnLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (!_authenticationPending)
                return;

            // if the url is local then do not try to login on tekla online
            // when users clicks OK and fails to login to tekla online temporary resource is visited
            // browser stays there when users fixes login and tries to proceed online
            // while on local page we should not try to login tekla online since it needlessly fowards away from local page
            if (e.Uri == null || e.Uri.IsFile || Equals(e.Uri.Scheme, "res"))
                return;

            // The page follows the principal either way: a signed-in identity pushes its
            // credential, anything else tells the page to log out.
            if (_principal.Identity.IsAuthenticated)
            {
                var credential = _principal.GetMyTeklaCredential();
                InvokeLogin(credential.UserName, credential.Password);
            }
            else
            {
                InvokeLogout();
            }
        }

        private void InvokeLogin(string userName, string password)
        {
            // Returning here leaves the flag pending, so the next qualifying load tries again.
            if (userName == null || password == null)
                return;

            // Backslashes are doubled before quotes get theirs; the other order would double the
            // backslashes just added. Example: O'Neil becomes O\'Neil and a\b becomes a\\b,
            // matching the single-quoted script arguments.
            userName = userName.Replace(@"\", @"\\");
            userName = userName.Replace("'", @"\'");

            password = password.Replace(@"\", @"\\");
            password = password.Replace("'", @"\'");

            // After the JavaScript escaping, both values are percent-encoded as well because the
            // whole script is passed to Navigate as a URL.
            string javascriptAction = $"javascript:dorsavia._page.setUserLoggedIn('{Uri.EscapeDataString(userName)}', '{Uri.EscapeDataString(password)}')";
            _webBrowser.Navigate(javascriptAction);
            // Cleared only once the script navigation has been issued; a null credential above
            // never reaches this point.
            _authenticationPending = false;
        }

        private void InvokeLogout()
        {
            _webBrowser.Navigate("javascript:dorsavia._page.setUserLoggedOut()");
            _authenticationPending = false;
        }

        private void DisableErrorsOnNavigated(object sender, NavigationEventArgs e)
        {
            WebBrowserHelper.DisableScriptErrors(_webBrowser, true);
            _webBrowser.Navigated -= DisableErrorsOnNavigated;
        }

    }
}
