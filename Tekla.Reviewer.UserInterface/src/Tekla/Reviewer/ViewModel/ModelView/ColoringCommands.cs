using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.WPF.Controls;
using Tekla.Reviewer.ViewModel.ColorManagement;
using Tekla.Reviewer.ViewModel.ModelView;
using Tekla.WPF.Composition;
using Drawing = System.Drawing;
using Media = System.Windows.Media;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// Command handlers for colouring model objects. The workspace and main window come in through
    /// MEF imports.
    /// </summary>
    [WPF.Composition.SystemComponent]
    public sealed class ColoringCommands
    {
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(UserInterface.Shell.MainWindow))]
        public UserInterface.Shell.MainWindow MainWindow { private get; set; }

        /// <summary>
        /// Opens a modal colour picker centred on the main window, starting at the item's colour,
        /// and applies the chosen colour to the item's reference objects.
        /// </summary>
        [CommandHandler("ShowCustomColorPicker", typeof(ColorItem))]
        public void ShowCustomColorPicker(ColorItem colorAndParts)
        {
            var colorPickerDialog = new ColorPickerDialog { CurrentColor = AsMediaColor(colorAndParts.Color),
                                                            Owner = MainWindow,
                                                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                                            Style = Application.Current.Resources[typeof(ColorPickerDialog)] as Style };

            // Fixing problems that start occuring if the color dialog is opened while the control has lost focus. Uses the activation fix timer to recapture
            // the mouse when the dialog becomes visible, once that happens the timer is stopped.

            var activationFixTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.5) };
            // Checks every half second. The timer stops only after the dialog has been seen
            // visible, doing a single capture and release.
            activationFixTimer.Tick += (s, e) =>
                                       {
                                           if (colorPickerDialog.IsVisible)
                                           {
                                               colorPickerDialog.CaptureMouse();
                                               colorPickerDialog.ReleaseMouseCapture();
                                               activationFixTimer.Stop();
                                           }
                                       };
            activationFixTimer.Start();

            // Cancelling or closing the dialog leaves all colours unchanged.
            if (colorPickerDialog.ShowDialog() is true)
            {
                Media.Color c = colorPickerDialog.SelectedColor;
                // The alpha of the chosen colour is kept.
                var color = Drawing.Color.FromArgb(c.A, colorPickerDialog.SelectedColor.R, colorPickerDialog.SelectedColor.G, colorPickerDialog.SelectedColor.B);
                // The dialog reports a change after a slider drag or a typed alpha value: a palette
                // colour accepted as it is still applies, the empty default colour takes it away.
                Workspace.Objects.SetColor(color, colorAndParts.ReferenceObjects, colorPickerDialog.ColorChanged || !colorAndParts.Color.IsEmpty);
            }
        }

        private static Media.Color AsMediaColor(Drawing.Color color)
        {
            // A fully transparent colour, whatever its RGB values, starts the picker at opaque
            // white.
            if (color.A == 0)
            {
                color = Drawing.Color.White;
            }

            return Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
