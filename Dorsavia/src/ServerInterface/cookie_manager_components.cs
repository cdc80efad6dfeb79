using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Configuration;
using System.ServiceModel;
using System.IO;
using System.Xml;

using Microsoft.Win32;
using System.Globalization;

using Dorsavia.Types;
using System.Web;

using Dorsavia.Patterns;

using Dorsavia.Diagnostics;

namespace Dorsavia.ServerInterface
{

    /// <summary>
    /// Utility for handling cookies sent by one service (and its add-in services). There must be no other services interaction with the managed cookies.
    /// </summary>
    public class SingleServiceCookieManager
    {

        #region Private properties

        /// <summary>
        /// Storage for session cookies
        /// </summary>
        private readonly Dictionary<string, Cookie> _sessionCookies = new Dictionary<string, Cookie>();

        /// <summary>
        /// Storage for persistent cookies
        /// </summary>
        private readonly Dictionary<string, Cookie> _persistentCookies = new Dictionary<string, Cookie>();

        /// <summary>
        /// Registry key for current users persistent cookies
        /// </summary>
        private string _currentUserRegistryKeyForPersistentCookies;

        /// <summary>
        /// Registry key for current users persistent cookie
        /// </summary>
        private string _currentUserRegistryKeyValueForPersistentCookies;

        /// <summary>
        /// Default domain for cookies that don't have a domain set, or when all cookies are authoritatively set to a domain
        /// </summary>
        private string _defaultDomain;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Hide default constructor.
        /// </summary>
        private SingleServiceCookieManager()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the instance of this singleton.
        /// </summary>
        public static SingleServiceCookieManager Instance
        {
            // The holder's static field is created once by the runtime, so every caller shares one
            // cookie store for the whole process.
            get { return SingletonHolder.Instance; }
        }

        /// <summary>
        /// Gets or sets the CurrentUserRegistryKeyForPersistentCookies.
        /// </summary>
        public string CurrentUserRegistryKeyForPersistentCookies
        {
            get { return _currentUserRegistryKeyForPersistentCookies; }
            set { _currentUserRegistryKeyForPersistentCookies = value; }
        }

        /// <summary>
        /// Gets or sets the CurrentUserRegistryKeyValueForPersistentCookies.
        /// </summary>
        public string CurrentUserRegistryKeyValueForPersistentCookies
        {
            get { return _currentUserRegistryKeyValueForPersistentCookies; }
            set { _currentUserRegistryKeyValueForPersistentCookies = value; }
        }

        /// <summary>
        /// Gets or sets the DefaultDomain.
        /// </summary>
        public string DefaultDomain
        {
            get { return _defaultDomain; }
            set { _defaultDomain = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the single service cookie manager.
        /// </summary>
        /// <param name="currentUserRegistryKeyForPersistentCookies">Registry key for the current user's persistent cookies</param>
        /// <param name="currentUserRegistryKeyValueForPersistentCookies">Registry key value for the current user's persistent cookies value</param>
        public void Initialize(string currentUserRegistryKeyForPersistentCookies, string currentUserRegistryKeyValueForPersistentCookies)
        {
            _currentUserRegistryKeyForPersistentCookies = currentUserRegistryKeyForPersistentCookies;
            _currentUserRegistryKeyValueForPersistentCookies = currentUserRegistryKeyValueForPersistentCookies;

            // Loads saved cookies only when both registry names are non-empty; otherwise the
            // persistent store keeps whatever it already holds.
            ReadStoredPersistentCookies();
        }

        /// <summary>
        /// Reads cookies from response.
        /// </summary>
        /// <param name="response">Response</param>
        public void ReadCookiesFromResponse(HttpResponseMessageProperty response)
        {
            if (response != null)
            {
                // A reply with several Set-Cookie headers arrives here as one combined string,
                // which the parser splits back into cookies.
                string setCookieHeaderValue = response.Headers[HttpResponseHeader.SetCookie];
                ReadCookiesFromResponse(setCookieHeaderValue);
            }
        }

        /// <summary>
        /// Reads cookies from the given serialized cookie value.
        /// </summary>
        /// <param name="setCookieHeaderValue">Set-Cookie header value</param>
        public void ReadCookiesFromResponse(string setCookieHeaderValue)
        {
            // An empty or missing header leaves the stored cookies unchanged rather than clearing
            // them.
            if (!String.IsNullOrEmpty(setCookieHeaderValue))
            {
                CookieCollection cookies = Dorsavia.Networking.Http.CookieParser.ParseCookies(setCookieHeaderValue);
                foreach (Cookie cookie in cookies)
                {
                    ReadCookieFromResponse(cookie);
                }
            }
        }

        /// <summary>
        /// Writes stored cookies to a request.
        /// </summary>
        /// <param name="request">Request to write cookies to</param>
        public void WriteCookiesToRequest(HttpRequestMessageProperty request)
        {
            StringBuilder cookiesBuilder = new StringBuilder();
            WriteCookiesToRequest(cookiesBuilder);
            // Adds no Cookie header when nothing is stored, so the request carries no empty
            // header.
            if(cookiesBuilder.Length > 0)
            {
                // Headers.Add appends to any Cookie header already set on the request instead of
                // replacing it.
                request.Headers.Add(HttpRequestHeader.Cookie, cookiesBuilder.ToString());
            }
        }

        /// <summary>
        /// Write cookies to request.
        /// </summary>
        /// <param name="cookiesBuilder">Builder to write cookies to</param>
        public void WriteCookiesToRequest(StringBuilder cookiesBuilder)
        {
            // Session cookies are written first, then persistent ones; a name held in both stores
            // is sent twice.
            WriteSessionCookiesToRequest(cookiesBuilder);
            WritePersistentCookiesToRequest(cookiesBuilder);
        }

        /// <summary>
        /// Write the cookies to the given cookie container.
        /// </summary>
        /// <param name="cookieContainer">Cookie container to write the cookies to</param>
        public void WriteCookiesToCookieContainer(CookieContainer cookieContainer)
        {
            WriteSessionCookiesToCookieContainer(cookieContainer);
            WritePersistentCookiesToCookieContainer(cookieContainer);
        }

        /// <summary>
        /// Write the cookies to a new cookie container.
        /// </summary>
        public CookieContainer WriteCookiesToCookieContainer()
        {
            CookieContainer result = new CookieContainer();
            WriteCookiesToCookieContainer(result);
            return result;
        }

        /// <summary>
        /// Sets the default cookie domain from request URI, if the default cookie domain is not already set.
        /// </summary>
        /// <param name="requestUri"></param>
        internal void SetDefaultCookieDomain(Uri requestUri)
        {
            // Only the first request URI sets the domain; later requests to other hosts do not
            // change it.
            if(_defaultDomain == null && requestUri != null)
            {
                _defaultDomain = requestUri.Host;
            }
        }

        #endregion

        private static bool IsPersistentCookie(System.Net.Cookie cookie)
        {
            // A cookie without Expires keeps DateTime.MinValue, so any other expiry value marks it
            // persistent.
            return !(DateTime.MinValue.Equals(cookie.Expires));
        }

        #region Utilities

        /// <summary>
        /// Writes the cookie to the request.
        /// </summary>
        /// <param name="cookie">Cookie to write</param>
        /// <param name="cookiesBuilder">Builder to write to</param>
        private static void WriteCookieToRequest(Cookie cookie, StringBuilder cookiesBuilder)
        {
            // Uses Cookie.ToString, which writes the name and value in request form, not the
            // attributes.
            cookiesBuilder.Append(cookie.ToString());
        }

        /// <summary>
        /// Reads stored persistent cookies form registry.
        /// </summary>
        /// <param name="currentUserRegistryKeyForPersistentCookies">Registry key for current users cookies</param>
        /// <param name="currentUserRegistryKeyValueForPersistentCookies">Registry key value for current user cookies</param>
        private static string ReadStoredPersistentCookiesFromRegistry(string currentUserRegistryKeyForPersistentCookies, string currentUserRegistryKeyValueForPersistentCookies)
        {
            string retValue = null;
            // Opened read-only; a missing key yields null, so there is nothing to load.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(currentUserRegistryKeyForPersistentCookies);
            if(key != null)
            {
                object value = key.GetValue(currentUserRegistryKeyValueForPersistentCookies);
                // Any value kind is turned to a string, and a missing value yields null.
                retValue = (value != null) ? value.ToString() : null;
            }
            return retValue;
        }

        /// <summary>
        /// Serializes the cookie and writes it to string builder.
        /// </summary>
        /// <param name="cookie">Cookie</param>
        /// <param name="retValue">Serialized cookie</param>
        private static void SerializeCookie(Cookie cookie, StringBuilder retValue)
        {
            // Cookies are separated by ';' and their attributes by '; ', and the parser reads both
            // back.
            if (retValue.Length > 0)
            {
                retValue.Append(";");
            }
            retValue.Append(cookie.Name);
            retValue.Append("=");
            retValue.Append(cookie.Value);

            if (IsPersistentCookie(cookie))
            {

                retValue.Append("; ");
                retValue.Append("Expires=");
                // The invariant culture keeps the stored date the same on machines with other
                // regional settings.
                retValue.Append(cookie.Expires.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(cookie.Path))
            {
                retValue.Append("; ");
                retValue.Append("Path=");
                retValue.Append(cookie.Path);
            }
            if (!String.IsNullOrEmpty(cookie.Domain))
            {
                retValue.Append("; ");
                retValue.Append("Domain=");
                retValue.Append(cookie.Domain);
            }
        }

        /// <summary>
        /// Serializes the cookies
        /// </summary>
        /// <param name="cookies">Cookies to serialize</param>
        private static string SerializeCookies(ICollection<Cookie> cookies)
        {
            StringBuilder result = new StringBuilder();
            // Assumes a non-null collection; a null argument throws here.
            foreach (Cookie cookie in cookies)
            {
                SerializeCookie(cookie, result);
            }
            return result.ToString();
        }

        /// <summary>
        /// Writes session cookies to request.
        /// </summary>
        /// <param name="cookiesBuilder">Serialized cookies</param>
        private void WriteSessionCookiesToRequest(StringBuilder cookiesBuilder)
        {
            // Locks the dictionary itself, so writers to the same store wait for this loop.
            lock (_sessionCookies)
            {
                if (_sessionCookies != null)
                {
                    foreach (Cookie cookie in _sessionCookies.Values)
                    {
                        if (cookiesBuilder.Length > 0)
                        {
                            cookiesBuilder.Append("; ");
                        }
                        WriteCookieToRequest(cookie, cookiesBuilder);
                    }
                }
            }
        }

        /// <summary>
        /// Writes persistent cookies to request.
        /// </summary>
        /// <param name="cookiesBuilder">Serialized cookies</param>
        private void WritePersistentCookiesToRequest(StringBuilder cookiesBuilder)
        {
            lock (_persistentCookies)
            {
                if (_persistentCookies != null)
                {
                    foreach (Cookie cookie in _persistentCookies.Values)
                    {
                        if (cookiesBuilder.Length > 0)
                        {
                            cookiesBuilder.Append("; ");
                        }
                        WriteCookieToRequest(cookie, cookiesBuilder);
                    }
                }
            }
        }

        /// <summary>
        /// Reads cookie from response and adds it to manager.
        /// </summary>
        /// <param name="cookie">Cookie to add</param>
        private void ReadCookieFromResponse(Cookie cookie)
        {
            AddOrReplaceCookie(cookie);
        }

        /// <summary>
        /// Adds single cookie to cookie storage.
        /// </summary>
        /// <param name="cookie">Cookie to add</param>
        private void AddOrReplaceCookie(Cookie cookie)
        {
            // All expired cookies: Remove existing
            if (cookie.Expired)
            {
                // An expired cookie removes the stored cookie of that name from both stores,
                // whichever it lived in.
                lock (_sessionCookies)
                {
                    if (_sessionCookies != null)
                    {
                        if (_sessionCookies.ContainsKey(cookie.Name))
                        {
                            // DeleteSessionCookie takes no lock itself and relies on the lock held
                            // here.
                            DeleteSessionCookie(cookie);
                        }
                    }
                }
                lock (_persistentCookies)
                {
                    if (_persistentCookies != null && _persistentCookies.ContainsKey(cookie.Name))
                    {
                        bool deleted = DeletePersistentCookie(cookie);
                        if(deleted)
                        {
                            // The registry is rewritten only when a cookie was actually removed.
                            StorePersistentCookies();
                        }
                    }
                }
            }
            // Add / replace new, if not expired
            else
            {
                if (IsPersistentCookie(cookie))
                {
                    bool modified = AddOrReplacePersistentCookie(cookie);
                    if (modified)
                    {
                        // Unchanged cookies do not trigger a registry write, which keeps repeated
                        // replies cheap.
                        StorePersistentCookies();
                    }
                }
                else
                {
                    AddOrReplaceSessionCookie(cookie);
                }
            }
        }

        /// <summary>
        /// Stores the persistent cookies to the persistent storage (currently the registry).
        /// </summary>
        private void StorePersistentCookies()
        {
            // Serializes under the lock, then writes the registry after releasing it, so other
            // threads are not held during I/O.
            string persistentCookies = null;
            lock (_persistentCookies)
            {
                persistentCookies = SerializeCookies(_persistentCookies != null ? _persistentCookies.Values : null);
            }

            // Opens the key writable, or creates it on first use.
            RegistryKey cookieKey = Registry.CurrentUser.OpenSubKey(this.CurrentUserRegistryKeyForPersistentCookies, true)
                ?? Registry.CurrentUser.CreateSubKey(this.CurrentUserRegistryKeyForPersistentCookies);

            if (String.IsNullOrEmpty(persistentCookies))
            {
                // An empty store removes the value rather than storing an empty string.
                cookieKey.DeleteValue(this.CurrentUserRegistryKeyValueForPersistentCookies);
            }
            else
            {
                cookieKey.SetValue(this.CurrentUserRegistryKeyValueForPersistentCookies, persistentCookies, RegistryValueKind.String);
            }

        }

        /// <summary>
        /// Adds or replaces the single cookie to cookie storage.
        /// </summary>
        /// <param name="cookie">Cookie to add</param>
        private bool AddOrReplaceSessionCookie(Cookie cookie)
        {
            bool retValue = false;
            if (!cookie.Expired)
            {
                lock (_sessionCookies)
                {
                    // Cookies are keyed by name only; the same name with another path or domain
                    // replaces the stored one.
                    if (!_sessionCookies.ContainsKey(cookie.Name))
                    {
                        _sessionCookies.Add(cookie.Name, cookie);
                        retValue = true;
                    }
                    else if (!cookie.Equals(this._sessionCookies[cookie.Name]))
                    {
                        _sessionCookies[cookie.Name] = cookie;
                        retValue = true;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Adds or replaces the single cookie to cookie storage.
        /// </summary>
        /// <param name="cookie">Cookie to add</param>
        /// <returns>True if the cookie was stored, false if not (e.g. expired)</returns>
        private bool AddOrReplacePersistentCookie(Cookie cookie)
        {
            bool retValue = false;
            // Stored cookies that have expired since they were saved are skipped on load.
            if (!cookie.Expired)
            {
                lock (_persistentCookies)
                {
                    if (!_persistentCookies.ContainsKey(cookie.Name))
                    {
                        _persistentCookies.Add(cookie.Name, cookie);
                        retValue = true;
                    }
                    else if (!cookie.Equals(this._persistentCookies[cookie.Name]))
                    {
                        _persistentCookies[cookie.Name] = cookie;
                        retValue = true;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Deletes a session cookie from store.
        /// </summary>
        /// <param name="cookie">Cookie to delete</param>
        /// <returns>True if the cookie was deleted, false if not</returns>
        private bool DeleteSessionCookie(Cookie cookie)
        {
            bool retValue = false;
            if (_sessionCookies != null)
            {
                // The caller must hold the _sessionCookies lock.
                retValue = _sessionCookies.Remove(cookie.Name);
            }
            return retValue;
        }

        /// <summary>
        /// Deletes a persistent cookie from store.
        /// </summary>
        /// <param name="cookie">Cookie to delete</param>
        /// <returns>True if the cookie was deleted, false if not</returns>
        private bool DeletePersistentCookie(Cookie cookie)
        {
            bool retValue = false;
            lock (_persistentCookies)
            {
                if (_persistentCookies != null)
                {
                    retValue = _persistentCookies.Remove(cookie.Name);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads the stored cookies if available and loads the cookies to store.
        /// </summary>
        private void ReadStoredPersistentCookies()
        {
            if (!String.IsNullOrEmpty(_currentUserRegistryKeyForPersistentCookies)
                && !String.IsNullOrEmpty(_currentUserRegistryKeyValueForPersistentCookies))
            {
                ReadStoredPersistentCookies(_currentUserRegistryKeyForPersistentCookies, _currentUserRegistryKeyValueForPersistentCookies);
            }
        }

        /// <summary>
        /// Reads the stored cookies if available and loads the cookies to store.
        /// </summary>
        /// <param name="currentUserRegistryKeyForPersistentCookies">Registry key for user cookies</param>
        /// <param name="currentUserRegistryKeyValueForPersistentCookies">Registry key value for user cookies</param>
        private void ReadStoredPersistentCookies(string currentUserRegistryKeyForPersistentCookies, string currentUserRegistryKeyValueForPersistentCookies)
        {
            string storedCookieString = ReadStoredPersistentCookiesFromRegistry(currentUserRegistryKeyForPersistentCookies, currentUserRegistryKeyValueForPersistentCookies);
            // Loaded cookies go only to the persistent store, whatever their expiry, and are not
            // written back.
            this.SetPersistentCookies(storedCookieString);
        }

        /// <summary>
        /// Sets the persistent cookies to store.
        /// </summary>
        /// <param name="setCookieHeaderValue">Stored cookies, serialized as set-cookie header value</param>
        private void SetPersistentCookies(string setCookieHeaderValue)
        {
            if (!String.IsNullOrEmpty(setCookieHeaderValue))
            {
                CookieCollection cookies = Dorsavia.Networking.Http.CookieParser.ParseCookies(setCookieHeaderValue);
                foreach (Cookie cookie in cookies)
                {
                    this.AddOrReplacePersistentCookie(cookie);
                }
            }
        }

        /// <summary>
        /// Write session cookies to cookie container.
        /// </summary>
        /// <param name="cookieContainer">Cookie container to write to</param>
        private void WriteSessionCookiesToCookieContainer(CookieContainer cookieContainer)
        {
            lock (_sessionCookies)
            {
                if (_sessionCookies != null)
                {
                    foreach (Cookie cookie in _sessionCookies.Values)
                    {
                        if (String.IsNullOrEmpty(cookie.Domain))
                        {
                            // Sets the domain on the stored cookie object itself, so the change
                            // stays for later requests.
                            cookie.Domain = DefaultDomain;
                        }
                        // CookieContainer.Add throws when the domain is still empty, as it is
                        // before any request has set DefaultDomain.
                        cookieContainer.Add(cookie);
                    }
                }
            }
        }

        /// <summary>
        /// Write persistent cookies to cookie container.
        /// </summary>
        /// <param name="cookieContainer">Cookie container to write to</param>
        private void WritePersistentCookiesToCookieContainer(CookieContainer cookieContainer)
        {
            lock (_persistentCookies)
            {
                if (_persistentCookies != null)
                {
                    foreach (Cookie cookie in _persistentCookies.Values)
                    {
                        if (String.IsNullOrEmpty(cookie.Domain))
                        {
                            cookie.Domain = DefaultDomain;
                        }
                        cookieContainer.Add(cookie);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Singleton class implementing lazy initialization of the singleton.
        /// </summary>
        private class SingletonHolder
        {
            #region Lifecycle

            /// <summary>
			/// Hide default constructor.
			/// </summary>
			private SingletonHolder() {}

			#endregion

			/// <summary>
			/// Singleton instance
			/// </summary>
			internal static readonly SingleServiceCookieManager Instance = new SingleServiceCookieManager();
        }

    }

	/// <summary>
	/// Behavior extensions configuration for DukeConnector cookie managers.
	/// </summary>
	public class SingleServiceCookieManagerBehaviorExtension : BehaviorExtensionElement
	{

		#region Attribute names

		/// <summary>
		/// These names must match the attribute names used in the behavior's configuration element.
		/// </summary>
		private const string CurrentUserRegistryKeyForPersistentCookiesAttributeName = "currentUserRegistryKeyForPersistentCookies";
		private const string CurrentUserRegistryKeyValueForPersistentCookiesAttributeName = "currentUserRegistryKeyValueForPersistentCookies";

		#endregion

		/// <summary>
		/// Registry key for user specific persistent cookies.
		/// </summary>
		[ConfigurationProperty(CurrentUserRegistryKeyForPersistentCookiesAttributeName, IsRequired = true)]
		public string CurrentUserRegistryKeyForPersistentCookies
		{
			get { return (string)base[CurrentUserRegistryKeyForPersistentCookiesAttributeName]; }
			set { base[CurrentUserRegistryKeyForPersistentCookiesAttributeName] = value; }
		}

		/// <summary>
		/// Registry key value for user specific persistent cookies.
		/// </summary>
		[ConfigurationProperty(CurrentUserRegistryKeyValueForPersistentCookiesAttributeName, IsRequired = true)]
		public string CurrentUserRegistryKeyValueForPersistentCookies
		{
			get { return (string)base[CurrentUserRegistryKeyValueForPersistentCookiesAttributeName]; }
			set { base[CurrentUserRegistryKeyValueForPersistentCookiesAttributeName] = value; }
		}

		/// <summary>
		/// Endpoint behavior type.
		/// </summary>
		public override Type BehaviorType
		{
			get { return typeof(SingleServiceCookieManagerEndpointBehavior); }
		}

		/// <summary>
		/// Creates the behavior for this extension.
		/// </summary>
		protected override object CreateBehavior()
		{
			// Called by WCF when the configured behavior is built; both values are required in
			// configuration.
			return new SingleServiceCookieManagerEndpointBehavior(CurrentUserRegistryKeyForPersistentCookies, CurrentUserRegistryKeyValueForPersistentCookies);
		}

	}

	/// <summary>
	/// Endpoint behavior for DukeConnector cookie behavior, that prefixes its requests with certain cookies and reads cookies from its server responses
	/// </summary>
	public class SingleServiceCookieManagerEndpointBehavior : IEndpointBehavior
	{

		/// <summary>
		/// Registry key to store persistent cookies for user to.
		/// </summary>
		private readonly string _currentUserRegistryKeyForPersistentCookies;

		/// <summary>
		/// Registry key value to store persistent cookies for user to.
		/// </summary>
		private readonly string _currentUserRegistryKeyValueForPersistentCookies;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SingleServiceCookieManagerEndpointBehavior()
		{
		}

		/// <summary>
		/// Constructor with registry key parameters specified.
		/// </summary>
		/// <param name="currentUserRegistryKeyForPersistentCookies">Registry key to store persistent cookies for user to</param>
		/// <param name="currentUserRegistryKeyValueForPersistentCookies">Registry key value to store persistent cookies for user to</param>
		public SingleServiceCookieManagerEndpointBehavior(string currentUserRegistryKeyForPersistentCookies, string currentUserRegistryKeyValueForPersistentCookies)
		{
			_currentUserRegistryKeyForPersistentCookies = currentUserRegistryKeyForPersistentCookies;
			_currentUserRegistryKeyValueForPersistentCookies = currentUserRegistryKeyValueForPersistentCookies;
		}

		/// <summary>
		/// Adds the binding parameters for behavior.
		/// </summary>
		/// <param name="endpoint">End point</param>
		/// <param name="bindingParameters">Binding parameters</param>
		public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
		{
		}

		/// <summary>
		/// Applies the client behavior:
		/// Message inspector for handling cookies is added to endpoint client.
		/// </summary>
		/// <param name="endpoint">Endpoint</param>
		/// <param name="clientRuntime">Client runtime</param>
		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			// Each client runtime gets its own inspector, and all of them share the singleton
			// store.
			clientRuntime.MessageInspectors.Add(new SingleServiceCookieManagerMessageInspector(_currentUserRegistryKeyForPersistentCookies, _currentUserRegistryKeyValueForPersistentCookies));
		}

		/// <summary>
		/// Applies the dispatch behavior.
		/// </summary>
		/// <param name="endpoint">Endpoint</param>
		/// <param name="endpointDispatcher">Endpoint dispatcher</param>
		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		/// <summary>
		/// Validates the behavior.
		/// </summary>
		/// <param name="endpoint">Endpoint to validate against</param>
		public void Validate(ServiceEndpoint endpoint)
		{
		}

	}

	/// <summary>
	/// Message inspector for client cookie handling.
	/// Cookies are read from incoming replies and stored in store, and outgoing requests have the cookies in store attached.
	/// </summary>
	public class SingleServiceCookieManagerMessageInspector : IClientMessageInspector
	{

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SingleServiceCookieManagerMessageInspector()
		{
		}

		/// <summary>
		/// Constructor with registry keyr parameters given.
		/// </summary>
		/// <param name="currentUserRegistryKeyForPersistentCookies">Registry key for user persistent cookies</param>
		/// <param name="currentUserRegistryKeyValueForPersistentCookies">Registry key value for user persistent cookies</param>
		public SingleServiceCookieManagerMessageInspector(string currentUserRegistryKeyForPersistentCookies, string currentUserRegistryKeyValueForPersistentCookies)
		{
			// Every new inspector re-initializes the shared store with its keys and reloads the
			// saved cookies.
			SingleServiceCookieManager.Instance.Initialize(currentUserRegistryKeyForPersistentCookies, currentUserRegistryKeyValueForPersistentCookies);
		}

		/// <summary>
		/// Called when outbound message is sent to service.
		/// </summary>
		/// <param name="request">Request</param>
		/// <param name="channel">Connection channel</param>
		/// <returns>Correlation state</returns>
		public object BeforeSendRequest(ref Message request, IClientChannel channel)
		{
			if (request != null)
			{
				Uri requestUri = request.Headers.To;
				SingleServiceCookieManager.Instance.SetDefaultCookieDomain(requestUri);

				// Creates the HTTP request property when it is missing, so cookies have a header
				// collection to go into.
				if (!request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
				{
					request.Properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
				}

				// Must run after the domain is set, because the default domain is taken from this
				// request's To address.
				HttpRequestMessageProperty requestMessage = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
				SingleServiceCookieManager.Instance.WriteCookiesToRequest(requestMessage);
			}
			else
			{
				Logger.Instance.AddEntry(new LogEntry(EventType.Warning, 2, "SingleServiceCookieManagerMessageInspector cannot write cookies to outgoing request because request handle is null"));
			}
			// No correlation state is needed, since reply handling reads only the reply.
			return null;
		}

		/// <summary>
		/// Called when a reply is received.
		/// </summary>
		/// <param name="reply">Reply</param>
		/// <param name="correlationState">Correlation state</param>
		public void AfterReceiveReply(ref Message reply, object correlationState)
		{
			// The indexer throws when the reply has no HTTP response property; a present property
			// of another type gives null, which is ignored.
			HttpResponseMessageProperty httpResponse = reply.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
			SingleServiceCookieManager.Instance.ReadCookiesFromResponse(httpResponse);
		}

	}

	/// <summary>
	/// Client formatter that serializes and deserializes the data to and from the wire using DukeXmlSerializer.
	/// </summary>
	public class DukeXmlClientMessageFormatter : IClientMessageFormatter
	{
		private ServiceEndpoint _serviceEndpoint;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		public DukeXmlClientMessageFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			_serviceEndpoint = endpoint;
		}

		/// <summary>
		/// Deserializes the reply.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object DeserializeReply(Message message, object[] parameters)
		{
			IDukeSerializableObject result = null;
			// Message.ToString renders the message as XML text, which is then parsed again by the
			// serializer.
			string messageAsXmlString = message.ToString();
			if (messageAsXmlString != null)
			{
				result = new Dorsavia.Patterns.DukeXmlSerializer().Deserialize(new StringReader(messageAsXmlString));
			}
			return result;
		}

		/// <summary>
		/// Serializes the request.
		/// </summary>
		/// <param name="messageVersion"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
		{
			Message result = null;
			// Only a single IDukeSerializableObject argument is serialized; any other argument
			// list gives a null message.
			if (parameters != null && parameters.Length == 1 && parameters[0] is IDukeSerializableObject)
			{
				DukeXmlSerializer xmlSerializer = new DukeXmlSerializer();
				StringWriter xmlStringWriter = new StringWriter(CultureInfo.InvariantCulture);
				xmlSerializer.Serialize(parameters[0] as IDukeSerializableObject, xmlStringWriter);
				// The XML is written to a string and then read back through XmlTextReader to
				// become the message body.
				result = Message.CreateMessage(messageVersion, "POST", new XmlTextReader(new StringReader(xmlStringWriter.ToString())));
			}
			if (result != null)
			{
				// Addresses the message to the endpoint URI, which the HTTP transport needs to
				// send it.
				result.Headers.To = _serviceEndpoint.Address.Uri;
			}
			return result;
		}
	}

	/// <summary>
	/// Behavior extensions configuration for handling of HTTP Get requests (with XML serialized response).
	/// </summary>
	public class DukeXmlResponseHttpGetBehavior : BehaviorExtensionElement
	{
		/// <summary>
		/// Endpoint behavior type.
		/// </summary>
		public override Type BehaviorType
		{
			get { return typeof(DukeXmlResponseExtendedWebHttpGetBehavior); }
		}

		/// <summary>
		/// Creates the behavior for this extension.
		/// </summary>
		protected override object CreateBehavior()
		{
			return new DukeXmlResponseExtendedWebHttpGetBehavior();
		}
	}

	/// <summary>
	/// Behavior for requests that expect response in XML format.
	/// </summary>
	public class DukeXmlResponseExtendedWebHttpGetBehavior : WebHttpBehavior
	{
		/// <summary>
		/// Gets the client request formatter.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			return new DukeXmlResponseHttpGetClientMessageFormatter(operationDescription, endpoint);
		}

		/// <summary>
		/// Gets the client reply formatter.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		protected override IClientMessageFormatter GetReplyClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			return new DukeXmlResponseHttpGetClientMessageFormatter(operationDescription, endpoint);
		}
	}

	/// <summary>
	/// Client formatter that serializes the data to HTTP Get and deserializes the response from XML string.
	/// </summary>
	public class DukeXmlResponseHttpGetClientMessageFormatter : IClientMessageFormatter
	{
		private OperationDescription _operationDescription;
		private ServiceEndpoint _serviceEndpoint;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		public DukeXmlResponseHttpGetClientMessageFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			_operationDescription = operationDescription;
			_serviceEndpoint = endpoint;
		}

		/// <summary>
		/// Deserializes the reply.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object DeserializeReply(Message message, object[] parameters)
		{
			IDukeSerializableObject result = null;

			string messageAsXmlString = message.ToString();
			if (messageAsXmlString != null)
			{
				result = new Dorsavia.Patterns.DukeXmlSerializer().Deserialize(new StringReader(messageAsXmlString));
			}
			return result;
		}

		/// <summary>
		/// Serializes the request.
		/// </summary>
		/// <param name="messageVersion"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
		{
			// A bodiless message; the request data travels in the query string set below.
			Message result = Message.CreateMessage(messageVersion, "GET");
			result = WriteHttpGetParametersToMessage(result, parameters);
			result.Headers.To = _serviceEndpoint.Address.Uri;
			return result;
		}

		/// <summary>
		/// Writes operation name and HTTP Get parameters to message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		private Message WriteHttpGetParametersToMessage(Message message, object[] parameters)
		{
			// Write parameters from array to lists of names and values
			List<string> parameterNames = new List<string>();
			List<string> parameterValues = new List<string>();

			// Add operation as first parameter.
			parameterNames.Add("operation");
			// The operation name always comes first, as operation=<name>, ahead of the real
			// parameters.
			parameterValues.Add(_operationDescription.Name);

			if (parameters != null)
			{
				for(int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++)
				{
					string parameterName = GetParameterName(parameterIndex);
					parameterNames.Add(parameterName);
					// A null argument becomes an empty value, as "name=", rather than being left
					// out.
					parameterValues.Add(parameters[parameterIndex] != null ? parameters[parameterIndex].ToString() : null);
				}
			}

			// Create HTTP Get query string
			StringBuilder queryString = new StringBuilder();
			for (int index = 0; index < parameterNames.Count; index++)
			{
				if (index > 0)
				{
					queryString.Append('&');
				}
				queryString.Append(parameterNames[index]);
				queryString.Append('=');
				if (parameterValues[index] != null)
				{
					// Values are URL-encoded and names are not, so names must already be
					// query-safe.
					string paramValue = HttpUtility.UrlEncode(parameterValues[index]);
					queryString.Append(paramValue);
				}
			}

			// Add query string to message as HTTP Get: QueryString=..., SuppressEntityBody=true, Method=GET.
			HttpRequestMessageProperty hrmp = new HttpRequestMessageProperty();
			// Stops WCF from sending a body with the GET request.
			hrmp.SuppressEntityBody = true;
			hrmp.Method = "GET";
			hrmp.QueryString = queryString.ToString();
			// Replaces any HTTP request property already on the message.
			message.Properties[HttpRequestMessageProperty.Name] = hrmp;

			return message;
		}

		/// <summary>
		/// Gets the parameter name by parameter index.
		/// </summary>
		/// <param name="parameterIndex"></param>
		/// <returns></returns>
		private string GetParameterName(int parameterIndex)
		{
			MessageDescription message = _operationDescription.Messages[0];
			// Names come from the first message's body parts, in the same order as the call
			// arguments; extra arguments would go past the list.
			return message.Body.Parts[parameterIndex].Name;
		}
	}

	/// <summary>
	/// Behavior for service invocations.
	/// </summary>
	public class DukeXmlSerializationExtendedWebHttpBehavior : WebHttpBehavior
	{

		/// <summary>
		/// Gets the client request formatter.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			return new DukeXmlClientMessageFormatter(operationDescription, endpoint);
		}

		/// <summary>
		/// Gets the client reply formatter.
		/// </summary>
		/// <param name="operationDescription"></param>
		/// <param name="endpoint"></param>
		/// <returns></returns>
		protected override IClientMessageFormatter GetReplyClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
		{
			return new DukeXmlClientMessageFormatter(operationDescription, endpoint);
		}
	}

	/// <summary>
	/// Behavior extensions configuration for service invocation.
	/// </summary>
	public class DukeXmlSerializationWebHttpBehavior : BehaviorExtensionElement
	{
		/// <summary>
		/// Endpoint behavior type.
		/// </summary>
		public override Type BehaviorType
		{
			get { return typeof(DukeXmlSerializationExtendedWebHttpBehavior); }
		}

		/// <summary>
		/// Creates the behavior for this extension.
		/// </summary>
		protected override object CreateBehavior()
		{
			return new DukeXmlSerializationExtendedWebHttpBehavior();
		}
	}
}
