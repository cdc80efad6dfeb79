/*
 * Lets a Slider publish its value to the attached SliderValue when the user finishes dragging the
 * thumb, or at once for changes made without dragging. Setting IsLazy adds a Loaded handler that
 * finds the thumb in the slider's template. If IsLazy was true, that handler subscribes to
 * DragCompleted and ValueChanged. Binding to SliderValue instead of Value gives the delayed
 * updates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Tekla.WPF.AttachedBehaviors
{
    public class LazySlider
    {
        /// <summary>
        /// value is captured when the callback runs. A slider whose template has no thumb, or whose
        /// captured value is false, gets no further handlers.
        /// </summary>
        public static readonly DependencyProperty IsLazyProperty = AttachedProperty.Register<Slider, bool>(
            "IsLazy", typeof(LazySlider), false, action: (slider, value) =>
            {
                slider.Loaded += (sender, ev) =>
                {
                    var thumb = GetThumb(slider);

                    if (thumb is null)
                    {
                        return;
                    }

                    if (!value)
                    {
                        return;
                    }

                    // SliderValue is written when a drag ends or when the value changes without
                    // a drag, and the double is narrowed to float here.
                    thumb.DragCompleted += (s, e) => SetSliderValue(slider, (float)slider.Value);
                    slider.ValueChanged += (s, e) =>
                    {
                        if (!thumb.IsDragging)
                        {
                            SetSliderValue(slider, (float)slider.Value);
                        }
                    };
                };
            });

        public static bool GetIsLazy(FrameworkElement frameworkElement)
        {
            return (bool)frameworkElement.GetValue(IsLazyProperty);
        }

        public static void SetIsLazy(FrameworkElement frameworkElement, bool value)
        {
            frameworkElement.SetValue(IsLazyProperty, value);
        }

        /// <summary>
        /// Holds 0 until the first write, so a binding reads 0 before any value is published.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty =
            DependencyProperty.RegisterAttached("SliderValue", typeof(float), typeof(LazySlider),
                new UIPropertyMetadata(0f));

        public static float GetSliderValue(DependencyObject obj)
        {
            return (float)obj.GetValue(SliderValueProperty);
        }

        public static void SetSliderValue(DependencyObject obj, float value)
        {
            obj.SetValue(SliderValueProperty, value);
        }

        private static Thumb GetThumb(Slider slider)
        {
            // Returns null when the template has no element named PART_Track or that element is
            // not a Track.
            var track = slider.Template.FindName("PART_Track", slider) as Track;

            return track?.Thumb;
        }
    }
}
