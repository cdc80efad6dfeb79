namespace Tekla.Reviewer.ViewModel.Online
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reflection;
    using System.Windows.Threading;
    using Tekla.BIM.Toolkit;
    using Tekla.Network.Services;
    using Tekla.Principal;
    using Tekla.WPF.Composition;

    /// <summary>
    /// View model for managing update logic
    /// </summary>
    [Export(typeof(Update))]
    public sealed class Update : BindingSource, IPartImportsSatisfiedNotification
    {
        private bool _newVersionAvailable;

        [Import(typeof(IApplicationDeployment))]
        internal IApplicationDeployment ApplicationDeployment { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { private get; set; }

    	/// <summary>
    	/// Re-checks hourly while running; the startup check covers the first hour.
    	/// </summary>
    	private readonly DispatcherTimer _checkForUpdate = new DispatcherTimer { Interval = TimeSpan.FromHours(1) };

		[Import(typeof(ExternalAppLauncher))]
		public ExternalAppLauncher ExternalAppLauncher { private get; set; }

        #region ImportsSatisfied

        public void OnImportsSatisfied()
        {
            // The completion handler is attached before the timer starts, so no hourly result is
            // missed.
            ApplicationDeployment.CheckForUpdateCompleted += OnCheckForUpdateCompleted;

            // Each tick only starts the check; its result comes back through
            // OnCheckForUpdateCompleted.
            _checkForUpdate.Tick += (sender, args) => ApplicationDeployment.CheckForUpdateAsync();
            _checkForUpdate.Start();
        }

		#endregion

		#region Commands

        /// <summary>
        /// Checks for update on start-up.
        /// </summary>
        [StartupMethod]
		public void CheckForUpdateOnStartup()
		{
			ApplicationDeployment.CheckForUpdateAsync();
		}

		#endregion

		#region NewVersionAvailable

		/// <summary>
		/// Gets the flag that indicates whether a new version is available for update.
		/// </summary>
		/// <remarks>
		/// Call the <see cref="IApplicationDeployment.CheckForUpdateAsync"/> method to check for updates from the server asynchronously. 
		/// Refers to <see cref="IApplicationDeployment.CheckForUpdateCompleted"/> for updated results.
		/// </remarks>
		public bool NewVersionAvailable
		{
			get { return _newVersionAvailable; }
			private set
			{
				// Notify only on a real change, so repeated hourly checks with the same outcome do
				// not refresh bindings.
				if (_newVersionAvailable != value)
				{
					_newVersionAvailable = value;
					RaisePropertyChanged("NewVersionAvailable");
				}
			}
		}

		#endregion

		#region OnCheckForUpdateCompleted

        private static bool IsServerHasNewerVersion(string serverVersion, Version currentVersion)
        {
            // The server sends this marker when no installer is assigned; it is not a version.
            if ("NoCurrentInstallerSelected".Equals(serverVersion))
                return false;

        	Version newVersion;

        	try
        	{
				//server returns the version in a format already split with dots. Version constructor will suite for this too.
				newVersion = new Version(serverVersion);
			}
        	catch (Exception)
        	{
                //NOTE!!! any kind conversion error will do, do not block bimsight because of this.
                return false;
            }

			// A negative result means the current version precedes the server's.
			var versionDifference = currentVersion.CompareTo(newVersion);
			if (versionDifference < 0) //check if server has newer version
				return true;

        	return false;
        }

        private void OnCheckForUpdateCompleted(object sender, CheckForUpdateCompletedEventArgs e)
        {
            // Failed or cancelled checks leave the previous flag as it was rather than resetting
            // it.
            if (e.Error == null && !e.Cancelled)
            {
                //check if server has newer version
                NewVersionAvailable = IsServerHasNewerVersion(e.AvailableVersion, ProductInfo.Version);
            }
        }

        
        [CommandHandler("UpgradeSoftware")]
        public void UpgradeSoftwareVersion()
        {
            // Any architecture other than X86, including MSIL, is reported as x64.
            string arch = Assembly.GetEntryAssembly().GetName().ProcessorArchitecture == ProcessorArchitecture.X86 ? "x86" : "x64";
			// A missing profile identifier falls back to the default value instead of throwing.
			var relativeUrl = string.Format("/update.jsp?step=2&p={0}&profileId={1}&installationId={2}", arch, Principal.Identity.ProfileIdentifier.GetValueOrDefault().ToUrlParameter(), ApplicationDeployment.InstallationId.ToBase64UrlSafe());

            // The relative link is resolved against the product base address by the launcher.
            ExternalAppLauncher.OpenInExternalApp(new Uri(relativeUrl, UriKind.Relative));
        }

		#endregion
	}
}
