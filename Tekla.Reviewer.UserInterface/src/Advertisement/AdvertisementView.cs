using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Tekla.Reviewer.ViewModel.Advertisement;

namespace Tekla.Reviewer.UserInterface.Advertisement
{
	/// <summary>
	/// Advertisement view
	/// </summary>
	internal sealed class AdvertisementView : Control, IDisposable
	{
		/// <summary>
		/// Called after the template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The template must contain the browser, image and frame parts and a view model must
			// be the data context; if any is missing the view shows nothing and no click handlers
			// are attached.
			webBrowser = Template.FindName("PART_WebBrowser", this) as WebBrowser;
			Image image = Template.FindName("PART_Image", this) as Image;
			Frame frame = Template.FindName("PART_Frame", this) as Frame;

			var viewModel = DataContext as AdvertisementViewVM;

			if (viewModel == null || webBrowser == null || image == null || frame == null)
			{
				return;
			}

			// Explicit advertisement data takes precedence over the slot identifier.
			if (AdvertisementData != null)
			{
				viewModel.SetAdvertisementData(AdvertisementData);
			}
			else
			{
				viewModel.SetAdvertisementData(AdvertisementSlotIdentifier);
			}

			if (viewModel.IsHtml)
			{
				webBrowser.Navigate(viewModel.AdvertisementUri);
				// The handler is attached after the first Navigate call, so every later navigation
				// inside the browser is treated as a click and cancelled, keeping the content
				// fixed.
				webBrowser.Navigating += (s, e) =>
				{
					HandleUserClick(e.Uri);
					e.Cancel = true;
				};
			}
			else if (viewModel.IsImage)
			{
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.UriSource = viewModel.AdvertisementUri;
				bitmap.EndInit();
				image.Source = bitmap;
				image.MouseUp += (s, e) =>
				{
					HandleUserClick(viewModel.ImageLinkUri);
				};
			}
			else if (viewModel.IsXaml)
			{
				frame.Navigate(viewModel.AdvertisementUri);
				// Same pattern as the browser: any navigation after the initial page is cancelled
				// and passed on as a click.
				frame.Navigating += (s, e) =>
				{
					HandleUserClick(e.Uri);
					e.Cancel = true;
				};
			}
		}

		/// <summary>
		/// Handles click events from tags and scripts; starts a browser with the URI in argument.
		/// </summary>
		/// <param name="uri">Uri used.</param>
		private void HandleUserClick(Uri uri)
		{
			// Only absolute http and https addresses are passed to the shell; other schemes and
			// relative or null URIs start nothing.
			if (uri != null && uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Process.Start(uri.ToString());
			}

			// The event is raised on every click, whether or not a browser was started.
			AdvertisementClicked.Raise(this, new EventArgs());
		}

		/// <summary>
		/// Clicked event
		/// </summary>
		public event EventHandler AdvertisementClicked;

		/// <summary>
		/// Static constructor
		/// </summary>
		static AdvertisementView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvertisementView), new FrameworkPropertyMetadata(typeof(AdvertisementView)));
		}

		/// <summary>
		/// Implement IDisposable.
		/// </summary>
		public void Dispose()
		{
			// Only the browser needs disposing; it stays null if the template was never applied.
			if (this.webBrowser != null)
			{
				this.webBrowser.Dispose();
			}
		}

		/// <summary>
		/// Dependency property for the Advertisement Slot Identifier, such as 3D_iPad
		/// </summary>
		public static readonly DependencyProperty AdvertisementSlotIdentifierProperty =
			DependencyProperty.Register("AdvertisementSlotIdentifier", typeof(string), typeof(AdvertisementView));

		/// <summary>
		/// Gets and set the AdvertisementSlotIdentifier via the dependency property AdvertisementSlotIdentifierProperty.
		/// </summary>
		public string AdvertisementSlotIdentifier
		{
			get
			{
				return (string)GetValue(AdvertisementSlotIdentifierProperty);
			}
			set
			{
				SetValue(AdvertisementSlotIdentifierProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the advertisement data.
		/// If this is set, the AdvertisementSlotIdentifier is resolved from the given
		/// AdvertisementData using current language and platform settings.
		/// </summary>
		public AdvertisementData AdvertisementData { get; set; }

		/// <summary>
		/// Web browser used to show advertisement content
		/// </summary>
		private WebBrowser webBrowser;
	}
}
