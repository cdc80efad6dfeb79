/*
 * Wraps whatever DataContext the button receives in a ColorIndicatorVM and ties that view model's
 * Load and Unload to the Loaded and Unloaded events. On click it hands a ColorPickerVM to
 * ColorPickerPopup. The palette comes from the shared ModelViewColors, with every entry paired
 * with the parts the view model reports as coloured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.ColorManagement;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.ModelView;
using Color = System.Drawing.Color;

namespace Tekla.Reviewer.UserInterface.ColorManagement
{
    /// <summary>Displays a color and opens a color picker popup when clicked.</summary>
    internal class ColorIndicator : Button
    {
        private ModelViewColors modelViewColors;

        public ColorIndicator(IWorkspace workspace, ModelList modelList, ModelViewColors modelViewColors)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            if (modelList == null)
            {
                throw new ArgumentNullException("modelList");
            }

            if (modelViewColors == null)
            {
                throw new ArgumentNullException("modelViewColors");
            }

            this.modelViewColors = modelViewColors;

            DataContextChanged += (s, e) =>
                                  {
                                      // Assigning DataContext here raises this handler again, but
                                      // the new value is a ColorIndicatorVM, so the wrap happens
                                      // only once. A null value is left as it is.
                                      if (!(e.NewValue is ColorIndicatorVM) && (e.NewValue != null))
                                      {
                                          DataContext = new ColorIndicatorVM(workspace, modelList, DataContext);
                                      }
                                  };

            Loaded += (param0, param1) =>
                      {
                          ColorIndicatorVM vm = DataContext as ColorIndicatorVM;
                          if (vm != null)
                          {
                              vm.Load();
                          }
                      };

            Unloaded += (param0, param1) =>
                        {
                            ColorIndicatorVM vm = DataContext as ColorIndicatorVM;
                            if (vm != null)
                            {
                                vm.Unload();
                            }
                        };
        }

        static ColorIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorIndicator), new FrameworkPropertyMetadata(typeof(ColorIndicator)));
        }

        protected override void OnClick()
        {
            var vm = DataContext as ColorIndicatorVM;

            // Without a view model or a brush there is no starting colour, so the click does
            // nothing.
            if ((vm != null) && (vm.ItemBrush != null))
            {
                var colors = new List<ColorItem>();
                var coloredParts = vm.GetColoredParts();

                foreach (var color in modelViewColors.Colors)
                {
                    colors.Add(new ColorItem(color, coloredParts));
                }

                var defaultColor = vm.GetDefaultColor();
                // The brush's WPF colour is copied channel by channel into a System.Drawing
                // colour, since ColorItem is built from that type.
                var initColor = Color.FromArgb(vm.ItemBrush.Color.A, vm.ItemBrush.Color.R, vm.ItemBrush.Color.G, vm.ItemBrush.Color.B);

                // The default and initial colours carry the same coloured parts as the palette
                // entries.
                ColorPickerPopup.ShowPopup(this, new ColorPickerVM(colors, new ColorItem(defaultColor, coloredParts), new ColorItem(initColor, coloredParts)));
            }
        }
    }
}
