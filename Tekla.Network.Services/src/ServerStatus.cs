using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Threading;
using Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Service provider implementation to check the availability of the
    /// network servers.
    /// </summary>
    /// <remarks>
    /// This class is a shared component.
    /// </remarks>
    [Export(typeof(IErrorObserver))]
    [Export(typeof(IServerStatus))]
    internal sealed class ServerStatus : IServerStatus, IErrorObserver, IDisposable
    {
        #region Fields

        private readonly Timer _timer;
        private bool _available;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStatus"/> class.
        /// </summary>
        public ServerStatus()
        {
            // Captured on the constructing thread so availability changes can be posted back to
            // it; when constructed on a thread with no context this is null and handlers run on
            // the timer thread.
            SynchronizationContext = SynchronizationContext.Current;
            PingInterval = TimeSpan.FromMinutes(3);
            // A due time of zero makes the first ping happen right away on a thread-pool thread,
            // then every PingInterval (three minutes by default).
            _timer = new Timer(TimerProc, null, TimeSpan.Zero, PingInterval);
            // The subscription is static, so it keeps this instance reachable until Dispose
            // removes it.
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        #endregion

        #region IServerStatus Members

        /// <summary>
        /// Occurs when the server availability status changes.
        /// </summary>
        public event EventHandler<ServerAvailabilityEventArgs> ServerAvailabilityChanged;

        public event EventHandler<ProxyAuthenticationRequiredEventArgs> ProxyAuthenticationRequired;
 

        /// <summary>
        /// Disposes any allocated resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose stops the timer before unsubscribing, so a network change arriving in
            // between can still call Change on a disposed timer.
            _timer.Dispose();
            NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
        }

        /// <summary>
        /// Starts checking the status in periodical basis.
        /// </summary>
        public void CheckStatus()
        {
            RestartMonitoring();
        }

        /// <summary>
        /// Gets the flag indicating whether the server is available, updated by calling Ping method.
        /// </summary>
        public bool IsServerAvailable
        {
            get { return _available; }
            private set
            {
                // Setting the same value raises nothing, so subscribers only see real transitions.
                if (value != _available)
                {
                    _available = value;
                    RaiseServerAvailabilityChanged();
                }
            }
        }


        public SynchronizationContext SynchronizationContext { get; set; }


        public TimeSpan PingInterval { get; set; }

        #endregion

        private void Ping()
        {
            try
            {
                var r = Service.Ping();
                // A reply that arrives but reports a failed operation counts as unavailable, the
                // same as an unreachable server.
                IsServerAvailable = r.IsOperationSuccessful();
            }
            catch (EndpointNotFoundException enfex)
            {
                DebugOutput.WriteLine(this, "Cannot reach server: {0}", enfex.Message);
                IsServerAvailable = false;
                // A proxy demanding credentials shows up as an HTTP protocol error wrapped inside
                // the endpoint failure; only that case raises ProxyAuthenticationRequired, after
                // availability is already set to false.
                var webEx = enfex.InnerException as WebException;
                if (webEx != null && webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    // The cast assumes a protocol error always carries an HTTP response.
                    if (((HttpWebResponse)webEx.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        ProxyAuthenticationRequired.Raise(this, new ProxyAuthenticationRequiredEventArgs(webEx));
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure is treated as unavailable rather than allowed to escape the
                // timer callback, where an unhandled exception would end the process.
                DebugOutput.WriteLine(this, "Cannot reach server: {0}", e.Message);
                IsServerAvailable = false;
            }
        }

        /// <summary>
        /// Restarts the monitoring. It should be called after a soon reply is received from
        /// the server to start checking status in more regular manner than before.
        /// </summary>
        private void RestartMonitoring()
        {
            // Also used to leave the stopped state, because a zero due time forces an immediate
            // ping instead of waiting a full interval.
            _timer.Change(TimeSpan.Zero, PingInterval);
        }

        /// <summary>
        /// Stops the monitoring. It should be called when there is no network connection to
        /// preserve network resources.
        /// </summary>
        private void StopMonitoring()
        {
            // An infinite due time halts callbacks without disposing the timer, so
            // RestartMonitoring can resume it.
            _timer.Change(Timeout.Infinite, 0);
        }

        private void TimerProc(object state)
        {
            Ping();
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // Pinging is pointless with no network, so the schedule is halted and the status is
            // marked unavailable without contacting the server.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                RestartMonitoring();
            }
            else
            {
                StopMonitoring();
                IsServerAvailable = false;
            }
        }

        void IErrorObserver.Error(Exception error)
        {
            // Only communication and timeout failures trigger an immediate re-check; other errors
            // are ignored here.
            if (error is CommunicationException || error is TimeoutException)
            {
                DebugOutput.WriteLine(this, "Exception while communicating to server: {0}", error.Message);
                RestartMonitoring();
                return;
            }
        }

        private void RaiseServerAvailabilityChanged()
        {
            // The handler is copied first so an unsubscribe on another thread cannot null it
            // between the check and the call.
            var a = ServerAvailabilityChanged;
            if (a != null)
            {
                // The status is read here, before posting, so a later change cannot alter what
                // this notification reports.
                var args = IsServerAvailable ? ServerAvailabilityEventArgs.Available : ServerAvailabilityEventArgs.NotAvailable;
                if (SynchronizationContext != null)
                {
                    // The posted delegate re-reads the event when it runs, so handlers added or
                    // removed in the meantime are honoured.
                    SynchronizationContext.Post(_ => ServerAvailabilityChanged.Raise(this, args), null);
                }
                else
                {
                    a(this, args);
                }
            }
        }
    }
}
