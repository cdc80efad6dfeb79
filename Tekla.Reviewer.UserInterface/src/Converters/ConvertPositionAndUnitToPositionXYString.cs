/*
 * Formats a Vector3 position as text for a WPF multi-binding, where values[0] is the position and
 * values[1] is a unit name parsed into UnitType. The converter parameter "x" or "y" picks one
 * coordinate, and any other value gives both as "(x, y)". Each coordinate uses two decimals and
 * invariant culture. The static Distance.UseUnitsInDecimalString flag is switched off while
 * formatting and restored afterwards. Input that doesn't match yields an empty string.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(ConvertPositionAndUnitToPositionXYString))]
    class ConvertPositionAndUnitToPositionXYString : IMultiValueConverter
    {
        private const string DecimalFormat = "0.00";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values with a Vector3 first are required; anything else, or a unit name
            // that doesn't parse, falls through to the empty string.
            if (values != null && values.Count() == 2 && values[0] is Vector3)
            {
                var position = (Vector3)values[0];
                var unit = values[1] as string;
                var param = parameter as string;

                // If we're able to parse the unit to a UnitType format
                UnitType dUnit;
                if (Enum.TryParse(unit, out dUnit))
                {
                    // The flag is static shared state, so its previous value is kept here and put
                    // back in the finally block even if formatting throws.
                    bool useUnitsInDecimalString = Distance.UseUnitsInDecimalString;
                    Distance.UseUnitsInDecimalString = false;

                    try
                    {
                        // Create a converted string from the position and the format.
                        switch (param)
                        {
                            case "x": return new Distance(position.X).ToString(DecimalFormat, CultureInfo.InvariantCulture, dUnit);
                            case "y": return new Distance(position.Y).ToString(DecimalFormat, CultureInfo.InvariantCulture, dUnit);
                            // Any parameter other than "x" or "y", null included, gives both
                            // coordinates in the shape "(a, b)".
                            default: return string.Format("({0}, {1})", new Distance(position.X).ToString(DecimalFormat, CultureInfo.InvariantCulture, dUnit), new Distance(position.Y).ToString(DecimalFormat, CultureInfo.InvariantCulture, dUnit));
                        }
                    }
                    finally
                    {
                        Distance.UseUnitsInDecimalString = useUnitsInDecimalString;
                    }
                }
                
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
