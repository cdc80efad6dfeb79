namespace Tekla
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Text.RegularExpressions;

	#endregion Using Directives

	public static class ColorExtensions
	{
		#region Fields

		/// <summary>
		/// Optional sign, digits with '.' or ',' as separator, optional exponent, then any trailing
		/// text; "1,5 m" matches with group 1 "1,5". Empty text does not match.
		/// </summary>
		private static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$", RegexOptions.Compiled);

		#endregion Fields

		public static Color AdjustColor(this Color original, double deltaHue, double deltaSaturation, double deltaValue)
		{
			var newHue = original.GetHue() + deltaHue;
			var newSaturation = original.GetSaturation() + deltaSaturation;
			var newValue = original.GetValue() + deltaValue;

			// Clamped so sums out of range do not make ColorFromHsv throw; hue 350 + 30 = 380
			// becomes 360, not 20.
			newHue = Math.Min(360d, Math.Max(0d, newHue));
			newSaturation = Math.Min(1d, Math.Max(0d, newSaturation));
			newValue = Math.Min(1d, Math.Max(0d, newValue));

			return ColorFromHsv(newHue, newSaturation, newValue);
		}

		/// <summary>
		/// Returns the brightness of this <see cref="Color"/>.
		/// </summary>
		/// <param name="color">The color to evaluate.</param>
		/// <returns>The brightness of this <see cref="Color"/></returns>
		public static double GetValue(this Color color)
		{
			// V is the largest channel over 255; (255, 128, 0) gives 1.0.
			return Math.Max(color.R, Math.Max(color.G, color.B)) / (double)byte.MaxValue;
		}

		public static Color ColorFromHsv(double hue, double saturation, double value)
		{
			if (hue < 0d || hue > 360d) throw new ArgumentOutOfRangeException("hue");
			if (saturation < 0d || saturation > 1d) throw new ArgumentOutOfRangeException("saturation");
			if (value < 0d || value > 1d) throw new ArgumentOutOfRangeException("value");

			// Hue falls into one of six 60-degree sectors; hue 150 gives hi 2 and f 0.5, and hue
			// 360 gives 6 % 6 = 0, the same sector as 0.
			var hi = Convert.ToInt32(Math.Floor(hue / 60d)) % 6;
			var f = (hue / 60d) - Math.Floor(hue / 60d);

			// Scaled to 0–255 before rounding; Convert.ToInt32 rounds halves to even, so 126.5
			// becomes 126.
			value *= byte.MaxValue;
			var v = Convert.ToInt32(value);
			var p = Convert.ToInt32(value * (1 - saturation));
			var q = Convert.ToInt32(value * (1 - f * saturation));
			var t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

			// Each sector picks which channel takes v, p, q and t; hue 0, saturation 1, value 1
			// gives (255, 0, 0).
			switch (hi)
			{
				case 0:
					return Color.FromArgb(byte.MaxValue, v, t, p);

				case 1:
					return Color.FromArgb(byte.MaxValue, q, v, p);

				case 2:
					return Color.FromArgb(byte.MaxValue, p, v, t);

				case 3:
					return Color.FromArgb(byte.MaxValue, p, q, v);

				case 4:
					return Color.FromArgb(byte.MaxValue, t, p, v);

				default:
					return Color.FromArgb(byte.MaxValue, v, p, q);
			}
		}

		public static Tuple<double, double, double> ColorToHsv(Color color)
		{
			int max = Math.Max(color.R, Math.Max(color.G, color.B));
			int min = Math.Min(color.R, Math.Min(color.G, color.B));
			// Black (max 0) gets saturation 0 instead of dividing by zero; (200, 100, 50) gives s
			// = 1 - 50/200 = 0.75 and v = 200/255 ≈ 0.784.
			return new Tuple<double, double, double>(color.GetHue(), max == 0 ? 0.0 : 1.0 - 1.0 * min / max, max / (double)byte.MaxValue);
		}

		/// <summary>
		/// Determines whether the given string value is a valid double.
		/// </summary>
		/// <param name="text">The text to be checked.</param>
		/// <returns>True if the given string value is a valid double.</returns>
		public static bool IsDouble(this string text)
		{
			// Text with trailing non-numeric content still counts, as long as it starts with a
			// number.
			return DecimalFormat.IsMatch(text);
		}

		/// <summary>
		/// Converts this string to its double-precision floating point number equivalent.
		/// </summary>
		/// <param name="text">The text to be converted.</param>
		/// <returns>Returns the equivalent double-precision floating point number value.
		/// If a conversion failure occurs, then 0 is returned.</returns>
		public static double AsDouble(this string text)
		{
			var result = 0.0;
			var match = DecimalFormat.Match(text);
			if (match.Success)
			{
				// First try the current culture
				// Fall back to the invariant culture after a failure
				if (double.TryParse(match.Groups[1].Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out result) ||
					double.TryParse(match.Groups[1].Value.Replace(',', '.'), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
			}
			return result;
		}
	}
}
