/*
 * Represents a volume as one double in cubic millimeters; every operator, comparison and hash uses
 * that number alone. From multiplies a value in any VolumeUnit by a fixed factor to reach cubic
 * millimeters, and To divides by the same factor, so the two are inverse. TryParse splits text
 * into a number and a suffix, picks the unit whose symbol equals the suffix, and hands both to
 * From. ToString runs the other way through To and appends the unit symbol, with an empty string
 * standing for NaN and symbol strings for the infinities, so its output with given symbols parses
 * back.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Tekla.BIM.Quantities
{
    [DebuggerDisplay("{CubicMillimeters} cubic millimeters")]
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Volume : IComparable, IComparable<Volume>, IEquatable<Volume>, IFormattableQuantity<VolumeUnit>, INumericQuentity<Volume>, INumericQuantity, IXmlSerializable
    {
        /// <summary>
        /// Each factor is the number of cubic millimeters in one of the named unit; e.g. 2 cubic
        /// feet is 2 × 28316846.592 = 56633693.184 mm3.
        /// </summary>
        private const double CubicMillimetersInCubicCentimeter = 1E3;
        private const double CubicMillimetersInCubicMeter = 1E9;
        private const double CubicMillimetersInCubicInch = 16387.064;
        private const double CubicMillimetersInCubicFoot = 28316846.592;
        private const double CubicMillimetersInCubicYard = 764554857.984;
        private const double CubicMillimetersInLiter = 1E6;
        private const double CubicMillimetersInGallon = 3785411.78;

        /// <summary>
        /// Never assigned, so it stays default(Volume), which is 0 mm3.
        /// </summary>
        public static readonly Volume Zero;

        /// <summary>
        /// These run before DefaultSymbols is set, which is harmless because From reads only
        /// constants.
        /// </summary>
        public static readonly Volume CubicMillimeter = From(1, VolumeUnit.CubicMillimeter);
        public static readonly Volume CubicCentimeter = From(1, VolumeUnit.CubicCentimeter);
        public static readonly Volume CubicMeter = From(1, VolumeUnit.CubicMeter);
        public static readonly Volume CubicInch = From(1, VolumeUnit.CubicInch);
        public static readonly Volume CubicFoot = From(1, VolumeUnit.CubicFoot);
        public static readonly Volume CubicYard = From(1, VolumeUnit.CubicYard);
        public static readonly Volume Liter = From(1, VolumeUnit.Liter);
        public static readonly Volume Gallon = From(1, VolumeUnit.Gallon);

        private static readonly QuantityUnitSymbols DefaultSymbols = new QuantityUnitSymbols();
        /// <summary>
        /// For "1.5e3 cm3", group 1 is "1.5e3", group 2 the exponent "e3" and group 3 "cm3"; with
        /// no space, "2m3" still splits into "2" and "m3" because the number part cannot take
        /// letters other than an exponent.
        /// </summary>
        private static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");

        /// <summary>
        /// Chaining to this() zero-fills the struct so the auto-property setter may be called here.
        /// </summary>
        public Volume(double cubicMillimeters)
            : this()
        {
            CubicMillimeters = cubicMillimeters;
        }

        public System.Double CubicMillimeters { get; private set; }

        /// <summary>
        /// All comparisons use IEEE rules on the raw cubic millimeters, so a NaN volume compares
        /// false with every volume, itself included.
        /// </summary>
        public static Boolean operator ==(Volume a, Volume b)
        {
            return a.CubicMillimeters == b.CubicMillimeters;
        }

        public static Boolean operator !=(Volume a, Volume b)
        {
            return a.CubicMillimeters != b.CubicMillimeters;
        }

        public static Boolean operator <(Volume a, Volume b)
        {
            return a.CubicMillimeters < b.CubicMillimeters;
        }

        public static Boolean operator <=(Volume a, Volume b)
        {
            return a.CubicMillimeters <= b.CubicMillimeters;
        }

        public static Boolean operator >(Volume a, Volume b)
        {
            return a.CubicMillimeters > b.CubicMillimeters;
        }

        public static Boolean operator >=(Volume a, Volume b)
        {
            return a.CubicMillimeters >= b.CubicMillimeters;
        }

        public static Volume operator +(Volume a, Volume b)
        {
            return new Volume(a.CubicMillimeters + b.CubicMillimeters);
        }

        public static Volume operator -(Volume a)
        {
            return new Volume(-a.CubicMillimeters);
        }

        public static Volume operator -(Volume a, Volume b)
        {
            return new Volume(a.CubicMillimeters - b.CubicMillimeters);
        }

        public static Volume operator *(Volume a, Double b)
        {
            return new Volume(a.CubicMillimeters * b);
        }

        public static Volume operator *(Double a, Volume b)
        {
            return new Volume(a * b.CubicMillimeters);
        }

        public static Volume operator /(Volume a, Double b)
        {
            return new Volume(a.CubicMillimeters / b);
        }

        /// <summary>
        /// Yields a plain ratio, e.g. 2 liters / 1 cubic centimeter = 2000000 / 1000 = 2000, which
        /// Round relies on.
        /// </summary>
        public static Double operator /(Volume a, Volume b)
        {
            return a.CubicMillimeters / b.CubicMillimeters;
        }

        /// <summary>
        /// The result keeps the dividend's sign: 2500 mm3 % 1000 mm3 is 500 mm3, and -2500 mm3 %
        /// 1000 mm3 is -500 mm3.
        /// </summary>
        public static Volume operator %(Volume a, Volume b)
        {
            return new Volume(a.CubicMillimeters % b.CubicMillimeters);
        }

        /// <summary>
        /// An enum value not listed is read as cubic millimeters, as To does, so From and To stay
        /// inverse for every value.
        /// </summary>
        public static Volume From(Double volume, VolumeUnit volumeUnit)
        {
            switch (volumeUnit)
            {
                case VolumeUnit.CubicMillimeter:
                    return new Volume(volume);
                case VolumeUnit.CubicCentimeter:
                    return new Volume(volume * CubicMillimetersInCubicCentimeter);
                case VolumeUnit.CubicMeter:
                    return new Volume(volume * CubicMillimetersInCubicMeter);
                case VolumeUnit.CubicInch:
                    return new Volume(volume * CubicMillimetersInCubicInch);
                case VolumeUnit.CubicFoot:
                    return new Volume(volume * CubicMillimetersInCubicFoot);
                case VolumeUnit.CubicYard:
                    return new Volume(volume * CubicMillimetersInCubicYard);
                case VolumeUnit.Liter:
                    return new Volume(volume * CubicMillimetersInLiter);
                case VolumeUnit.Gallon:
                    return new Volume(volume * CubicMillimetersInGallon);
                default:
                    return new Volume(volume);
            }
        }

        /// <summary>
        /// Follows TryParse's rules but turns a false result into a FormatException, so null text
        /// throws.
        /// </summary>
        public static Volume Parse(
            String text,
            VolumeUnit volumeUnit = VolumeUnit.CubicMillimeter,
            IFormatProvider formatProvider = null,
            QuantityUnitSymbols symbols = null)
        {
            Volume result;
            if (TryParse(text, out result, volumeUnit, formatProvider, symbols))
            {
                return result;
            }

            throw new FormatException("Could not parse the specified string.");
        }

        public static Boolean TryParse(
            String text,
            out Volume result,
            VolumeUnit volumeUnit = VolumeUnit.CubicMillimeter,
            IFormatProvider formatProvider = null,
            QuantityUnitSymbols symbols = null)
        {
            // Null falls back to a shared instance holding the constructor defaults, which is not
            // NoSymbols.
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            // These checks come before the regex, so the token strings need not look like numbers.
            // "" gives NaN rather than failing, and under the default symbols "-INF" gives
            // negative infinity.
            if (text == String.Empty)
            {
                result = new Volume(Double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                result = new Volume(Double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                result = new Volume(Double.NegativeInfinity);
                return true;
            }

            // Null text reaches here after every check above and returns false with a zero volume.
            if (!String.IsNullOrEmpty(text))
            {
                Double value = 0.0;
                var match = DecimalFormat.Match(text);

                // The regex fixes the shape, then Double.TryParse reads group 1 with
                // formatProvider (the current culture when null), so a comma the regex allows is a
                // decimal separator only under a provider that uses one.
                if (match.Success && Double.TryParse(match.Groups[1].Value, NumberStyles.Float, formatProvider, out value))
                {
                    // Each test is ordinal and case-sensitive, and the first matching unit wins if
                    // a caller gives two units the same symbol; "3 L" matches no default symbol
                    // and goes to the fallback below.
                    var symbol = match.Groups[3].Value;

                    if (symbol == symbols.CubicMillimeter)
                    {
                        result = From(value, VolumeUnit.CubicMillimeter);
                        return true;
                    }

                    if (symbol == symbols.CubicCentimeter)
                    {
                        result = From(value, VolumeUnit.CubicCentimeter);
                        return true;
                    }

                    if (symbol == symbols.CubicMeter)
                    {
                        result = From(value, VolumeUnit.CubicMeter);
                        return true;
                    }

                    if (symbol == symbols.CubicInch)
                    {
                        result = From(value, VolumeUnit.CubicInch);
                        return true;
                    }

                    if (symbol == symbols.CubicFoot)
                    {
                        result = From(value, VolumeUnit.CubicFoot);
                        return true;
                    }

                    if (symbol == symbols.CubicYard)
                    {
                        result = From(value, VolumeUnit.CubicYard);
                        return true;
                    }

                    if (symbol == symbols.Liter)
                    {
                        result = From(value, VolumeUnit.Liter);
                        return true;
                    }

                    if (symbol == symbols.Gallon)
                    {
                        result = From(value, VolumeUnit.Gallon);
                        return true;
                    }

                    // A suffix matching no symbol, or none at all, is read in volumeUnit: "250"
                    // with VolumeUnit.Liter gives 250 × 1E6 = 2.5E8 mm3.
                    result = From(value, volumeUnit);
                    return true;
                }
            }

            result = new Volume();
            return false;
        }

        /// <summary>
        /// Non-Volume arguments, null included, throw rather than order.
        /// </summary>
        public Int32 CompareTo(Object other)
        {
            if (other is Volume)
            {
                return CompareTo((Volume)other);
            }

            throw new ArgumentException("Invalid argument type.");
        }

        /// <summary>
        /// Double.CompareTo orders NaN below every other value and equal to itself, unlike the
        /// operators.
        /// </summary>
        public Int32 CompareTo(Volume other)
        {
            return CubicMillimeters.CompareTo(other.CubicMillimeters);
        }

        public override Boolean Equals(Object other)
        {
            if (!(other is Volume))
            {
                return false;
            }

            return Equals((Volume)other);
        }

        /// <summary>
        /// Uses ==, so two NaN volumes are not Equals although CompareTo returns 0 for them.
        /// </summary>
        public Boolean Equals(Volume other)
        {
            return CubicMillimeters == other.CubicMillimeters;
        }

        public override Int32 GetHashCode()
        {
            return CubicMillimeters.GetHashCode();
        }

        public Boolean IsNaN()
        {
            return Double.IsNaN(CubicMillimeters);
        }

        public Boolean IsInfinity()
        {
            return Double.IsInfinity(CubicMillimeters);
        }

        public Boolean IsPositiveInfinity()
        {
            return Double.IsPositiveInfinity(CubicMillimeters);
        }

        public Boolean IsNegativeInfinity()
        {
            return Double.IsNegativeInfinity(CubicMillimeters);
        }

        /// <summary>
        /// Snaps to a multiple of precision by rounding the ratio and multiplying back. For 1234567
        /// mm3 at 1 cm3 the ratio is 1234.567, which becomes 1235 under Nearest and Up, or 1234
        /// under Down, giving 1235000 or 1234000 mm3; any mode not listed leaves the ratio
        /// unrounded.
        /// </summary>
        public Volume Round(Volume precision, RoundingMode roundingMode)
        {
            var value = this / precision;

            switch (roundingMode)
            {
                case RoundingMode.Nearest:
                    value = Math.Round(value, MidpointRounding.AwayFromZero);
                    break;
                case RoundingMode.Up:
                    value = Math.Ceiling(value);
                    break;
                case RoundingMode.Down:
                    value = Math.Floor(value);
                    break;
            }

            return value * precision;
        }

        /// <summary>
        /// Divides by the unit's factor, e.g. 2.5E9 mm3 in CubicMeter is 2.5 and in Liter is 2500.
        /// </summary>
        public Double To(VolumeUnit volumeUnit)
        {
            switch (volumeUnit)
            {
                case VolumeUnit.CubicMillimeter:
                    return CubicMillimeters;
                case VolumeUnit.CubicCentimeter:
                    return CubicMillimeters / CubicMillimetersInCubicCentimeter;
                case VolumeUnit.CubicMeter:
                    return CubicMillimeters / CubicMillimetersInCubicMeter;
                case VolumeUnit.CubicInch:
                    return CubicMillimeters / CubicMillimetersInCubicInch;
                case VolumeUnit.CubicFoot:
                    return CubicMillimeters / CubicMillimetersInCubicFoot;
                case VolumeUnit.CubicYard:
                    return CubicMillimeters / CubicMillimetersInCubicYard;
                case VolumeUnit.Liter:
                    return CubicMillimeters / CubicMillimetersInLiter;
                case VolumeUnit.Gallon:
                    return CubicMillimeters / CubicMillimetersInGallon;
                default:
                    return CubicMillimeters;
            }
        }

        public override String ToString()
        {
            return ToString(VolumeUnit.CubicMillimeter);
        }

        /// <summary>
        /// NaN gives an empty string and the infinities give symbol strings before any number
        /// formatting, mirroring TryParse. Otherwise the value in volumeUnit is formatted with
        /// format and formatProvider and followed by separator and symbol, e.g. 2.5E9 mm3 in cubic
        /// meters prints "2.5 m3" with the defaults.
        /// </summary>
        public String ToString(VolumeUnit volumeUnit, String format = null, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            if (IsNaN())
            {
                return String.Empty;
            }

            if (IsPositiveInfinity()) 
            {
                return symbols.Infinity;   
            }

            if (IsNegativeInfinity()) 
            {
                return symbols.NegativeInfinity;  
            }

            var value = To(volumeUnit).ToString(format, formatProvider);

            // A reference comparison: only the shared NoSymbols instance drops the suffix, and
            // another instance with identical strings still appends it.
            if (symbols != QuantityUnitSymbols.NoSymbols)
            {
                switch (volumeUnit)
                {
                    case VolumeUnit.CubicMillimeter:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMillimeter;
                    case VolumeUnit.CubicCentimeter:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicCentimeter;
                    case VolumeUnit.CubicMeter:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMeter;
                    case VolumeUnit.CubicInch:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicInch;
                    case VolumeUnit.CubicFoot:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicFoot;
                    case VolumeUnit.CubicYard:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicYard;
                    case VolumeUnit.Liter:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Liter;
                    case VolumeUnit.Gallon:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Gallon;
                }

                // An unlisted unit is printed in cubic millimeters by To, so this suffix matches
                // the number.
                return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.CubicMillimeter;
            }

            return value;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the cubic-millimeter value in XmlConvert's culture-independent form, the form
        /// WriteXml produces. An empty element or whitespace-only content leaves CubicMillimeters
        /// unchanged, and either branch consumes the whole element.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            if (!reader.IsEmptyElement)
            {
                var text = reader.ReadString().Trim();
                if (text.Length > 0)
                {
                    CubicMillimeters = XmlConvert.ToDouble(text);
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Only the number is written, with no unit, so ReadXml must assume cubic millimeters; NaN
        /// and infinities use tokens XmlConvert reads back.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(XmlConvert.ToString(CubicMillimeters));
        }

        #endregion
    }
}
