using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Hue, saturation/brightness and alpha are stored as pixel positions on their slider
    /// rectangles, not as colour values. Every conversion divides by the slider's Width or Height,
    /// so those sizes must be set to real numbers in the template.
    /// </summary>
    [Category("Controls")]
    [TemplatePart(Name = ElementSaturationSlider, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementOKButton, Type = typeof(Button))]
    [TemplatePart(Name = ElementCancelButton, Type = typeof(Button))]
    [TemplatePart(Name = ElementHueSlider, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementAlphaSlider, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementAlphaTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementHueIndicator, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementSaturationIndicator, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementAlphaIndicator, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementSelectedColorView, Type = typeof(Rectangle))]
    [TemplatePart(Name = ElementCurrentColorView, Type = typeof(Rectangle))]
    [Description("Color picker dialog.")]
    public class ColorPickerDialog : Window
    {
        #region Fields

        #region Constants

        /// <summary>
        /// Footer's OK button's name in the template.
        /// </summary>
        private const string ElementOKButton = "PART_OKButton";

        /// <summary>
        /// Footer's Cancel button's name in the template.
        /// </summary>
        private const string ElementCancelButton = "PART_CancelButton";

        /// <summary>
        /// Hue slider's (Rectangle) name in the template.
        /// </summary>
        private const string ElementHueSlider = "PART_HueMonitor";

        /// <summary>
        /// Saturation slider's (Rectangle) name in the template.
        /// </summary>
        private const string ElementSaturationSlider = "PART_ColorSample";

        /// <summary>
        /// Alpha slider's (Rectangle) name in the template.
        /// </summary>
        private const string ElementAlphaSlider = "PART_AlphaMonitor";

        /// <summary>
        /// Alpha value's (TextBox) name in the template.
        /// </summary>
        private const string ElementAlphaTextBox = "PART_AlphaTextBox";

        /// <summary>
        /// Hue selector's (Canvas) name in the template.
        /// </summary>
        private const string ElementHueIndicator = "PART_HueSelector";

        /// <summary>
        /// Saturation selector's (Canvas) name in the template.
        /// </summary>
        private const string ElementSaturationIndicator = "PART_SampleSelector";

        /// <summary>
        /// Alpha selector's (Canvas) name in the template.
        /// </summary>
        private const string ElementAlphaIndicator = "PART_AlphaSelector";

        /// <summary>
        /// Selected color view's (Rectangle) name in the template.
        /// </summary>
        private const string ElementSelectedColorView = "PART_SelectedColorView";

        /// <summary>
        /// Current color view's (Rectangle) name in the template.
        /// </summary>
        private const string ElementCurrentColorView = "PART_CurrentColorView";

        #endregion

        /// <summary>
        /// Current hue value.
        /// </summary>
        private double hue;

        /// <summary>
        /// Current saturation value.
        /// </summary>
        private Point saturation;

        /// <summary>
        /// Current alpha value.
        /// </summary>
        private double alpha;

        /// <summary>
        /// Hue slider's (Rectangle) template element.
        /// </summary>
        private Rectangle hueSlider;

        /// <summary>
        /// Saturation slider's (Rectangle) template element.
        /// </summary>
        private Rectangle saturationSlider;

        /// <summary>
        /// Alpha slider's (Rectangle) template element.
        /// </summary>
        private Rectangle alphaSlider;

        /// <summary>
        /// Alpha value's (TextBox) template element.
        /// </summary>
        private TextBox alphaTextBox;

        /// <summary>
        /// Hue selector's (Canvas) template element.
        /// </summary>
        private Canvas hueIndicator;

        /// <summary>
        /// Saturation selector's (Canvas) template element.
        /// </summary>
        private Canvas saturationIndicator;

        /// <summary>
        /// Alpha selector's (Canvas) template element.
        /// </summary>
        private Canvas alphaIndicator;

        /// <summary>
        /// Current color view's (Rectangle) template element.
        /// </summary>
        private Rectangle currentColorView;

        /// <summary>
        /// Selected color view's (Rectangle) template element.
        /// </summary>
        private Rectangle selectedColorView;

        /// <summary>
        /// Flag that indicates whether the hue slider has mouse capture.
        /// </summary>
        private bool hueMouseCaptured;

        /// <summary>
        /// Flag that indicates whether the saturation slider has mouse capture.
        /// </summary>
        private bool saturationMouseCaptured;

        /// <summary>
        /// Flag that indicates whether the alpha slider has mouse capture.
        /// </summary>
        private bool alphaMouseCaptured;

        #endregion

        #region Properties


        /// <summary>
        /// Current color.
        /// </summary>
        public Color CurrentColor { get; set; }

        /// <summary>
        /// Picked color.
        /// </summary>
        public Color SelectedColor { get; private set; }

        /// <summary>
        /// Flag that indicates whether color changed.
        /// </summary>
        public bool ColorChanged { get; private set; }

        #endregion

        /// <summary>
        /// Setups default values.
        /// </summary>
        static ColorPickerDialog()
        {
            // The PART_ elements come from the default style keyed to this type. Without that
            // style no template is applied and no handlers are wired.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPickerDialog),
                new FrameworkPropertyMetadata(typeof(ColorPickerDialog)));
        }

        #region Methods

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Hue slider handling
            hueSlider = Template.FindName(ElementHueSlider, this) as Rectangle;
            
            TouchDown += (s, e) => { IsEnabled = true; };

            // ColorChanged is reset each time the template is applied. It becomes true when the
            // user drags a slider or types an alpha value.
            ColorChanged = false;
            if (hueSlider != null)
            {
                hueSlider.MouseLeftButtonDown += (s, e) =>
                {
                    hueMouseCaptured = hueSlider.CaptureMouse();

                    // The position is relative to the slider that raised the event, so it can be
                    // clamped against that slider's own size.
                    DragSliders(e.GetPosition((IInputElement)s));
                };

                hueSlider.MouseLeftButtonUp += (s, e) =>
                {
                    hueSlider.ReleaseMouseCapture();
                    hueMouseCaptured = false;
                };

                // MouseMove fires whether or not a button is pressed. DragSliders does nothing
                // unless a capture flag is set.
                hueSlider.MouseMove += (s, e) => DragSliders(e.GetPosition((IInputElement)s));

                hueSlider.TouchDown += (s, e) =>
                {
                    // Touch capture sets the same flag as mouse capture, so DragSliders treats
                    // both inputs alike.
                    hueMouseCaptured = hueSlider.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint((IInputElement)s).Position);
                };

                hueSlider.TouchUp += (s, e) =>
                {
                    hueSlider.ReleaseMouseCapture();
                    hueMouseCaptured = false;
                };
            }


            // Saturation slider handling
            saturationSlider = Template.FindName(ElementSaturationSlider, this) as Rectangle;
            if (saturationSlider != null)
            {
                saturationSlider.MouseLeftButtonDown += (s, e) =>
                {
                    saturationMouseCaptured = saturationSlider.CaptureMouse();

                    DragSliders(e.GetPosition((IInputElement)s));
                };

                saturationSlider.MouseLeftButtonUp += (s, e) =>
                {
                    saturationSlider.ReleaseMouseCapture();
                    saturationMouseCaptured = false;
                };

                saturationSlider.MouseMove += (s, e) => DragSliders(e.GetPosition((IInputElement)s));

                saturationSlider.TouchDown += (s, e) =>
                {
                    saturationMouseCaptured = saturationSlider.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint((IInputElement)s).Position);
                };

                saturationSlider.TouchUp += (s, e) =>
                {
                    saturationSlider.ReleaseMouseCapture();
                    saturationMouseCaptured = false;
                };
            }


            // Alpha slider handling
            alphaSlider = Template.FindName(ElementAlphaSlider, this) as Rectangle;
            if (alphaSlider != null)
            {
                alphaSlider.MouseLeftButtonDown += (s, e) =>
                {
                    alphaMouseCaptured = alphaSlider.CaptureMouse();

                    DragSliders(e.GetPosition((IInputElement)s));
                };

                alphaSlider.MouseLeftButtonUp += (s, e) =>
                {
                    alphaSlider.ReleaseMouseCapture();
                    alphaMouseCaptured = false;
                };

                alphaSlider.MouseMove += (s, e) => DragSliders(e.GetPosition((IInputElement)s));

                alphaSlider.TouchDown += (s, e) =>
                {
                    alphaMouseCaptured = alphaSlider.CaptureTouch(e.TouchDevice);
                    DragSliders(e.GetTouchPoint((IInputElement)s).Position);
                };

                alphaSlider.TouchUp += (s, e) =>
                {
                    alphaSlider.ReleaseMouseCapture();
                    alphaMouseCaptured = false;
                };
            }


            // Alpha textfield handling
            alphaTextBox = Template.FindName(ElementAlphaTextBox, this) as TextBox;
            if (alphaTextBox != null)
            {
                alphaTextBox.KeyUp += (s, e) =>
                {
                    byte txtByte;
                    var txt = alphaTextBox.GetValue(TextBox.TextProperty) as string;
                    // Text that is not a byte (empty, negative, above 255, or not a number)
                    // changes nothing. AlphaChanged then writes the current alpha back, so typing
                    // "300" reverts to the previous value.
                    if (!byte.TryParse(txt, out txtByte))
                    {
                        AlphaChanged();
                        return;
                    }

                    // This maps a byte to a pixel position. For example, 51 on a 200-wide slider
                    // gives 40.
                    alpha = txtByte * alphaSlider.Width / 255;

                    // Valid input is also rewritten from the position, so "007" is shown again as
                    // "7".
                    AlphaChanged();
                    SelectedColorChanged();
                    ColorChanged = true;
                };
            }


            hueIndicator = Template.FindName(ElementHueIndicator, this) as Canvas;
            saturationIndicator = Template.FindName(ElementSaturationIndicator, this) as Canvas;
            alphaIndicator = Template.FindName(ElementAlphaIndicator, this) as Canvas;
            selectedColorView = Template.FindName(ElementSelectedColorView, this) as Rectangle;
            currentColorView = Template.FindName(ElementCurrentColorView, this) as Rectangle;
            // The original colour is shown only when both preview rectangles exist.
            if (currentColorView != null && selectedColorView != null)
                currentColorView.Fill = new SolidColorBrush(CurrentColor);

            if (hueSlider != null && saturationSlider != null && alphaSlider != null)
            {
                // CurrentColor must be set before the template is applied. The starting positions
                // are read from it only here.
                var currentHsv = Hsv.ConvertRgbToHsv(CurrentColor);
                // Converts degrees to a pixel position. Hue 180 on a slider 300 high gives 150.
                hue = currentHsv.Hue / 360d * hueSlider.Height;
                // Brightness is inverted so that full brightness sits at the top. Value 0.25 on a
                // slider 200 high gives Y 150.
                saturation.Y = (1d - currentHsv.Value) * saturationSlider.Height;
                saturation.X = currentHsv.Saturation * saturationSlider.Width;
                // Alpha 255 places the indicator at the right end, and 0 at the left end.
                alpha = CurrentColor.A * alphaSlider.Width / 255;

                HueChanged();
                SaturationChanged();
                AlphaChanged();
                SelectedColorChanged();
            }


            // Footer's OK button handling
            var okButton = Template.FindName(ElementOKButton, this) as Button;
            if (okButton != null)
            {
                okButton.Click += (s, e) =>
                                      {
                                          // Setting DialogResult requires the window to have been
                                          // opened with ShowDialog. WPF throws otherwise.
                                          DialogResult = true;
                                          Close();
                                      };
                okButton.TouchDown += (s, e) =>
                                          {
                                              DialogResult = true;
                                              Close();
                                          };
            }

            // Footer's Cancel button handling
            var cancelButton = Template.FindName(ElementCancelButton, this) as Button;
            if (cancelButton != null)
            {
                cancelButton.Click += (s, e) =>
                                          {
                                              DialogResult = false;
                                              Close();
                                          };

                cancelButton.TouchDown += (s, e) =>
                                              {
                                                  DialogResult = false;
                                                  Close();
                                              };
            }
        }


        /// <summary>
        /// Remember point positions.
        /// </summary>
        /// <param name="point">
        /// Selected point.
        /// </param>
        private void DragSliders(Point point)
        {
            // Checks run in order hue, saturation, alpha, and each branch returns. One pointer
            // movement therefore updates only one slider.
            if (hueMouseCaptured)
            {
                // Keeps hue within 0..Height. A drag 20 pixels above the slider gives 0.
                hue = Math.Max(0, Math.Min(point.Y, hueSlider.Height));

                HueChanged();
                SelectedColorChanged();
                ColorChanged = true;
                return;
            }

            if (saturationMouseCaptured)
            {
                // Both coordinates are clamped to the rectangle, so s and v stay within 0..1 in
                // SelectedColorChanged.
                saturation.X = Math.Max(0, Math.Min(point.X, saturationSlider.Width));
                saturation.Y = Math.Max(0, Math.Min(point.Y, saturationSlider.Height));

                SaturationChanged();
                SelectedColorChanged();
                ColorChanged = true;
                return;
            }

            if (alphaMouseCaptured)
            {
                alpha = Math.Max(0, Math.Min(point.X, alphaSlider.Width));

                AlphaChanged();
                SelectedColorChanged();
                ColorChanged = true;
                return;
            }
        }


        /// <summary>
        /// Transforms the selected position into hue color.
        /// </summary>
        private void HueChanged()
        {
            if (!double.IsNaN(hue))
            {
                if (hueSlider != null && hueIndicator != null)
                {
                    // Centres the indicator on the position. Hue 150 with an indicator 10 high
                    // gives Top 145.
                    hueIndicator.SetValue(Canvas.TopProperty, hue - hueIndicator.Height / 2);
                }

                if (hueSlider != null && saturationSlider != null)
                {
                    // Scales the pixel position to the 0..255 range that GetColorFromPosition
                    // expects. For example, 150 of 300 gives 127.5.
                    saturationSlider.Fill = new SolidColorBrush(Hsv.GetColorFromPosition(hue / hueSlider.Height * 255));
                }
            }
        }

        /// <summary>
        /// Transforms the selected position into saturation color.
        /// </summary>
        private void SaturationChanged()
        {
            if (!double.IsNaN(saturation.X) && !double.IsNaN(saturation.Y) &&
                saturationSlider != null && saturationIndicator != null)
            {
                saturationIndicator.SetValue(Canvas.LeftProperty, saturation.X - saturationIndicator.Width / 2);
                saturationIndicator.SetValue(Canvas.TopProperty, saturation.Y - saturationIndicator.Height / 2);
            }
        }

        /// <summary>
        /// Transforms the selected position into alpha color.
        /// </summary>
        private void AlphaChanged()
        {
            if (!double.IsNaN(alpha) &&
                alphaSlider != null && alphaIndicator != null && alphaTextBox != null)
            {
                alphaIndicator.SetValue(Canvas.LeftProperty, alpha - alphaIndicator.Width / 2);

                // Truncates toward zero. Position 100 on a 200-wide slider gives 127 (from 127.5).
                var alphaByte = (byte)(alpha * 255 / alphaSlider.Width);
                alphaTextBox.SetValue(TextBox.TextProperty, alphaByte.ToString());
            }
        }


        /// <summary>
        /// Applies sliders positioning to the displayed color.
        /// </summary>
        private void SelectedColorChanged()
        {
            if (hueSlider != null && saturationSlider != null && alphaSlider != null)
            {
                // h is in degrees 0..360 and s runs from 0 at the left to 1 at the right. v runs
                // from 1 at the top to 0 at the bottom. For example, point (50,150) in a 200 by
                // 200 area gives s 0.25 and v 0.25.
                var h = hue / hueSlider.Height * 360;
                var s = saturation.X / saturationSlider.Width;
                var v = 1 - saturation.Y / saturationSlider.Height;
                var a = (byte)(alpha / alphaSlider.Width * 255);

                var rgbColor = Hsv.ConvertHsvToRgb(h, s, v);
                var selectedColor = Color.FromArgb(a, rgbColor.R, rgbColor.G, rgbColor.B);
                // SelectedColor follows every change, not only OK. After Cancel it still holds the
                // last previewed colour, so callers must check the dialog result to tell the two
                // cases apart.
                SelectedColor = selectedColor;
                // The alpha track gets the opaque colour, and only the preview gets the chosen
                // alpha.
                alphaSlider.Fill = new SolidColorBrush(rgbColor);
                selectedColorView.Fill = new SolidColorBrush(selectedColor);
            }
        }

        #endregion

        /// <summary>
        /// Help class, represents value in RGB and HSV spaces.
        /// </summary>
        private class Hsv
        {
            /// <summary>
            /// Color hue.
            /// </summary>
            private readonly double hue;

            /// <summary>
            /// Color saturation.
            /// </summary>
            private readonly double saturation;

            /// <summary>
            /// Color value (brightness).
            /// </summary>
            private readonly double value;


            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="hue">
            /// Color hue.
            /// </param>
            /// <param name="saturation">
            /// Color saturation.
            /// </param>
            /// <param name="value">
            /// Color brightness.
            /// </param>
            public Hsv(double hue, double saturation, double value)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.value = value;
            }


            /// <summary>
            /// Constants that represent min and max values in RGB system.
            /// </summary>
            private const byte Min = 0;
            /// <summary>
            /// Max doubles as the alpha value, so every colour built here is opaque except the
            /// fallback cases.
            /// </summary>
            private const byte Max = 255;

            /// <summary>
            /// Gets color corresponding to position on hue slider.
            /// </summary>
            /// <param name="position">
            /// Position on hue slider.
            /// </param>
            /// <returns>
            /// Returns corrsponding color.
            /// </returns>
            public static Color GetColorFromPosition(double position)
            {
                // Вычисляем цветность в различных сегментах, в зависимости
                // насколько близко мы находимся к его краю
                #region Complicated part

                // Всего имеем 6 сегментов по 255 цветов в каждом
                const int offset = 6;

                // Позиция, умноженная на 6, нормализует значение position
                // к сегментам размера в 255 единиц
                position *= offset;

                // Каждый раз с увеличением position на 255
                // переходим в новый сегмент
                //
                // Остаток от деления position на 255 даёт положение
                // в пределах текущего сегмента от 0 до 255
                var margin = (byte)(position % 255);

                // value is the falling ramp opposite margin. For example, margin 90 gives 165.
                // Together with margin it fades one channel in or out while the other two stay at
                // 0 or 255.
                var value = (byte)(Max - margin);

                // Теперь проверяем в каком сегменте мы находимся:
                // целая часть position / 255 - номер сегмента
                switch ((int)(position / 255))
                {
                    case 0:
                        return Color.FromArgb(Max, Max, margin, Min);

                    case 1:
                        return Color.FromArgb(Max, value, Max, Min);

                    case 2:
                        return Color.FromArgb(Max, Min, Max, margin);

                    case 3:
                        return Color.FromArgb(Max, Min, value, Max);

                    case 4:
                        return Color.FromArgb(Max, margin, Min, Max);

                    case 5:
                        return Color.FromArgb(Max, Max, Min, value);

                    // Reached only when position is exactly 255 (hue at the bottom of the slider,
                    // 255 * 6 / 255 = 6). It gives the same red as case 0 with margin 0, so both
                    // ends of the hue slider show red.
                    case 6:
                        return Color.FromArgb(Max, Max, margin, Min);

                    // Positions outside the expected range return transparent black.
                    default:
                        return Color.FromArgb(Min, Min, Min, Min);
                }
                #endregion
            }


            /// <summary>
            /// HSV to RGB conversion.
            /// </summary>
            /// <param name="h">
            /// Selected hue value.
            /// </param>
            /// <param name="s">
            /// Selected saturation value.
            /// </param>
            /// <param name="v">
            /// Selected value.
            /// </param>
            /// <returns>
            /// Corresponding color in RGB space.
            /// </returns>
            public static Color ConvertHsvToRgb(double h, double s, double v)
            {
                // Делим на 360 чтобы получить положение на спектре
                // от 0 до 1; 0 = 360 градусов = 1 = начало спектра
                h = h / 360;

                // Если насыщенность не равна нулю, то вычисляем цвет
                if (s > 0)
                {
                    // Если положение больше или равно 1, то = 0
                    if (h >= 1)
                        h = 0;

                    // Умножаем на 6 (для удобства чтения формул ниже)
                    h = 6 * h;
                    // After h >= 1 wraps to 0, i is the sector 0..5. A negative h reaches the
                    // default case and returns transparent black.
                    var i = (int)Math.Floor(h);

                    // Вычисляем составляющие цвета
                    var r = (byte)Math.Round(Max * v * (1 - s));
                    // r holds the lowest channel v(1-s), g a channel falling across the sector and
                    // b a channel rising across it. Each case places these three values in the R,
                    // G and B slots for its sector. Example: h 60, s 0.5, v 0.8 gives i 1 and
                    // fraction 0, so the colour is R 204, G 204, B 102.
                    var g = (byte)Math.Round(Max * v * (1 - s * (h - i)));
                    var b = (byte)Math.Round(Max * v * (1 - s * (1 - (h - i))));
                    var max = (byte)Math.Round(Max * v);

                    switch (i)
                    {
                        case 0:
                            return Color.FromArgb(Max, max, b, r);

                        case 1:
                            return Color.FromArgb(Max, g, max, r);

                        case 2:
                            return Color.FromArgb(Max, r, max, b);

                        case 3:
                            return Color.FromArgb(Max, r, g, max);

                        case 4:
                            return Color.FromArgb(Max, b, r, max);

                        case 5:
                            return Color.FromArgb(Max, max, r, g);

                        default:
                            return Color.FromArgb(Min, Min, Min, Min);
                    }
                }
                else
                {
                    // This branch truncates where the other branch rounds. For example, v 0.5
                    // gives 127.
                    var g = (byte)(v * Max);
                    return Color.FromArgb(Max, g, g, g);
                }
            }

            /// <summary>
            /// RGB to HSV conversion.
            /// </summary>
            /// <param name="c">
            /// Current color in RGB space.
            /// </param>
            /// <returns>
            /// Corresponding color in HSV space.
            /// </returns>
            public static Hsv ConvertRgbToHsv(Color c)
            {
                var r = c.R / 255.0;
                var g = c.G / 255.0;
                var b = c.B / 255.0;
                var max = Math.Max(r, Math.Max(g, b));
                var min = Math.Min(r, Math.Min(g, b));

                // Оттенок - угол на конусе, объекта с радиусом (h)
                double h = 0;

                // Exact comparison works because every channel is a byte divided by 255, so equal
                // bytes give equal doubles. A grey colour gets hue 0 and saturation 0.
                if (max.Equals(min))
                    h = 0;
                else if (max.Equals(r) && g >= b)
                    h = 60 * (g - b) / (max - min);
                else if (max.Equals(r) && g < b)
                    h = 60 * (g - b) / (max - min) + 360;
                else if (max.Equals(g))
                    h = 60 * (b - r) / (max - min) + 120;
                else if (max.Equals(b))
                    h = 60 * (r - g) / (max - min) + 240;

                // Характеризует яркость света излучаемого или отражаемого объектом
                var v = max;

                // Характеризует чистоту цвета
                var s = max.Equals(0d) ? 0d : 1d - min / max;


                // Hue is in degrees 0..360, and saturation and value are in 0..1. OnApplyTemplate
                // relies on these units.
                return new Hsv(h, s, v);
            }


            /// <summary>
            /// Hue value.
            /// </summary>
            public double Hue
            {
                get { return hue; }
            }

            /// <summary>
            /// Saturation value.
            /// </summary>
            public double Saturation
            {
                get { return saturation; }
            }

            /// <summary>
            /// Value.
            /// </summary>
            public double Value
            {
                get { return value; }
            }
        }
    }
}
