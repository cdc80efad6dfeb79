namespace Tekla.Reviewer.ViewModel.Online
{
	using System;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using Tekla.WPF.Composition;

	/// <summary>
    /// Provide open in external application method.
	/// </summary>
	[Export(typeof(ExternalAppLauncher))]
	[SystemComponent]
	public sealed class ExternalAppLauncher
	{
		#region OpenInExternalApp

		/// <summary>
		/// Starts a process resource by specifying the uri on the server address.
		/// </summary>
		/// <param name="uri">The URI.</param>
		[CommandHandler("OpenInExternalApp", typeof(Uri))]
		public void OpenInExternalApp(Uri uri)
		{
			// A null link is ignored rather than opening a browser.
			if (uri == null)
				return;

			if (uri.IsAbsoluteUri)
			{
				// The shell opens the address with the default handler, usually the web browser.
				Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
			}
			else
			{
				// Relative links are resolved against the product base address.
				Process.Start(new ProcessStartInfo(new Uri(ProductInfo.BaseUri, uri).AbsoluteUri));
			}
		}

		#endregion
	}
}
