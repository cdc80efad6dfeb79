/*
 * The three public helpers differ only in icon and buttons, and each goes through the private
 * Show, which picks the owner window and the caption in one place.
 */
namespace Tekla.Reviewer.ViewModel.Shell
{
    using System.Windows;
    using Tekla.WPF.Controls;

    /// <summary>
    /// The application's message boxes, shown through WpfMessageBox over the main window while it
    /// is visible. A missing caption becomes the product name.
    /// </summary>
    public static class MessageBox
    {
        public static WpfMessageBoxResult ShowError(string message, string caption = null)
        {
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static WpfMessageBoxResult ShowInfo(string message, string caption = null)
        {
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static WpfMessageBoxResult ShowQuestion(string message, string caption, MessageBoxButton button)
        {
            return Show(message, caption, button, MessageBoxImage.Question);
        }

        private static WpfMessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Application.Current is null when no WPF application is running, and the owner is
            // then null.
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            // A main window that exists but is hidden is not used, so the box opens without an
            // owner. Only a null caption is replaced, so an empty string stays empty.
            return WpfMessageBox.Show(owner != null && owner.IsVisible ? owner : null, message, caption ?? ProductInfo.ProductName, button, icon);
        }
    }
}
