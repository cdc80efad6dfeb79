namespace Tekla.Reviewer.UserInterface.Converters {
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using Tekla.Common.Geometry;
	using System.Text;
	using System.ComponentModel.Composition;

    [Export(typeof(ConvertVector3ToString))]
    internal class ConvertVector3ToString : IValueConverter {
        /// <summary>
        /// The sourceValue is attemptedly converted into a space-separated string of the X, Y and Z values of a Vector3.
        /// Returns <c>null</c> if 'sourceValue' is not of a valid type, or the conversion fails for some reason.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Only a Vector3 bound to a string target is formatted; any other pairing yields null
            // so the binding falls back rather than showing a wrong value.
            if (!(value is Vector3) || targetType != typeof(String))
                return null;

            Vector3 v = (Vector3)value;

            StringBuilder b = new StringBuilder();
            // Each component uses the binding culture, so a comma decimal separator can appear,
            // but the separator between components is always a single space.
            b.Append(v.X.ToString(culture));
            b.Append(' ');
            b.Append(v.Y.ToString(culture));
            b.Append(' ');
            b.Append(v.Z.ToString(culture));

            return b.ToString();
        }

        /// <summary>
        /// The string sourceValue is attemptedly converted into a Vector3 using double.TryParse.
        /// Returns null if conversion fails.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (!(value is String) || targetType != typeof(Vector3))
                return null;

            String s = value as String;
            Vector3 v = new Vector3();

            double temp;
            // The split is capped at three parts, so "1 2 3 4" leaves "3 4" as the last part,
            // which then fails to parse and the whole result is null.
            string[] split = s.Split(new char[] { ' ' }, 3);
            // Parsing uses the culture argument, the same culture Convert formats with,
            // so text formatted by Convert round-trips.
            if (split.Length == 3 && Double.TryParse(split[0], NumberStyles.Float | NumberStyles.AllowThousands, culture, out temp))
            {
                v.X = temp;
                if (Double.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, culture, out temp))
                {
                    v.Y = temp;
                    if (Double.TryParse(split[2], NumberStyles.Float | NumberStyles.AllowThousands, culture, out temp))
                    {
                        v.Z = temp;
                        return v;
                    }
                }
            }

            return null;
        }
    }
}
