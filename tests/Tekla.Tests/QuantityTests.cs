/*
 * Checks parsing and formatting of Length, which is held in millimetres: feet-inch-fraction text,
 * unit symbols, culture-specific decimals, and formatter settings stored in a string dictionary.
 */
using System.Collections.Generic;
using System.Globalization;
using Tekla.BIM.Formatting;
using Tekla.BIM.Quantities;
using Xunit;

namespace Tekla.Tests
{
    public class QuantityTests
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Worked example: 5' 3 1/2" is 63.5 inches, and 63.5 × 25.4 gives 1612.9 mm; a bare
        /// fraction such as 1/2 is read as inches (12.7 mm), while a bare 7 takes the default unit,
        /// millimetres.
        /// </summary>
        [Theory]
        [InlineData("5' 3 1/2\"", 1612.9)]
        [InlineData("12\"", 304.8)]
        [InlineData("1/2", 12.7)]
        [InlineData("-2'", -609.6)]
        [InlineData("1.5 m", 1500)]
        [InlineData("3 cm", 30)]
        [InlineData("7", 7)]
        public void LengthParsesFeetInchFractionsAndUnitSymbols(string text, double millimeters)
        {
            Assert.True(Length.TryParse(text, out var length, LengthUnit.Millimeter, Invariant));
            Assert.Equal(millimeters, length.Millimeters, 6);
        }

        [Fact]
        public void LengthParsingRejectsTextWithoutANumber()
        {
            Assert.False(Length.TryParse("abc", out _, LengthUnit.Millimeter, Invariant));
            // Empty text is accepted and gives NaN rather than failing, unlike text that holds no
            // number.
            Assert.True(Length.TryParse("", out var empty));
            Assert.True(empty.IsNaN());
        }

        [Fact]
        public void FractionalFormatRoundsToTheDenominatorAndPlacesTheInchMark()
        {
            var length = new Length(1612.9);
            var after = new QuantityUnitSymbols { InchSymbolPlacement = InchSymbolPlacement.AfterFractions };
            var before = new QuantityUnitSymbols { InchSymbolPlacement = InchSymbolPlacement.BeforeFractions };

            // 1612.9 mm is 5 feet 3.5 inches; the placement setting decides whether the inch mark
            // follows the fraction or sits between the inches and the fraction.
            Assert.Equal("5'3 1/2\"", length.ToString(LengthUnit.Foot, FractionalLengthFormats.Fractional16, Invariant, after));
            Assert.Equal("5'3\"1/2", length.ToString(LengthUnit.Foot, FractionalLengthFormats.Fractional16, Invariant, before));
            Assert.Equal("63 1/2\"", length.ToString(LengthUnit.Inch, FractionalLengthFormats.Fractional2, Invariant, after));
            // 0.1 mm is far below 1/16 inch (1.5875 mm), so it rounds to zero feet.
            Assert.Equal("0'", new Length(0.1).ToString(LengthUnit.Foot, FractionalLengthFormats.Fractional16, Invariant, after));
        }

        [Fact]
        public void FractionalTextReadsBackToTheSameLength()
        {
            var symbols = new QuantityUnitSymbols();
            var text = new Length(1612.9).ToString(LengthUnit.Foot, FractionalLengthFormats.Fractional16, Invariant, symbols);

            Assert.True(Length.TryParse(text, out var back, LengthUnit.Millimeter, Invariant, symbols));
            Assert.Equal(1612.9, back.Millimeters, 6);
        }

        [Fact]
        public void DecimalFormatUsesTheUnitAndCulture()
        {
            var length = new Length(1234.5);
            Assert.Equal("1.2345 m", length.ToString(LengthUnit.Meter, "0.0000", Invariant));
            // The Finnish culture uses a comma as decimal separator, while the unit symbol stays
            // the same.
            Assert.Equal("1,2345 m", length.ToString(LengthUnit.Meter, "0.0000", new CultureInfo("fi-FI")));
        }

        [Fact]
        public void FormatterSettingsRoundTrip()
        {
            var settings = new Dictionary<string, string>();
            // Formatters are written by name into the dictionary and read back, so the "Report"
            // formatter must keep its unit and fractional format.
            LengthFormatter.WriteSettings(new Dictionary<string, LengthFormatter>
            {
                ["Report"] = new LengthFormatter(LengthUnit.Foot, FractionalLengthFormats.Fractional8, Invariant, null)
            }, settings);

            var formatter = LengthFormatter.ReadSettings(settings)["Report"];

            Assert.Equal(LengthUnit.Foot, formatter.Unit);
            // Length.Foot formats as 1'0", and "2'" parses to 2 × 304.8 = 609.6 mm.
            Assert.Equal("1'0\"", formatter.ToString(Length.Foot));
            Assert.True(formatter.TryParse("2'", out var parsed));
            Assert.Equal(609.6, parsed.Millimeters, 6);
        }
    }
}
