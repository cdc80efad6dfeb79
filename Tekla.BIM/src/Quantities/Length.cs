/*
 * Stores a length as one double count of millimeters, with the same arithmetic, comparison, unit
 * conversion and XML handling as the area quantity. Parsing adds feet-and-inches input: the sign
 * is removed first, then seven imperial patterns are tried on the rest in a fixed order, and only
 * if none matches does a plain number with an optional unit symbol get parsed. Formatting picks
 * one of three paths from the format string. A "1/n" format for inches or feet produces whole
 * units with a reduced fraction. A format ending in a foot or inch mark produces a mixed
 * feet-inches string. Anything else produces a decimal number with a unit symbol.
 */
namespace Tekla.BIM.Quantities
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [DebuggerDisplay("{Millimeters} millimeters")]
    public struct Length : IComparable, IComparable<Length>, IEquatable<Length>, IFormattableQuantity<LengthUnit>, INumericQuentity<Length>, INumericQuantity, IXmlSerializable
    {
        /// <summary>
        /// Shared fallback symbol set, used by TryParse and ToString whenever the caller passes
        /// null symbols.
        /// </summary>
        private static readonly QuantityUnitSymbols DefaultSymbols = new QuantityUnitSymbols();
        /// <summary>
        /// Group 1 is the signed number with an optional exponent, and group 3 is the trailing unit
        /// symbol, which may be empty. It is matched against the untrimmed text, so the sign here
        /// is read by the regex itself.
        /// </summary>
        private static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");
        /// <summary>
        /// Pattern order matters, because the first pattern that matches is the only one parsed.
        /// For example, 5'6 1/2" matches pattern 0, giving 5, 6 and 1/2. Plain digits such as 12
        /// carry no mark or slash, so they match none of these patterns and go to the decimal case.
        /// </summary>
        private static readonly Regex[] FractionalFormat = new Regex[]
        {
            // 0: :feet:,:inches: :fraction:
            new Regex(@"^(\d+)\'[^0-9]*(\d+)[^0-9]+(\d+/\d+)[^0-9]*$"),

            // 1: :feet:,:decimalInches:
            new Regex(@"^(\d+)\'[^0-9]*(\d*[.,]?\d+([eE][-+]?\d+)?)[^0-9]*$"),

            // 2: :feet:,:fraction:
            new Regex(@"^(\d+)\'[^0-9]*(\d+/\d+)[^0-9]*$"),

            // 3: :feet:,:nothing:
            new Regex(@"^(\d*[.,]?\d+([eE][-+]?\d+)?)\'$"),

            // 4: :inches: :fraction:
            new Regex(@"^(\d+)[^0-9]+(\d+/\d+)[^0-9]*$"),

            // 5: :decimalInches:
            new Regex(@"^(\d*[.,]?\d+([eE][-+]?\d+)?)\""$"),

            // 6: :fraction:
            new Regex(@"^(\d+/\d+)[^0-9]*$")
        };
        /// <summary>
        /// Splits a format such as 0'0.00" into a feet format before the foot mark and an inches
        /// format before the inch mark. A format that ends in neither mark and is not empty does
        /// not match.
        /// </summary>
        private static readonly Regex MixedFormat = new Regex(@"^((.*)\')?((.*)\"")?$");
        private const double MillimetersInCentimeter = 10.0;
        private const double MillimetersInMeter = 1000.0;
        /// <summary>
        /// Exact international factors: an inch is 25.4 mm, a foot 304.8 mm and a yard 914.4 mm.
        /// </summary>
        private const double MillimetersInInch = 25.4;
        private const double MillimetersInFoot = 304.8;
        private const double MillimetersInYard = 914.4;
        private const double InchesInFoot = 12.0;

        /// <summary>
        /// Left at the default value, so it holds 0 millimeters.
        /// </summary>
        public static readonly Length Zero;
        public static readonly Length Millimeter = From(1.0, LengthUnit.Millimeter);
        public static readonly Length Centimeter = From(1.0, LengthUnit.Centimeter);
        public static readonly Length Meter = From(1.0, LengthUnit.Meter);
        public static readonly Length Inch = From(1.0, LengthUnit.Inch);
        public static readonly Length Foot = From(1.0, LengthUnit.Foot);
        public static readonly Length Yard = From(1.0, LengthUnit.Yard);

        public Length(double millimeters)
            : this()
        {
            this.Millimeters = millimeters;
        }

        public double Millimeters { get; private set; }

        /// <summary>
        /// Exact double comparison, so a NaN length is never equal to anything, including itself.
        /// </summary>
        public static bool operator ==(Length a, Length b)
        {
            return a.Millimeters == b.Millimeters;
        }

        public static bool operator !=(Length a, Length b)
        {
            return a.Millimeters != b.Millimeters;
        }

        public static bool operator <(Length a, Length b)
        {
            return a.Millimeters < b.Millimeters;
        }

        public static bool operator <=(Length a, Length b)
        {
            return a.Millimeters <= b.Millimeters;
        }

        public static bool operator >(Length a, Length b)
        {
            return a.Millimeters > b.Millimeters;
        }

        public static bool operator >=(Length a, Length b)
        {
            return a.Millimeters >= b.Millimeters;
        }

        public static Length operator +(Length a, Length b)
        {
            return new Length(a.Millimeters + b.Millimeters);
        }

        public static Length operator -(Length a)
        {
            return new Length(-a.Millimeters);
        }

        public static Length operator -(Length a, Length b)
        {
            return new Length(a.Millimeters - b.Millimeters);
        }

        public static Length operator *(Length a, double b)
        {
            return new Length(a.Millimeters * b);
        }

        public static Length operator *(double a, Length b)
        {
            return new Length(a * b.Millimeters);
        }

        public static Length operator /(Length a, double b)
        {
            return new Length(a.Millimeters / b);
        }

        /// <summary>
        /// Dividing two lengths gives a plain ratio with no unit, and Round uses it to count steps
        /// of a precision.
        /// </summary>
        public static double operator /(Length a, Length b)
        {
            return a.Millimeters / b.Millimeters;
        }

        /// <summary>
        /// The result takes the sign of the dividend, so -25 mm % 10 mm gives -5 mm.
        /// </summary>
        public static Length operator %(Length a, Length b)
        {
            return new Length(a.Millimeters % b.Millimeters);
        }

        /// <summary>
        /// Multiplies by the unit's millimeter factor, so From(2, Foot) gives 609.6 mm. An unlisted
        /// LengthUnit value is treated as millimeters.
        /// </summary>
        public static Length From(double length, LengthUnit lengthUnit)
        {
            switch (lengthUnit)
            {
                case LengthUnit.Millimeter:
                    return new Length(length);

                case LengthUnit.Centimeter:
                    return new Length(length * MillimetersInCentimeter);

                case LengthUnit.Meter:
                    return new Length(length * MillimetersInMeter);

                case LengthUnit.Inch:
                    return new Length(length * MillimetersInInch);

                case LengthUnit.Foot:
                    return new Length(length * MillimetersInFoot);

                case LengthUnit.Yard:
                    return new Length(length * MillimetersInYard);

                default:
                    return new Length(length);
            } 
        }

        /// <summary>
        /// Same rules as TryParse, but a failure throws FormatException instead of returning false.
        /// </summary>
        public static Length Parse(string text, LengthUnit lengthUnit = LengthUnit.Millimeter, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            Length result;
            if (TryParse(text, out result, lengthUnit, formatProvider, symbols))
            {
                return result;
            }

            throw new FormatException("Could not parse the specified string.");
        }

        /// <summary>
        /// Empty text gives NaN, and the infinity symbols give infinities, matching what ToString
        /// writes for those values. A null text that matches no infinity symbol returns false.
        /// </summary>
        public static bool TryParse(string text, out Length result, LengthUnit lengthUnit = LengthUnit.Millimeter, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            if (text == string.Empty)
            {
                result = new Length(double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                result = new Length(double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                result = new Length(double.NegativeInfinity);
                return true;
            }

            if (!string.IsNullOrEmpty(text))
            {
                // Sign prefix
                bool negative = false;
                // The sign is stripped from trimmed text so the imperial patterns, which have no
                // sign, can match. The sign is applied again after the total is summed.
                string unsignedText = text.Trim();
                if (unsignedText.StartsWith("-", StringComparison.CurrentCultureIgnoreCase))
                {
                    negative = true;
                    unsignedText = unsignedText.Remove(0, 1);
                }
                else if (unsignedText.StartsWith("+", StringComparison.CurrentCultureIgnoreCase))
                {
                    negative = false;
                    unsignedText = unsignedText.Remove(0, 1);
                }

                // Fractional case
                for (int formatIndex = 0; formatIndex < FractionalFormat.Length; ++formatIndex)
                {
                    Match match = FractionalFormat[formatIndex].Match(unsignedText);
                    // Once a pattern matches, bad numbers make TryParse fail instead of trying
                    // later patterns, such as digits beyond int range or a decimal comma the
                    // provider does not use.
                    if (match.Success)
                    {
                        try
                        {
                        // Parse fractional string
                        double feetValue = 0.0;
                        double inchesValue = 0.0;
                        double fractionalValue = 0.0;
                        // The patterns guarantee one slash between two digit runs, so both halves
                        // always exist. The division is done in double, so a zero denominator
                        // gives an infinite or NaN fraction instead of throwing.
                        Func<string, double> toFractional = (string t) =>
                            {
                                string[] s = t.Split('/');
                                double numerator = int.Parse(s[0], NumberStyles.Integer, formatProvider);
                                double denominator = int.Parse(s[1], NumberStyles.Integer, formatProvider);
                                return numerator / denominator;
                            };

                        // Parse regular expression match
                        switch (formatIndex)
                        {
                            case 0:
                                feetValue = int.Parse(match.Groups[1].Value, NumberStyles.Integer, formatProvider);
                                inchesValue = int.Parse(match.Groups[2].Value, NumberStyles.Integer, formatProvider);
                                fractionalValue = toFractional(match.Groups[3].Value);
                                break;
                            case 1:
                                feetValue = int.Parse(match.Groups[1].Value, NumberStyles.Integer, formatProvider);
                                inchesValue = double.Parse(match.Groups[2].Value, NumberStyles.Float, formatProvider);
                                break;
                            case 2:
                                feetValue = int.Parse(match.Groups[1].Value, NumberStyles.Integer, formatProvider);
                                fractionalValue = toFractional(match.Groups[2].Value);
                                break;
                            case 3:
                                feetValue = double.Parse(match.Groups[1].Value, NumberStyles.Float, formatProvider);
                                break;
                            case 4:
                                inchesValue = int.Parse(match.Groups[1].Value, NumberStyles.Integer, formatProvider);
                                fractionalValue = toFractional(match.Groups[2].Value);
                                break;
                            case 5:
                                inchesValue = double.Parse(match.Groups[1].Value, NumberStyles.Float, formatProvider);
                                break;
                            case 6:
                                fractionalValue = toFractional(match.Groups[1].Value);
                                break;
                        }

                        // Compute final value
                        double totalInches = (feetValue * InchesInFoot) + inchesValue + fractionalValue;
                        if (negative)
                        {
                            totalInches *= -1.0;
                        }

                        // Done
                        result = Length.From(totalInches, LengthUnit.Inch);
                        return true;
                        }
                        catch (FormatException)
                        {
                            result = new Length();
                            return false;
                        }
                        catch (OverflowException)
                        {
                            result = new Length();
                            return false;
                        }
                    }
                }

                // Decimal case
                double lengthValue = 0.0;
                // Runs on the original text, not the sign-stripped copy, so a leading sign here is
                // read by the regex.
                Match decimalMatch = DecimalFormat.Match(text);
                if (decimalMatch.Success && double.TryParse(decimalMatch.Groups[1].Value, NumberStyles.Float, formatProvider, out lengthValue))
                {
                    // Symbols are compared exactly, in the order below. An empty or unknown suffix
                    // falls back to the caller's lengthUnit, so "12" with the default unit gives
                    // 12 mm.
                    string lengthUnitSymbol = decimalMatch.Groups[3].Value;
                    if (lengthUnitSymbol == symbols.Millimeter)
                    {
                        result = Length.From(lengthValue, LengthUnit.Millimeter);
                        return true;
                    }
                    
                    if (lengthUnitSymbol == symbols.Centimeter)
                    {
                        result = Length.From(lengthValue, LengthUnit.Centimeter);
                        return true;
                    }
                    
                    if (lengthUnitSymbol == symbols.Meter)
                    {
                        result = Length.From(lengthValue, LengthUnit.Meter);
                        return true;
                    }
                    
                    if (lengthUnitSymbol == symbols.Inch)
                    {
                        result = Length.From(lengthValue, LengthUnit.Inch);
                        return true;
                    }
                    
                    if (lengthUnitSymbol == symbols.Foot)
                    {
                        result = Length.From(lengthValue, LengthUnit.Foot);
                        return true;
                    }
                    
                    if (lengthUnitSymbol == symbols.Yard)
                    {
                        result = Length.From(lengthValue, LengthUnit.Yard);
                        return true;
                    }

                    result = Length.From(lengthValue, lengthUnit);
                    return true;
                }
            }

            // On failure the out value is zero, not NaN.
            result = new Length();
            return false;
        }

        /// <summary>
        /// Throws for any argument that is not a boxed Length, null included.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is Length)
            {
                return this.CompareTo((Length)other);
            }

            throw new ArgumentException("Invalid argument type.");
        }

        public int CompareTo(Length other)
        {
            // double.CompareTo sorts NaN as equal to NaN and below every number, unlike the ==
            // operator.
            return this.Millimeters.CompareTo(other.Millimeters);
        }

        public override bool Equals(object other)
        {
            if (!(other is Length))
            {
                return false;
            }

            return this.Equals((Length)other);
        }

        public bool Equals(Length other)
        {
            return this.Millimeters == other.Millimeters;
        }

        public override int GetHashCode()
        {
            // Equal non-NaN values have equal doubles, so they hash alike, as Equals requires.
            return this.Millimeters.GetHashCode();
        }

        public bool IsNaN()
        {
            return double.IsNaN(this.Millimeters);
        }

        public bool IsInfinity()
        {
            return double.IsInfinity(this.Millimeters);
        }

        public bool IsPositiveInfinity()
        {
            return double.IsPositiveInfinity(this.Millimeters);
        }

        public bool IsNegativeInfinity()
        {
            return double.IsNegativeInfinity(this.Millimeters);
        }

        /// <summary>
        /// Counts steps of precision, rounds that count and multiplies back. For example, 1234 mm
        /// with a 100 mm step gives 12.34: Nearest 1200, Up 1300, Down 1200. Any other mode leaves
        /// the count unrounded, and a zero precision makes the count infinite or NaN.
        /// </summary>
        public Length Round(Length precision, RoundingMode roundingMode)
        {
            double unitCount = this / precision;

            switch (roundingMode)
            {
                case RoundingMode.Nearest:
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
        /// The inverse of From: divides by the same factor. An unknown unit returns millimeters.
        /// </summary>
        public double To(LengthUnit lengthUnit)
        {
            switch (lengthUnit)
            {
                case LengthUnit.Millimeter:
                    return this.Millimeters;

                case LengthUnit.Centimeter:
                    return this.Millimeters / MillimetersInCentimeter;

                case LengthUnit.Meter:
                    return this.Millimeters / MillimetersInMeter;

                case LengthUnit.Inch:
                    return this.Millimeters / MillimetersInInch;

                case LengthUnit.Foot:
                    return this.Millimeters / MillimetersInFoot;

                case LengthUnit.Yard:
                    return this.Millimeters / MillimetersInYard;

                default:
                    return this.Millimeters;
            }
        }

        public override string ToString()
        {
            return this.ToString(LengthUnit.Millimeter, null, null, null);
        }

        /// <summary>
        /// NaN and the infinities are handled first and come out as the strings TryParse accepts.
        /// The fractional path is then chosen only when the unit is Inch or Foot and format is
        /// exactly one of the listed 1/n strings. It takes priority over a mixed match.
        /// </summary>
        public string ToString(LengthUnit lengthUnit, string format = null, IFormatProvider formatProvider = null, QuantityUnitSymbols symbols = null)
        {
            if (symbols == null)
            {
                symbols = DefaultSymbols;
            }

            if (IsNaN()) { return String.Empty; }
            if (IsPositiveInfinity()) { return symbols.Infinity; }
            if (IsNegativeInfinity()) { return symbols.NegativeInfinity; }

            // Convert 1/n format to maximum fractional denominator
            int maximumFractionalDenominator = 0;
            if (lengthUnit == LengthUnit.Inch || lengthUnit == LengthUnit.Foot)
            {
                switch (format)
                {
                    case "1/1":
                        maximumFractionalDenominator = 1;
                        break;
                    case "1/2":
                        maximumFractionalDenominator = 2;
                        break;
                    case "1/4":
                        maximumFractionalDenominator = 4;
                        break;
                    case "1/8":
                        maximumFractionalDenominator = 8;
                        break;
                    case "1/16":
                        maximumFractionalDenominator = 16;
                        break;
                    case "1/32":
                        maximumFractionalDenominator = 32;
                        break;
                    case "1/64":
                        maximumFractionalDenominator = 64;
                        break;
                    case "1/128":
                        maximumFractionalDenominator = 128;
                        break;
                }
            }

            // Check if {feet string}{separator}{inch string} format
            string feetFormatString = null;
            string inchesFormatString = null;
            if (format != null)
            {
                Match match = MixedFormat.Match(format);
                if (match.Success)
                {
                    feetFormatString = match.Groups[2].Value;
                    inchesFormatString = match.Groups[4].Value;
                }
            }

            // Return string presentation
            if (maximumFractionalDenominator > 0)
            {
                return this.ToFractionalString(lengthUnit, formatProvider, symbols, maximumFractionalDenominator);
            }

            // The group values are empty strings, not null, when a mark is missing. So any
            // successful MixedFormat match reaches ToMixedString.
            if (feetFormatString != null && inchesFormatString != null)
            {
                return this.ToMixedString(lengthUnit, formatProvider, symbols, feetFormatString, inchesFormatString);
            }

            return this.ToDecimalString(lengthUnit, format, formatProvider, symbols);
        }

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() 
        {
            return null; 
        }

        /// <summary>
        /// An empty element, or one that holds only whitespace, leaves Millimeters as it was.
        /// Otherwise the text is parsed with XmlConvert, which expects culture-invariant XML number
        /// syntax and throws on anything else. Both branches move the reader past the element.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                string value = reader.ReadString().Trim();
                if (value.Length > 0)
                { 
                    this.Millimeters = XmlConvert.ToDouble(value);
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
            writer.WriteString(XmlConvert.ToString(this.Millimeters));
        }

        /// <summary>
        /// Works on the absolute value in inches, and adds the minus sign from Millimeters at the
        /// end. Example with Foot and a denominator of 16: 1689.1 mm is about 66.5 inches, which
        /// splits into 5 feet, 6 whole inches and 8/16 inches. The fraction reduces to 1/2, so the
        /// pieces are 5, 6 and 1/2.
        /// </summary>
        private string ToFractionalString(LengthUnit lengthUnit, IFormatProvider formatProvider, QuantityUnitSymbols symbols, int maximumFractionalDenominator)
        {
            // Convert to inches
            double inches = Math.Abs(To(LengthUnit.Inch));

            // Feet part
            int feet = 0;
            if (lengthUnit == LengthUnit.Foot)
            {
                // Whole feet are taken only for the Foot unit. For Inch everything stays in
                // inches, so 66.5 inches shows as 66 and 1/2 inches.
                feet = (int)Math.Truncate(inches / InchesInFoot);
                inches -= feet * InchesInFoot;
            }

            // Inches part
            int inchesWhole = (int)Math.Truncate(inches);
            inches -= inchesWhole;

            // Fractional part
            int fractionalNumerator = (int)Math.Round(inches * maximumFractionalDenominator, MidpointRounding.AwayFromZero);
            int fractionalDenominator = maximumFractionalDenominator;
            inchesWhole += fractionalNumerator / fractionalDenominator;
            fractionalNumerator %= fractionalDenominator;

            // Carry whole inches over to feet
            if (lengthUnit == LengthUnit.Foot)
            {
                // After that carry the inches can reach 12, so whole feet are carried once more.
                // For example, 12 inches becomes 1 foot 0 inches.
                feet += inchesWhole / 12;
                inchesWhole %= 12;
            }

            // Always use minimum terms
            while (fractionalNumerator > 1 && fractionalNumerator % 2 == 0 && fractionalDenominator > 1 && fractionalDenominator % 2 == 0)
            {
                fractionalNumerator /= 2;
                fractionalDenominator /= 2;
            }

            // A value that rounds to nothing is written as an unsigned zero, so a small negative
            // length does not produce -0.
            if (feet == 0 && inchesWhole == 0 && fractionalNumerator == 0)
            {
                if (lengthUnit == LengthUnit.Foot)
                {
                    return "0'";
                }
                else
                {
                    return "0\"";
                }
            }

            // Build inch string in feet, inch [fraction] format
            StringBuilder returnValue = new StringBuilder();
            if (this.Millimeters < 0.0)
            {
                returnValue.Append("-");
            }

            if (feet > 0)
            {
                returnValue.Append(feet.ToString(formatProvider)).Append("'");
            }

            // With BeforeFractions the whole-inch number and its inch mark are written even when
            // the whole inches are 0. With AfterFractions the whole inches are skipped when they
            // are 0, and the mark goes after the fraction.
            if (inchesWhole > 0 || symbols.InchSymbolPlacement == InchSymbolPlacement.BeforeFractions)
            {
                if (feet > 0)
                {
                    returnValue.Append(symbols.SeparatorBetweenFeetAndInches);
                }

                returnValue.Append(inchesWhole.ToString(formatProvider));

                if (symbols.InchSymbolPlacement == InchSymbolPlacement.BeforeFractions || fractionalNumerator == 0)
                {
                    returnValue.Append("\"");
                }

                if (fractionalNumerator > 0)
                {
                    // When the mark follows the fraction and no separator is configured, a space
                    // keeps the whole inches and the numerator from running together.
                    if (symbols.InchSymbolPlacement == InchSymbolPlacement.AfterFractions && symbols.SeparatorBetweenInchesAndFractions.Length == 0)
                    {
                        returnValue.Append(" ");
                    }
                    else
                    {
                        returnValue.Append(symbols.SeparatorBetweenInchesAndFractions);
                    }
                }
            }
            else if (feet > 0 && fractionalNumerator > 0)
            {
                returnValue.Append(symbols.SeparatorBetweenFeetAndInches);
            }

            if (fractionalNumerator > 0)
            {
                returnValue.Append(fractionalNumerator.ToString(formatProvider)).Append("/").Append(fractionalDenominator.ToString(formatProvider));
                if (symbols.InchSymbolPlacement == InchSymbolPlacement.AfterFractions)
                {
                    returnValue.Append("\"");
                }
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// With both formats set, the absolute value is split into whole feet and the remaining
        /// inches. With only one format set, the whole value is formatted in that unit alone:
        /// 1689.1 mm with the inch format 0.00 gives 66.50 followed by an inch mark.
        /// </summary>
        private string ToMixedString(LengthUnit lengthUnit, IFormatProvider formatProvider, QuantityUnitSymbols symbols, string feetFormatString, string inchesFormatString)
        {
            StringBuilder returnValue = new StringBuilder();
            if (feetFormatString.Length > 0 && inchesFormatString.Length > 0)
            {
                double inches = Math.Abs(To(LengthUnit.Inch));
                
                double feet = Math.Truncate(inches / InchesInFoot);
                inches -= feet * InchesInFoot;
                // If the remaining inches would print as 12 under the inches format, they are
                // carried into one more foot. For example, 11.996 inches with 0.00 would show as
                // 12.00, so it becomes one more foot and 0 inches.
                if (inches.ToString(inchesFormatString, formatProvider) == InchesInFoot.ToString(inchesFormatString, formatProvider))
                {
                    feet += 1.0;
                    inches = 0.0;
                }

                // As in the fractional path, a zero result is written without a sign, with the
                // mark of the requested unit.
                if (feet == 0.0 && inches == 0.0)
                {
                    if (lengthUnit == LengthUnit.Foot)
                    {
                        returnValue.Append(feet.ToString(feetFormatString, formatProvider)).Append("'");
                    }
                    else
                    {
                        returnValue.Append(inches.ToString(inchesFormatString, formatProvider)).Append("\"");
                    }
                }
                else
                {
                    // Both parts are formatted from absolute values, so the sign comes from
                    // Millimeters and is written once at the front.
                    if (this.Millimeters < 0.0)
                    {
                        returnValue.Append("-");
                    }

                    if (feet > 0.0)
                    {
                        returnValue.Append(feet.ToString(feetFormatString, formatProvider)).Append("'");
                    }

                    if (feet > 0.0 && inches > 0.0)
                    {
                        returnValue.Append(symbols.SeparatorBetweenFeetAndInches);
                    }

                    if (inches > 0.0)
                    {
                        returnValue.Append(inches.ToString(inchesFormatString, formatProvider)).Append("\"");
                    }
                }
            }
            else if (feetFormatString.Length > 0)
            {
                returnValue.Append(this.To(LengthUnit.Foot).ToString(feetFormatString, formatProvider)).Append("'");
            }
            else if (inchesFormatString.Length > 0)
            {
                returnValue.Append(this.To(LengthUnit.Inch).ToString(inchesFormatString, formatProvider)).Append("\"");
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// Converts to lengthUnit and formats with the caller's numeric format. With
        /// QuantityUnitSymbols.NoSymbols only the number is returned; otherwise the separator and
        /// the unit's symbol follow. An unknown unit uses the millimeter symbol, matching To, which
        /// returns millimeters for it.
        /// </summary>
        private string ToDecimalString(LengthUnit lengthUnit, string format, IFormatProvider formatProvider, QuantityUnitSymbols symbols)
        {
            string valueString = this.To(lengthUnit).ToString(format, formatProvider);
            if (symbols != QuantityUnitSymbols.NoSymbols)
            {
                switch (lengthUnit)
                {
                    case LengthUnit.Millimeter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Millimeter;

                    case LengthUnit.Centimeter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Centimeter;

                    case LengthUnit.Meter:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Meter;

                    case LengthUnit.Inch:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Inch;

                    case LengthUnit.Foot:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Foot;

                    case LengthUnit.Yard:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Yard;

                    default:
                        return valueString + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Millimeter;
                }
            }

            return valueString;
        }
    }
}
