/*
 * Builds two RSS feed providers, one for news and one for the user's questions and answers. Each
 * is pointed at a path under ProductInfo.BaseUri with the same user agent, credentials, cookies
 * and a cap of three items. OnImportsSatisfied does this setup and also subscribes to identity
 * changes, which swap the cookies in or out, and to server availability changes, which refresh
 * both feeds. Exceptions raised inside the handlers and setup blocks are written to debug output
 * and swallowed, not rethrown.
 */
namespace Tekla.Reviewer.ViewModel.Online
{
    using System;
    using System.ComponentModel.Composition;
    using System.Net;
    using System.Security.Principal;
    using Tekla;
    using Tekla.Network.Services;
    using Tekla.Reviewer.ViewModel.Principal;
    using Dorsavia.ServerInterface;
    using Tekla.WPF.Data;

    /// <summary>
    /// This class provides the RSS feed data providers for the BIMsight user interface,
    /// providing news and user question feeds from the BIMsight server.
    /// </summary>
    [Export(typeof(RssFeeds))]
    public class RssFeeds : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Each provider is created once and is readonly, so News and MyQuestionsAndAnswers always
        /// return the same instance and bindings to them stay valid while their properties change.
        /// </summary>
        private readonly RssFeedDataProvider _newsFeedDataProvider = new RssFeedDataProvider();

        private readonly RssFeedDataProvider _myQAndAFeedDataProvider = new RssFeedDataProvider();

        /// <summary>
        /// This path starts with a slash, so combining it with the base URI replaces any path the
        /// base already has.
        /// </summary>
        public static readonly string MyQAndAFeedRelativeUri = "/client/profile/dashboardFeed.jsp";

        public static readonly string NewsFeedRelativeUri = "/newsFeed.jsp";

        [Import(typeof(TeklaPrincipal))]
        public TeklaPrincipal Principal { private get; set; }

        [Import(typeof(IServerStatus))]
        public IServerStatus ServerStatus { private get; set; }

        public RssFeedDataProvider News
        {
            get { return _newsFeedDataProvider; }
        }

        public RssFeedDataProvider MyQuestionsAndAnswers
        {
            get { return _myQAndAFeedDataProvider; }
        }

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            // On sign-in both providers get cookies from the shared cookie manager; on sign-out
            // both containers are set to null, so later requests carry no session cookies.
            Principal.IdentityChanged += (s, e) =>
            {
                // A single try covers both providers, so an exception while updating the news feed
                // skips the update of the Q&A feed.
                try
                {
                    // Defer refresh until the end of the scope to bundle two Cookiecontainer changes into one.
                    using (_newsFeedDataProvider.DeferRefresh())
                    using (_myQAndAFeedDataProvider.DeferRefresh()) 
                    {
                        if (e.Identity.IsAuthenticated)
                        {
                            _newsFeedDataProvider.CookieContainer = SingleServiceCookieManager.Instance.WriteCookiesToCookieContainer();
                            _myQAndAFeedDataProvider.CookieContainer = SingleServiceCookieManager.Instance.WriteCookiesToCookieContainer();
                        }
                        else
                        {
                            _newsFeedDataProvider.CookieContainer = null;
                            _myQAndAFeedDataProvider.CookieContainer = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine(this, "Failed to refresh RSS feeds: {0}", ex.Message);
                }
            };

            // These refreshes are not deferred and run one after the other; if the news refresh
            // throws, the Q&A refresh does not run.
            ServerStatus.ServerAvailabilityChanged += (s, e) =>
            {
                try
                {
                    _newsFeedDataProvider.Refresh();
                    _myQAndAFeedDataProvider.Refresh();
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine(this, "Failed to refresh RSS feeds: {0}", ex.Message);
                }
            };

            // Gives the product name, then the product version after a slash, then the operating
            // system description in parentheses.
            var userAgent = string.Format("BIMsight/{0} ({1})", ProductInfo.Version, Environment.OSVersion);

            // Each feed is set up in its own try block, so a failure on the news feed still lets
            // the Q&A feed be configured.
            try
            {
                // Defer refresh until the end of the scope to bundle five property changes into one.
                using (_newsFeedDataProvider.DeferRefresh())
                {
                    _newsFeedDataProvider.CookieContainer = SingleServiceCookieManager.Instance.WriteCookiesToCookieContainer();
                    _newsFeedDataProvider.Credentials = Principal.Credentials;
                    _newsFeedDataProvider.UserAgent = userAgent;
                    _newsFeedDataProvider.MaxItems = 3;
                    // The feed source is set last inside the deferred scope. The refresh therefore
                    // happens once, with every property already in place.
                    _newsFeedDataProvider.Source = new Uri(ProductInfo.BaseUri, NewsFeedRelativeUri);
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(this, "Failed to connect to news feed: {0}", ex.Message);
            }

            try
            {
                // Defer refresh until the end of the scope to bundle five property changes into one.
                using (_myQAndAFeedDataProvider.DeferRefresh())
                {
                    _myQAndAFeedDataProvider.CookieContainer = SingleServiceCookieManager.Instance.WriteCookiesToCookieContainer();
                    _myQAndAFeedDataProvider.Credentials = Principal.Credentials;
                    _myQAndAFeedDataProvider.UserAgent = userAgent;
                    _myQAndAFeedDataProvider.MaxItems = 3;
                    _myQAndAFeedDataProvider.Source = new Uri(ProductInfo.BaseUri, MyQAndAFeedRelativeUri);
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(this, "Failed to connect to Q&A feed: {0}", ex.Message);
            }
        }

        #endregion
    }
}
