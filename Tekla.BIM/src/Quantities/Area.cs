/*
 * Stores an area as one double count of square millimeters, and all arithmetic, comparison,
 * equality and hashing act only on that number. From turns a value in any supported unit into
 * square millimeters, and To converts back out. TryParse reads a number with an optional unit
 * symbol from a QuantityUnitSymbols set, and ToString writes the same symbols back. Empty text and
 * NaN map to each other, and the infinity symbols map to infinite values, so ToString output with
 * default symbols parses back. XML serialization keeps only the raw square-millimeter number,
 * written in XmlConvert's culture-invariant form.
 */
namespace Tekla.BIM.Quantities
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [DebuggerDisplay("{SquareMillimeters} square millimeters")]
    public struct Area : IComparable, IComparable<Area>, IEquatable<Area>, IFormattableQuantity<AreaUnit>, INumericQuentity<Area>, INumericQuantity, IXmlSerializable
    {
        /// <summary>
        /// Shared fallback symbol set, used by TryParse and ToString whenever the caller passes
        /// null symbols.
        /// </summary>
        private static readonly QuantityUnitSymbols DefaultSymbols = new QuantityUnitSymbols();
        /// <summary>
        /// Group 1 is the number: an optional sign, digits, an optional dot or comma, and an
        /// optional exponent. Group 3 is whatever follows after optional whitespace and is taken as
        /// the unit symbol, which may be empty.
        /// </summary>
        private static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");
        /// <summary>
        /// Each factor is the square of the matching length factor, for example 25.4² = 645.16 and
        /// 304.8² = 92903.04, so area and length conversions agree.
        /// </summary>
        private const double SquareMillimetersInSquareCentimeter = 100.0;
        private const double SquareMillimetersInSquareMeter = 1000000.0;
        private const double SquareMillimetersInSquareInch = 645.16;
        private const double SquareMillimetersInSquareFoot = 92903.04;
        private const double SquareMillimetersInSquareYard = 836127.36;

        /// <summary>
        /// Left at the default value, so it holds 0 square millimeters.
        /// </summary>
        public static readonly Area Zero;
        /// <summary>
        /// These unit values call From, which reads only the const factors above, so they do not
        /// depend on field initialization order.
        /// </summary>
        public static readonly Area SquareMillimeter = From(1.0, AreaUnit.SquareMillimeter);
        public static readonly Area SquareCentimeter = From(1.0, AreaUnit.SquareCentimeter);
        public static readonly Area SquareMeter = From(1.0, AreaUnit.SquareMeter);
        public static readonly Area SquareInch = From(1.0, AreaUnit.SquareInch);
        public static readonly Area SquareFoot = From(1.0, AreaUnit.SquareFoot);
        public static readonly Area SquareYard = From(1.0, AreaUnit.SquareYard);

        public Area(double squareMillimeters)
            : this()
        {
            this.SquareMillimeters = squareMillimeters;
        }

        public double SquareMillimeters { get; private set; }

        /// <summary>
        /// Exact double comparison, so a NaN area is never equal to anything, including itself.
        /// </summary>
        public static bool operator ==(Area a, Area b)
        {
            return a.SquareMillimeters == b.SquareMillimeters;
        }

        public static bool operator !=(Area a, Area b)
        {
            return a.SquareMillimeters != b.SquareMillimeters;
        }

        public static bool operator <(Area a, Area b)
        {
            return a.SquareMillimeters < b.SquareMillimeters;
        }

        public static bool operator <=(Area a, Area b)
        {
            return a.SquareMillimeters <= b.SquareMillimeters;
        }

        public static bool operator >(Area a, Area b)
        {
            return a.SquareMillimeters > b.SquareMillimeters;
        }

        public static bool operator >=(Area a, Area b)
        {
            return a.SquareMillimeters >= b.SquareMillimeters;
        }

        public static Area operator +(Area a, Area b)
        {
            return new Area(a.SquareMillimeters + b.SquareMillimeters);
        }

        public static Area operator -(Area a)
        {
            return new Area(-a.SquareMillimeters);
        }

        public static Area operator -(Area a, Area b)
        {
            return new Area(a.SquareMillimeters - b.SquareMillimeters);
        }

        public static Area operator *(Area a, double b)
        {
            return new Area(a.SquareMillimeters * b);
        }

        public static Area operator *(double a, Area b)
        {
            return new Area(a * b.SquareMillimeters);
        }

        public static Area operator /(Area a, double b)
        {
            return new Area(a.SquareMillimeters / b);
        }

        /// <summary>
        /// Dividing two areas gives a plain ratio with no unit, and Round uses it to count steps of
        /// a precision.
        /// </summary>
        public static double operator /(Area a, Area b)
        {
            return a.SquareMillimeters / b.SquareMillimeters;
        }

        /// <summary>
        /// The result takes the sign of the dividend, as with double remainder, so -250 % 100 gives
        /// an area of -50.
        /// </summary>
        public static Area operator %(Area a, Area b)
        {
            return new Area(a.SquareMillimeters % b.SquareMillimeters);
        }

        /// <summary>
        /// Multiplies by the square-millimeter factor of the unit, so From(2.5, SquareMeter) gives
        /// 2,500,000. An AreaUnit value that no case lists is treated as square millimeters.
        /// </summary>
        public static Area From(double area, AreaUnit areaUnit)
        {
            switch (areaUnit)
            {
                case AreaUnit.SquareMillimeter:
                    return new Area(area);
                case AreaUnit.SquareCentimeter:
                    return new Area(area * SquareMillimetersInSquareCentimeter);
                case AreaUnit.SquareMeter:
                    return new Area(area * SquareMillimetersInSquareMeter);
                case AreaUnit.SquareInch:
                    return new Area(area * SquareMillimetersInSquareInch);
                case AreaUnit.SquareFoot:
                    return new Area(area * SquareMillimetersInSquareFoot);
                case AreaUnit.SquareYard:
                    return new Area(area * SquareMillimetersInSquareYard);
                default:
                    return new Area(area);
            }
        }

        /// <summary>
        /// Same rules as TryParse, but a failure throws FormatException instead of returning false.
        /// </summary>
        public static Area Parse(string text, AreaUnit areaUnit = AreaUnit.SquareMillimeter, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            Area result;
            if (TryParse(text, out result, areaUnit, formatProvider, symbols))
            {
                return result;
            }

            throw new FormatException("Could not parse the specified string.");
        }

        /// <summary>
        /// Checks are made in order: empty text, then the infinity symbols, then the
        /// number-and-symbol pattern. A null text that matches no infinity symbol falls through and
        /// returns false.
        /// </summary>
        public static bool TryParse(string text, out Area result, AreaUnit areaUnit = AreaUnit.SquareMillimeter, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            // Empty text gives NaN, matching ToString, which writes NaN as an empty string.
            if (text == string.Empty)
            {
                result = new Area(double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                result = new Area(double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                result = new Area(double.NegativeInfinity);
                return true;
            }

            if (!string.IsNullOrEmpty(text))
            {
                // Decimal case
                double areaValue = 0.0;
                Match match = DecimalFormat.Match(text);
                // double.TryParse uses formatProvider, so a decimal comma the provider does not
                // use makes parsing fail and return false. The symbol comparisons are exact and
                // case-sensitive, and they are checked in this order.
                if (match.Success && double.TryParse(match.Groups[1].Value, NumberStyles.Float, formatProvider, out areaValue))
                {
                    string areaUnitSymbol = match.Groups[3].Value;
                    if (areaUnitSymbol == symbols.SquareMillimeter)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareMillimeter);
                        return true;
                    }
                    
                    if (areaUnitSymbol == symbols.SquareCentimeter)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareCentimeter);
                        return true;
                    }
                    
                    if (areaUnitSymbol == symbols.SquareMeter)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareMeter);
                        return true;
                    }

                    if (areaUnitSymbol == symbols.SquareInch)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareInch);
                        return true;
                    }

                    if (areaUnitSymbol == symbols.SquareFoot)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareFoot);
                        return true;
                    }

                    if (areaUnitSymbol == symbols.SquareYard)
                    {
                        result = Area.From(areaValue, AreaUnit.SquareYard);
                        return true;
                    }

                    // An empty or unknown suffix makes the number count in the caller's areaUnit.
                    // For example, "250" with SquareCentimeter gives 25,000 square millimeters.
                    result = Area.From(areaValue, areaUnit);
                    return true;
                }
            }

            // On failure the out value is zero, not NaN.
            result = new Area();
            return false;
        }

        /// <summary>
        /// Throws for any argument that is not a boxed Area, null included.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is Area)
            {
                return this.CompareTo((Area)other);
            }

            throw new ArgumentException("Invalid argument type.");
        }

        /// <summary>
        /// double.CompareTo sorts NaN as equal to NaN and below every number, unlike the ==
        /// operator, which never finds NaN equal.
        /// </summary>
        public int CompareTo(Area other)
        {
            return this.SquareMillimeters.CompareTo(other.SquareMillimeters);
        }

        public override bool Equals(object other)
        {
            if (!(other is Area))
            {
                return false;
            }

            return this.Equals((Area)other);
        }

        public bool Equals(Area other)
        {
            return this.SquareMillimeters == other.SquareMillimeters;
        }

        /// <summary>
        /// Equal non-NaN values have equal doubles, so they hash alike, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SquareMillimeters.GetHashCode();
        }

        public bool IsNaN()
        {
            return double.IsNaN(this.SquareMillimeters);
        }

        public bool IsInfinity()
        {
            return double.IsInfinity(this.SquareMillimeters);
        }

        public bool IsPositiveInfinity()
        {
            return double.IsPositiveInfinity(this.SquareMillimeters);
        }

        public bool IsNegativeInfinity()
        {
            return double.IsNegativeInfinity(this.SquareMillimeters);
        }

        /// <summary>
        /// Counts how many steps of precision fit in the value, rounds that count, and multiplies
        /// back. For example, 1234 mm² with a 100 mm² step gives 12.34: Nearest makes it 1200, Up
        /// 1300 and Down 1200. Any other mode leaves the count unrounded. A zero precision makes
        /// the count infinite or NaN.
        /// </summary>
        public Area Round(Area precision, RoundingMode roundingMode)
        {
            double unitCount = this / precision;

            switch (roundingMode)
            {
                case RoundingMode.Nearest:
                    // AwayFromZero rounds a half step outward, so 12.5 becomes 13 and -12.5
                    // becomes -13, rather than rounding to the even number.
                    unitCount = Math.Round(unitCount, MidpointRounding.AwayFromZero);
                    break;
                case RoundingMode.Up:
                    unitCount = Math.Ceiling(unitCount);
                    break;
                case RoundingMode.Down:
                    unitCount = Math.Floor(unitCount);
                    break;
            }

            return unitCount * precision;
        }

        /// <summary>
        /// The inverse of From: divides by the same factor. An unknown unit returns square
        /// millimeters.
        /// </summary>
        public double To(AreaUnit areaUnit)
        {
            switch (areaUnit)
            {
                case AreaUnit.SquareMillimeter:
                    return this.SquareMillimeters;
                case AreaUnit.SquareCentimeter:
                    return this.SquareMillimeters / SquareMillimetersInSquareCentimeter;
                case AreaUnit.SquareMeter:
                    return this.SquareMillimeters / SquareMillimetersInSquareMeter;
                case AreaUnit.SquareInch:
                    return this.SquareMillimeters / SquareMillimetersInSquareInch;
                case AreaUnit.SquareFoot:
                    return this.SquareMillimeters / SquareMillimetersInSquareFoot;
                case AreaUnit.SquareYard:
                    return this.SquareMillimeters / SquareMillimetersInSquareYard;
                default:
                    return this.SquareMillimeters;
            }
        }

        public override string ToString()
        {
            return this.ToString(AreaUnit.SquareMillimeter, null, null, null);
        }

        /// <summary>
        /// NaN and the infinities come out as the strings TryParse accepts, not as numbers.
        /// Otherwise the value is converted to areaUnit, formatted with format and formatProvider,
        /// and followed by the separator and that unit's symbol.
        /// </summary>
        public string ToString(AreaUnit areaUnit, string format = null, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            if (IsNaN()) { return String.Empty; }
            if (IsPositiveInfinity()) { return symbols.Infinity; }
            if (IsNegativeInfinity()) { return symbols.NegativeInfinity; }

            string valueString = this.To(areaUnit).ToString(format, formatProvider);
            // With QuantityUnitSymbols.NoSymbols only the formatted number is returned, so the
            // text carries no unit and parses back in the caller's default unit.
            if (symbols != QuantityUnitSymbols.NoSymbols)
            {
                switch (areaUnit)
                {
                    case AreaUnit.SquareMillimeter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMillimeter;

                    case AreaUnit.SquareCentimeter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareCentimeter;

                    case AreaUnit.SquareMeter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMeter;

                    case AreaUnit.SquareInch:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareInch;

                    case AreaUnit.SquareFoot:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareFoot;

                    case AreaUnit.SquareYard:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareYard;

                    default:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMillimeter;
                }
            }

            return valueString;
        }

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() 
        {
            return null; 
        }

        /// <summary>
        /// An empty element, or one that holds only whitespace, leaves SquareMillimeters as it was.
        /// Otherwise the text is parsed with XmlConvert, which expects culture-invariant XML number
        /// syntax and throws on anything else. Both branches move the reader past the element, so
        /// the next sibling can be read.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                string value = reader.ReadString().Trim();
                if (value.Length > 0)
                { 
                    this.SquareMillimeters = XmlConvert.ToDouble(value);
                }

                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Writes only the text content; the enclosing element comes from the caller.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(XmlConvert.ToString(this.SquareMillimeters));
        }
    }
}
