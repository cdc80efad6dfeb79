/*
 * Hosts an embedded web browser driven by a shared navigation manager. The browser is created when
 * the template is applied and is placed in the template's content presenter. Later navigations
 * from the manager are forwarded to it, and the browser answers the back and forward commands.
 * After each load, the document's protocol is read through late-bound COM calls, and a "res:" page
 * causes a new browser to load the offline help. When the session ends, the scripting object's
 * credentials are flushed before navigating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using Tekla.Principal;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Online;

namespace Tekla.Reviewer.UserInterface.Online
{
    [TemplatePart(Name = WebBrowserElement, Type = typeof(WebBrowser))]
    [Export(typeof(IWebBrowserView))]
    internal class WebBrowserView : Control, IWebBrowserView, IPartImportsSatisfiedNotification
    {
        private const string WebBrowserElement = "PART_WebBrowser";
        private WebBrowser _webBrowser;
        /// <summary>
        /// The browser is set as this presenter's content, so recreating the browser replaces the
        /// old one on screen.
        /// </summary>
        private ContentPresenter _webBrowserContentPresenter;

        #region Imports

        [Import(typeof(NavigationManager))]
        public NavigationManager NavigationManager { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        internal ITeklaPrincipal Principal { private get; set; }

        #endregion

        #region Constructors

        static WebBrowserView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WebBrowserView),
                new FrameworkPropertyMetadata(typeof(WebBrowserView)));
        }

        public WebBrowserView()
        {
            // Back and forward depend on the browser's own history. Before the template is
            // applied, both report that they cannot execute.
            CommandBindings.AddRange(
                new[]
                {
                    new CommandBinding(
                        NavigationCommands.BrowseBack, 
                        (s, e) =>
                        {
                            if (_webBrowser != null && _webBrowser.CanGoBack)
                            {
                                _webBrowser.GoBack();
                                e.Handled = true;
                            }
                        },
                        (s, e) =>
                        {
                            e.CanExecute = _webBrowser != null && _webBrowser.CanGoBack;
                            // ContinueRouting false keeps the command from being offered to outer
                            // elements, even when this browser cannot go back.
                            e.ContinueRouting = false;
                        }),
                    new CommandBinding(
                        NavigationCommands.BrowseForward,
                        (s, e) =>
                        {
                            if (_webBrowser != null && _webBrowser.CanGoForward)
                            {
                                _webBrowser.GoForward();
                                e.Handled = true;
                            }
                        },
                        (s, e) =>
                        {
                            e.CanExecute = _webBrowser != null && _webBrowser.CanGoForward;
                            e.ContinueRouting = false;
                        })
                });
        }

        #endregion

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            // Navigations raised before the browser exists are dropped here. CreateBrowser later
            // starts from NavigationManager.Source instead.
            NavigationManager.Navigated += (s, e) =>
                {
                    if (_webBrowser != null)
                    {
                        _webBrowser.Navigate(e.Uri);
                    }
                };

            NavigationManager.SessionEnded += OnSessionEnded;
        }

        #endregion

        #region Control Members

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing template part, or one that is not a ContentPresenter, leaves the presenter
            // null, and CreateBrowser then builds nothing.
            _webBrowserContentPresenter = this.Template.FindName(WebBrowserElement, this) as ContentPresenter;

            CreateBrowser();
        }

        #endregion

        private void CreateBrowser()
        {
            if (_webBrowserContentPresenter != null)
            {
                _webBrowser = new WebBrowser();
                _webBrowser.ObjectForScripting = new WebBrowserInteractor(_webBrowser, Principal);
                // Resumes at the manager's current source when there is one, otherwise at its home
                // page.
                _webBrowser.Navigate(NavigationManager.Source ?? NavigationManager.HomePage);
                _webBrowser.LoadCompleted += OnWebBrowserLoadCompleted;
                _webBrowserContentPresenter.Content = _webBrowser;
            }
        }

        private readonly Type _typeDispatch = Type.GetTypeFromCLSID(new Guid("{3050F4E7-98B5-11CF-BB82-00AA00BDCE0B}"));
        private readonly Type _typeLocation = Type.GetTypeFromCLSID(new Guid("{332C4425-26CB-11D0-B483-00C04FD90119}"));

        private void OnWebBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                // Two late-bound property reads on the COM document: first its location object,
                // then that object's protocol string.
                object o = _typeDispatch.InvokeMember(
                    "location",BindingFlags.GetProperty, 
                    null, _webBrowser.Document, null);

                object result = _typeLocation.InvokeMember(
                    "protocol",
                    BindingFlags.GetProperty, 
                    null, o, null);

                // A document served over the "res:" protocol triggers a new browser, which
                // replaces the current one in the presenter and loads the offline help path.
                if (Equals(result as string, "res:"))
                {
                    DebugOutput.WriteLine(this, "Redirecting to 'offline' page");
                    CreateBrowser();
                    _webBrowser.Navigate(ProductInfo.OfflineHelpPath);
                }
            }
            catch (Exception)
            {
                // Any failure in the late-bound reads is only logged, and the loaded page stays as
                // it is.
                DebugOutput.WriteLine(this, "Cannot get location of the loaded document.");
            }
        }

        private void OnSessionEnded(object sender, NavigatedEventArgs e)
        {
            // The scripting object's stored credentials are flushed first; then the browser goes
            // to the address supplied with the session-ended event.
            if (_webBrowser != null)
            {
                ((WebBrowserInteractor)_webBrowser.ObjectForScripting).FlushCredentials();
                _webBrowser.Navigate(e.Uri);
            }
        }
    }
}
