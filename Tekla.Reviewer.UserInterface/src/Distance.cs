namespace Tekla.Reviewer
{
    using System;
    using Tekla.BIM.Quantities;

    /// <summary>
    /// A length in millimeters, written and read in one of the units of <see cref="UnitType"/>.
    /// </summary>
    public struct Distance
    {
        /// <summary>
        /// Gets or sets whether inches and feet are written as fractions (to 1/16 inch).
        /// </summary>
        public static bool UseFractionalFormat { get; set; }

        /// <summary>
        /// Gets or sets whether decimal strings end with the unit symbol.
        /// </summary>
        public static bool UseUnitsInDecimalString { get; set; }

        public Distance(double millimeters)
            : this()
        {
            Millimeters = millimeters;
        }

        public double Millimeters { get; private set; }

        public string ToString(string format, IFormatProvider formatProvider, UnitType unit)
        {
            var lengthUnit = ToLengthUnit(unit);
            bool fractional = UseFractionalFormat && (lengthUnit == LengthUnit.Inch || lengthUnit == LengthUnit.Foot);
            return new Length(Millimeters).ToString(
                lengthUnit,
                fractional ? FractionalLengthFormats.Fractional16 : format,
                formatProvider,
                fractional || UseUnitsInDecimalString ? null : QuantityUnitSymbols.NoSymbols);
        }

        /// <summary>
        /// Reads text in the given unit (a unit symbol in the text takes precedence); text that is
        /// not a length gives a distance of NaN.
        /// </summary>
        public static bool TryParse(string text, IFormatProvider formatProvider, UnitType unit, out Distance result)
        {
            Length length;
            bool parsed = Length.TryParse(text ?? string.Empty, out length, ToLengthUnit(unit), formatProvider);
            result = new Distance(parsed ? length.Millimeters : double.NaN);
            return parsed;
        }

        private static LengthUnit ToLengthUnit(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Centimeter: return LengthUnit.Centimeter;
                case UnitType.Meter: return LengthUnit.Meter;
                case UnitType.Inch: return LengthUnit.Inch;
                case UnitType.Foot: return LengthUnit.Foot;
                default: return LengthUnit.Millimeter;
            }
        }
    }
}
