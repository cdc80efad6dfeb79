using System;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel.Advertisement;

namespace Tekla.Reviewer.UserInterface.Advertisement
{
    internal sealed class AdvertisementDialog : Window
    {
        private AdvertisementView advertisementView;

        /// <summary>
        /// Points the default style key at this type, so the dialog takes its own themed style and
        /// template rather than the plain Window one.
        /// </summary>
        static AdvertisementDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvertisementDialog), 
                new FrameworkPropertyMetadata(typeof(AdvertisementDialog)));
        }

        internal AdvertisementData AdvertisementData { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.advertisementView = this.Template.FindName("PART_AdvertisementView", this) as AdvertisementView;
            if (this.advertisementView != null)
            {
                this.advertisementView.AdvertisementData = this.AdvertisementData;
                this.advertisementView.AdvertisementClicked += (s,e) => this.Close();
            }

            var notNowButton = this.Template.FindName("PART_NotNowButton", this) as Button;
            if (notNowButton != null)
                notNowButton.Click += (s,e) => this.Close();

            // When the DataContext is an AdvertisementDialogVM, AdvertisementData must be non-null
            // here, since its URI is read without a check.
            var viewModel = this.DataContext as AdvertisementDialogVM;
            if (viewModel != null)
                viewModel.AdvertisementUri = this.AdvertisementData.AdvertisementUri;

            // The main window's event keeps a reference to this dialog until OnClosed removes the
            // handler.
            Application.Current.MainWindow.StateChanged += this.MainWindow_StateChanged;
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Restoring to Normal or Maximized shows the dialog again after a minimise has hidden
            // it.
            switch (Application.Current.MainWindow.WindowState)
            {
                case WindowState.Normal:
                case WindowState.Maximized:
                    {
                        this.Visibility = Visibility.Visible;
                        break;
                    }
                case WindowState.Minimized:
                    {
                        this.Visibility = Visibility.Hidden;
                        break;
                    }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.advertisementView != null)
            {
                this.advertisementView.Dispose();
            }

            // The application or its main window may already be gone when the dialog closes during
            // shutdown, so both are checked before unsubscribing.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.StateChanged -= this.MainWindow_StateChanged;
            }
        }
    }
}
