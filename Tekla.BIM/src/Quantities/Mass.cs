/*
 * Represents a mass as one double in kilograms, so every operator, comparison and hash works on
 * that single number, and units matter only at the edges. From and To convert to and from
 * kilograms with fixed factors, and TryParse and ToString build on them, taking unit suffixes and
 * infinity tokens from a QuantityUnitSymbols instance. An empty string maps to NaN and back, and
 * the infinity symbols map to the infinities, so ToString output with given symbols can be read
 * again by TryParse. XML serialization stores the bare kilogram value.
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
    [DebuggerDisplay("{Kilograms} kilograms")]
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Mass : IComparable, IComparable<Mass>, IEquatable<Mass>, IFormattableQuantity<MassUnit>, INumericQuentity<Mass>, INumericQuantity, IXmlSerializable
    {
        /// <summary>
        /// Multiply a value in the named unit by its factor to get kilograms, and divide kilograms
        /// by it to get the unit back; e.g. 2 short tons is 1814.36948 kg.
        /// </summary>
        private const double KilogramsInTonne = 1000.0;
        private const double KilogramsInPound = 0.45359237;
        private const double KilogramsInShortTon = 907.18474;

        /// <summary>
        /// Never assigned, so it stays default(Mass), which is 0 kg.
        /// </summary>
        public static readonly Mass Zero;

        /// <summary>
        /// These run before DefaultSymbols is set, which is harmless because From reads only
        /// constants.
        /// </summary>
        public static readonly Mass Kilogram = From(1, MassUnit.Kilogram);
        public static readonly Mass Tonne = From(1, MassUnit.Tonne);
        public static readonly Mass Pound = From(1, MassUnit.Pound);
        public static readonly Mass ShortTon = From(1, MassUnit.ShortTon);

        private static readonly QuantityUnitSymbols DefaultSymbols = new QuantityUnitSymbols();
        /// <summary>
        /// Group 1 is the signed number with an optional point or comma and exponent, group 2 the
        /// exponent alone, and group 3 all text after any whitespace, so "2.5 t" splits into "2.5"
        /// and "t", and a symbol with an inner space stays whole.
        /// </summary>
        private static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");

        /// <summary>
        /// Chaining to this() zero-fills the struct so the auto-property setter may be called here.
        /// </summary>
        public Mass(double kilograms)
            : this()
        {
            Kilograms = kilograms;
        }

        public System.Double Kilograms { get; private set; }

        /// <summary>
        /// All comparisons use IEEE rules on the raw kilograms, so a NaN mass is neither equal to,
        /// less than nor greater than any mass, itself included.
        /// </summary>
        public static Boolean operator ==(Mass a, Mass b)
        {
            return a.Kilograms == b.Kilograms;
        }

        public static Boolean operator !=(Mass a, Mass b)
        {
            return a.Kilograms != b.Kilograms;
        }

        public static Boolean operator <(Mass a, Mass b)
        {
            return a.Kilograms < b.Kilograms;
        }

        public static Boolean operator <=(Mass a, Mass b)
        {
            return a.Kilograms <= b.Kilograms;
        }

        public static Boolean operator >(Mass a, Mass b)
        {
            return a.Kilograms > b.Kilograms;
        }

        public static Boolean operator >=(Mass a, Mass b)
        {
            return a.Kilograms >= b.Kilograms;
        }

        public static Mass operator +(Mass a, Mass b)
        {
            return new Mass(a.Kilograms + b.Kilograms);
        }

        public static Mass operator -(Mass a)
        {
            return new Mass(-a.Kilograms);
        }

        public static Mass operator -(Mass a, Mass b)
        {
            return new Mass(a.Kilograms - b.Kilograms);
        }

        public static Mass operator *(Mass a, Double b)
        {
            return new Mass(a.Kilograms * b);
        }

        public static Mass operator *(Double a, Mass b)
        {
            return new Mass(a * b.Kilograms);
        }

        public static Mass operator /(Mass a, Double b)
        {
            return new Mass(a.Kilograms / b);
        }

        /// <summary>
        /// Yields a plain ratio, e.g. 3000 kg / 1000 kg = 3, which Round relies on.
        /// </summary>
        public static Double operator /(Mass a, Mass b)
        {
            return a.Kilograms / b.Kilograms;
        }

        /// <summary>
        /// The result keeps the sign of the dividend, as C# % does on doubles: -7 kg % 3 kg is -1
        /// kg.
        /// </summary>
        public static Mass operator %(Mass a, Mass b)
        {
            return new Mass(a.Kilograms % b.Kilograms);
        }

        /// <summary>
        /// An enum value not listed is read as kilograms, as To does, so From and To stay inverse
        /// for every value.
        /// </summary>
        public static Mass From(Double mass, MassUnit massUnit)
        {
            switch (massUnit)
            {
                case MassUnit.Kilogram:
                    return new Mass(mass);
                case MassUnit.Tonne:
                    return new Mass(mass * KilogramsInTonne);
                case MassUnit.Pound:
                    return new Mass(mass * KilogramsInPound);
                case MassUnit.ShortTon:
                    return new Mass(mass * KilogramsInShortTon);
                default:
                    return new Mass(mass);
            }
        }

        /// <summary>
        /// Follows TryParse's rules but turns a false result into a FormatException, so null text
        /// throws.
        /// </summary>
        public static Mass Parse(
            String text,
            MassUnit massUnit = MassUnit.Kilogram,
            IFormatProvider formatProvider = null,
            QuantityUnitSymbols symbols = null)
        {
            Mass result;
            if (TryParse(text, out result, massUnit, formatProvider, symbols))
            {
                return result;
            }

            throw new FormatException("Could not parse the specified string.");
        }

        public static Boolean TryParse(
            String text,
            out Mass result,
            MassUnit massUnit = MassUnit.Kilogram,
            IFormatProvider formatProvider = null,
            QuantityUnitSymbols symbols = null)
        {
            // Null falls back to a shared instance holding the constructor defaults.
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            // These checks come before the regex: "" gives NaN, and under the default symbols
            // "INF" or "+INF" gives positive infinity and "-INF" negative infinity. Null passes
            // every check and returns false with a zero mass.
            if (text == String.Empty)
            {
                result = new Mass(Double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                result = new Mass(Double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                result = new Mass(Double.NegativeInfinity);
                return true;
            }

            if (!String.IsNullOrEmpty(text))
            {
                Double value = 0.0;
                var match = DecimalFormat.Match(text);

                // The regex fixes the shape, then Double.TryParse with formatProvider reads group
                // 1; a comma passes the regex but is read as a decimal separator only if the
                // provider uses one, otherwise parsing fails.
                if (match.Success && Double.TryParse(match.Groups[1].Value, NumberStyles.Float, formatProvider, out value))
                {
                    // Symbols are compared with ordinal, case-sensitive equality: "2 t" is 2000
                    // kg, but "2 T" matches no symbol.
                    var symbol = match.Groups[3].Value;

                    if (symbol == symbols.Kilogram)
                    {
                        result = From(value, MassUnit.Kilogram);
                        return true;
                    }

                    if (symbol == symbols.Tonne)
                    {
                        result = From(value, MassUnit.Tonne);
                        return true;
                    }

                    if (symbol == symbols.Pound)
                    {
                        result = From(value, MassUnit.Pound);
                        return true;
                    }

                    if (symbol == symbols.ShortTon)
                    {
                        result = From(value, MassUnit.ShortTon);
                        return true;
                    }

                    // A suffix matching no symbol, or none at all, is read in massUnit: "10" with
                    // MassUnit.Pound gives 4.5359237 kg.
                    result = From(value, massUnit);
                    return true;
                }
            }

            result = new Mass();
            return false;
        }

        public Int32 CompareTo(Object other)
        {
            if (other is Mass)
            {
                return CompareTo((Mass)other);
            }

            throw new ArgumentException("Invalid argument type.");
        }

        /// <summary>
        /// Double.CompareTo orders NaN below every other value and equal to itself, unlike the
        /// operators.
        /// </summary>
        public Int32 CompareTo(Mass other)
        {
            return Kilograms.CompareTo(other.Kilograms);
        }

        public override Boolean Equals(Object other)
        {
            if (!(other is Mass))
            {
                return false;
            }

            return Equals((Mass)other);
        }

        /// <summary>
        /// Uses ==, so two NaN masses are not Equals although CompareTo returns 0 for them.
        /// </summary>
        public Boolean Equals(Mass other)
        {
            return Kilograms == other.Kilograms;
        }

        public override Int32 GetHashCode()
        {
            return Kilograms.GetHashCode();
        }

        public Boolean IsNaN()
        {
            return Double.IsNaN(Kilograms);
        }

        public Boolean IsInfinity()
        {
            return Double.IsInfinity(Kilograms);
        }

        public Boolean IsPositiveInfinity()
        {
            return Double.IsPositiveInfinity(Kilograms);
        }

        public Boolean IsNegativeInfinity()
        {
            return Double.IsNegativeInfinity(Kilograms);
        }

        /// <summary>
        /// Snaps to a multiple of precision by rounding the ratio and multiplying back. For 1250 kg
        /// at 100 kg the ratio 12.5 becomes 13 under Nearest (midpoints away from zero) and Up, and
        /// 12 under Down, giving 1300, 1300 or 1200 kg; any mode not listed leaves the ratio as is.
        /// </summary>
        public Mass Round(Mass precision, RoundingMode roundingMode)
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
        /// Divides kilograms by the unit's factor, e.g. 1500 kg in Tonne is 1.5.
        /// </summary>
        public Double To(MassUnit massUnit)
        {
            switch (massUnit)
            {
                case MassUnit.Kilogram:
                    return Kilograms;
                case MassUnit.Tonne:
                    return Kilograms / KilogramsInTonne;
                case MassUnit.Pound:
                    return Kilograms / KilogramsInPound;
                case MassUnit.ShortTon:
                    return Kilograms / KilogramsInShortTon;
                default:
                    return Kilograms;
            }
        }

        public override String ToString()
        {
            return ToString(MassUnit.Kilogram);
        }

        /// <summary>
        /// NaN gives an empty string and the infinities give symbol strings before any number
        /// formatting. Otherwise the value in massUnit is formatted with format and formatProvider,
        /// so 1500 kg in tonnes prints as "1.5 t" with the default symbols.
        /// </summary>
        public String ToString(MassUnit massUnit, String format = null, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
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

            var value = To(massUnit).ToString(format, formatProvider);

            // A reference comparison: only the shared NoSymbols instance drops the suffix, and
            // another instance with identical strings still appends it.
            if (symbols != QuantityUnitSymbols.NoSymbols)
            {
                switch (massUnit)
                {
                    case MassUnit.Kilogram:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Kilogram;
                    case MassUnit.Tonne:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Tonne;
                    case MassUnit.Pound:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Pound;
                    case MassUnit.ShortTon:
                        return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.ShortTon;
                }

                return value + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Kilogram;
            }

            return value;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the kilogram value in XmlConvert's culture-independent form, the form WriteXml
        /// produces. An empty element or whitespace-only content leaves Kilograms unchanged, and
        /// either branch consumes the element.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            if (!reader.IsEmptyElement)
            {
                var text = reader.ReadString().Trim();
                if (text.Length > 0)
                {
                    Kilograms = XmlConvert.ToDouble(text);
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Only the number is written, with no unit, so ReadXml must assume kilograms; NaN and
        /// infinities use tokens XmlConvert reads back.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(XmlConvert.ToString(Kilograms));
        }

        #endregion
    }
}
