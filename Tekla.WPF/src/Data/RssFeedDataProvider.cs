namespace Tekla.WPF.Data
{
    using System;
    using System.Linq;
    using System.Net;
    using System.ServiceModel.Syndication;
    using System.Threading;
    using System.Windows.Data;
    using System.Xml;

    /// <summary>
    /// Loads the items of an RSS or Atom feed in the background; <c>Data</c> becomes the list of
    /// <see cref="SyndicationItem"/>s, at most <see cref="MaxItems"/> of them when that is above
    /// zero. Changing a property reloads the feed unless the refresh is deferred. A feed that
    /// cannot be loaded gives no data and the error.
    /// </summary>
    public class RssFeedDataProvider : DataSourceProvider
    {
        private Uri source;
        private CookieContainer cookieContainer;
        private ICredentials credentials;
        private string userAgent;
        private int maxItems;

        public Uri Source
        {
            get { return source; }
            set { source = value; RefreshUnlessDeferred(); }
        }

        public CookieContainer CookieContainer
        {
            get { return cookieContainer; }
            set { cookieContainer = value; RefreshUnlessDeferred(); }
        }

        public ICredentials Credentials
        {
            get { return credentials; }
            set { credentials = value; RefreshUnlessDeferred(); }
        }

        public string UserAgent
        {
            get { return userAgent; }
            set { userAgent = value; RefreshUnlessDeferred(); }
        }

        public int MaxItems
        {
            get { return maxItems; }
            set { maxItems = value; RefreshUnlessDeferred(); }
        }

        protected override void BeginQuery()
        {
            if (source == null)
            {
                OnQueryFinished(null);
                return;
            }

            var request = WebRequest.Create(source);
            request.Credentials = credentials;
            var httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.CookieContainer = cookieContainer;
                httpRequest.UserAgent = userAgent;
            }

            var count = maxItems > 0 ? maxItems : int.MaxValue;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var response = request.GetResponse())
                    using (var reader = XmlReader.Create(response.GetResponseStream()))
                    {
                        OnQueryFinished(SyndicationFeed.Load(reader).Items.Take(count).ToList());
                    }
                }
                catch (Exception exception)
                {
                    OnQueryFinished(null, exception, null, null);
                }
            });
        }

        private void RefreshUnlessDeferred()
        {
            if (!IsRefreshDeferred)
                Refresh();
        }
    }
}
