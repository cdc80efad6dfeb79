/*
 * Keeps the current user's identity and a credential cache, exported through MEF as itself and as
 * two principal interfaces. After imports are satisfied, a successful authentication refreshes the
 * identity from the returned profile. A server that becomes available resumes the session when a
 * stored profile exists. Startup restoration does the same from the logged-in or stored profile,
 * and a profile without the activation key opens a registration-complete page.
 */
namespace Tekla.Reviewer.ViewModel.Principal
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Net;
	using System.Security.Principal;
	using Tekla.ArrowheadOnline.Client;
	using Tekla.Network.Services;
	using Tekla.Principal;
	using Tekla.Reviewer.ViewModel.Online;
	using Dorsavia.ObjectModel;

	[Export(typeof(TeklaPrincipal))]
	[Export(typeof(IPrincipal))]
	[Export(typeof(Tekla.Principal.ITeklaPrincipal))]
	public sealed class TeklaPrincipal : ITeklaPrincipal, IPrincipal, IPartImportsSatisfiedNotification
	{
		[Import(typeof(IAuthentication))]
		internal IAuthentication Authentication { private get; set; }

		[Import(typeof(Online.NavigationManager))]
		public Online.NavigationManager NavigationManager { private get; set; }

		[Import(typeof(IServerStatus))]
		public IServerStatus ServerStatus { private get; set; }

		/// <summary>
		/// MEF calls this once the imports are set, so Authentication and ServerStatus are usable
		/// here. Each call adds another pair of handlers.
		/// </summary>
		public void OnImportsSatisfied()
		{
			Authentication.AuthenticationCompleted += (s, e) =>
			{
				// A failed or cancelled authentication leaves the current identity as it is.
				if (e.Error == null && !e.Cancelled)
					SetIdentity(e.Profile);
			};
			ServerStatus.ServerAvailabilityChanged += (s, e) =>
			{
				if (User.StoredProfile != null && e.IsAvailable)
					Authentication.ContinueSessionAsync();
			};
		}

		public void RestoreUserIdentityOnStartup()
		{
			// The logged-in profile wins over the stored one. If both are null, null goes to
			// SetIdentity, which then skips the new-account check.
			SetIdentity(User.LoggedInProfile ?? User.StoredProfile);

			if (User.StoredProfile != null && ServerStatus.IsServerAvailable) // the user restarted the application when the stored profile is not null (!= anonymous) and server status is available
				Authentication.ContinueSessionAsync();
		}

		public ITeklaIdentity Identity { get { return _identity; } }

		public event EventHandler<IdentityEventArgs> IdentityChanged;

		private readonly TeklaIdentity _identity = new TeklaIdentity();

		public ICredentials Credentials { get { return _credentialCache; } }

		private readonly CredentialCache _credentialCache = new CredentialCache();

		public NetworkCredential GetMyTeklaCredential()
		{
			return new NetworkCredential(Identity.Email, User.ReadStoredPassword());
		}

		private void SetIdentity(Profile profile)
		{
			// IdentityChanged is raised only when Initialize returns true.
			if (_identity.Initialize(profile))
				IdentityChanged.Raise(this, new IdentityEventArgs(this.Identity));

			if (profile != null)
			{
				// The profile counts as new when its property dictionary lacks the
				// activatedBIMsight key. A null ProfileId becomes Guid.Empty in the URL.
				var isNewAccount = !profile.ObjectPropertyDictionary.ContainsKey("activatedBIMsight");
				if (isNewAccount)
					VisitRegistrationCompleteWebPage(profile.ProfileId.GetValueOrDefault());
			}
		}

		private void VisitRegistrationCompleteWebPage(Guid profileId)
		{
			var relativeUrl = String.Format("/client/registrationComplete.jsp?profileId={0}", profileId.ToUrlParameter());
			NavigationManager.GoToPage(new Uri(relativeUrl, UriKind.Relative));
		}

		#region IPrincipal Members

		bool IPrincipal.IsInRole(string role)
		{
			throw new NotImplementedException();
		}

		IIdentity IPrincipal.Identity
		{
			get { return Identity; }
		}

		#endregion
	}
}
