namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WPF
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Shows its overlay in a transparent window kept over this element, so that the overlay draws
    /// above a hosted native 3D view, which WPF content of the same window cannot cover.
    /// </summary>
    [ContentProperty("Overlay")]
    public class AirspaceRepair : FrameworkElement
    {
        public static readonly DependencyProperty OverlayProperty = DependencyProperty.Register(
            "Overlay", typeof(object), typeof(AirspaceRepair),
            new PropertyMetadata(null, (d, e) => ((AirspaceRepair)d).TransparentWindow.Content = e.NewValue));

        private Window owner;

        public AirspaceRepair()
        {
            TransparentWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                // Nearly transparent rather than clear: a clear layered window lets the mouse through,
                // and the workspace takes its input from this window.
                Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255)),
                ShowInTaskbar = false,
                ShowActivated = false,
                ResizeMode = ResizeMode.NoResize
            };
            TransparentWindow.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });

            // A click in the overlay activates its window, so the keys pressed then also go on through
            // this element to the view and the main window, which handle them.
            TransparentWindow.KeyDown += (s, e) => { if (!e.Handled && !Forward(e, Keyboard.PreviewKeyDownEvent)) Forward(e, Keyboard.KeyDownEvent); };
            Loaded += (s, e) => Attach();
            Unloaded += (s, e) => Detach();
            LayoutUpdated += (s, e) => Reposition();
            IsVisibleChanged += (s, e) => Reposition();
        }

        /// <summary>
        /// Gets the window that holds the overlay.
        /// </summary>
        public Window TransparentWindow { get; private set; }

        public object Overlay
        {
            get { return GetValue(OverlayProperty); }
            set { SetValue(OverlayProperty, value); }
        }

        private bool Forward(KeyEventArgs e, RoutedEvent routedEvent)
        {
            var args = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = routedEvent };
            RaiseEvent(args);
            return args.Handled;
        }

        private void Attach()
        {
            owner = Window.GetWindow(this);
            if (owner == null)
                return;

            TransparentWindow.Owner = owner;
            owner.LocationChanged += OnOwnerMoved;
            owner.StateChanged += OnOwnerMoved;
            Reposition();
        }

        private void Detach()
        {
            if (owner != null)
            {
                owner.LocationChanged -= OnOwnerMoved;
                owner.StateChanged -= OnOwnerMoved;
                owner = null;
            }

            TransparentWindow.Hide();
        }

        private void OnOwnerMoved(object sender, EventArgs e)
        {
            Reposition();
        }

        private void Reposition()
        {
            var source = PresentationSource.FromVisual(this);
            if (owner == null || source == null || !IsVisible || owner.WindowState == WindowState.Minimized)
            {
                TransparentWindow.Hide();
                return;
            }

            // Screen position is in device pixels; the window is placed in device-independent units.
            var topLeft = source.CompositionTarget.TransformFromDevice.Transform(PointToScreen(new Point()));
            TransparentWindow.Left = topLeft.X;
            TransparentWindow.Top = topLeft.Y;
            TransparentWindow.Width = ActualWidth;
            TransparentWindow.Height = ActualHeight;
            if (!TransparentWindow.IsVisible)
                TransparentWindow.Show();
        }
    }
}
