namespace Tekla.Reviewer.ViewModel.Online
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using Tekla.BIM.Toolkit;
    using Tekla.WPF.Composition;
    using Tekla;

    /// <summary>
    /// Navigation event args
    /// </summary>
    public class NavigatedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatedEventArgs"/> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public NavigatedEventArgs(Uri uri)
        {
            // Handlers rely on a non-null Uri, so it is rejected at construction.
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            Uri = uri;
        }

        /// <summary>
        /// Gets the Uri.
        /// </summary>
        /// <value>
        /// The current Uri.
        /// </value>
        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// Provide methods for navigation between views using Uris.
    /// </summary>
    [Export(typeof(NavigationManager))]
    public sealed class NavigationManager : BindingSource
    {
        /// <summary>
        /// Resolved once at type load from the product base address.
        /// </summary>
        public static readonly Uri HomePage = new Uri(ProductInfo.BaseUri, "/client/helpcenter/");
        private Uri _source;

        #region Commands

        /// <summary>
        /// Navigates to the server's home page.
        /// </summary>
        [CommandHandler("NavigationCommands.BrowseHome")]
        public void GoHome()
        {
            GoToPage(HomePage);
        }

        /// <summary>
        /// Navigates to a web page.
        /// </summary>
        /// <param name="uri">The URI of the page to navigate to.</param>
        [CommandHandler("NavigationCommands.GoToPage", typeof(Uri))]
        public void GoToPage(Uri uri)
        {
            // Null goes to the base address; relative links are resolved against it, so handlers
            // always get an absolute Uri.
            var absoluteUri = uri == null ? ProductInfo.BaseUri : uri.IsAbsoluteUri ? uri : new Uri(ProductInfo.BaseUri, uri);
            var e = new NavigatingEventArgs(absoluteUri);
            // Handlers may cancel the navigation through the Cancel flag.
            Navigating.Raise(this, e);
            if (!e.Cancel)
            {
                // Uses e.Uri, not absoluteUri, so the Uri stays the one checked before the event.
                Source = e.Uri;
                // Navigated is raised only after Source is updated, so listeners see the new
                // Source.
                Navigated.Raise(this, new NavigatedEventArgs(e.Uri));
            }
        }

        #endregion

        /// <summary>
        /// Closes the old session and start a new one.
        /// </summary>
        public void CloseSession()
        {
            // Resets to the home page without raising Navigating, so this cannot be cancelled.
            Source = HomePage;
            SessionEnded.Raise(this, new NavigatedEventArgs(HomePage));
        }

        #region Events

        public event EventHandler<NavigatedEventArgs> SessionEnded;

        /// <summary>
        /// Occurs when a navigation operation is requested.
        /// </summary>
        public event EventHandler<NavigatingEventArgs> Navigating;

        /// <summary>
        /// Occurs when the navigation operation is committed.
        /// </summary>
        public event EventHandler<NavigatedEventArgs> Navigated;

        #endregion

        #region Source

        /// <summary>
        /// Gets the source URI.
        /// </summary>
        /// <value>
        /// The source URI.
        /// </value>
        public Uri Source
        {
            get { return _source; }
            private set
            {
                // Uri equality is by value, so navigating to the same address twice raises no
                // change.
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Navigating event args.
    /// </summary>
    public class NavigatingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatingEventArgs"/> class.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public NavigatingEventArgs(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            Uri = uri;
        }

        /// <summary>
        /// Gets the Uri.
        /// </summary>
        /// <value>
        /// The current Uri.
        /// </value>
        public Uri Uri { get; private set; }
    }
}
