/*
 * Formats the Z component of a position as an elevation string, in the unit named by the second
 * binding value. It is for display only, and ConvertBack throws. Input is accepted only when there
 * are exactly two values and the first is a Vector3.
 */
namespace Tekla.Reviewer.UserInterface.Converters {
    using System;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using Tekla.Common.Geometry;

    [Export(typeof(ConvertPositionAndUnitToElevationString))]
    internal class ConvertPositionAndUnitToElevationString : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // A multi-binding here must supply exactly a position and a unit name; anything else
            // (no model selected, a group row) shows an empty string.
            if (values == null || values.Count() != 2 || !(values[0] is Vector3))
                return String.Empty;

            Vector3 position = (Vector3)values[0];
            string unit = values[1] as string;
            UnitType unitType;
            // The unit text must parse as a UnitType member name. A null or unknown name falls
            // through to an empty string.
            if (Enum.TryParse<UnitType>(unit, out unitType)) {
                Distance d = new Distance(position.Z);
                // UseUnitsInDecimalString is static and shared by all Distance formatting, so its
                // current value is saved, set to false for this one call, and put back.
                var use = Distance.UseUnitsInDecimalString;
                Distance.UseUnitsInDecimalString = false;
                // Invariant culture with "0.00" gives two decimals and a point separator whatever
                // the user's locale.
                string s = d.ToString("0.00", CultureInfo.InvariantCulture, unitType);
                Distance.UseUnitsInDecimalString = use;
                return s;
            }

            return String.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
