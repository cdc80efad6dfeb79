/*
 * Holds the mutable strings that Mass and Volume use to print and recognize unit suffixes, the
 * separator between number and unit, and the infinity tokens. The constructor fills in abbreviated
 * defaults, and callers may change any property before passing an instance in.
 */
using System;

namespace Tekla.BIM.Quantities
{
    public sealed class QuantityUnitSymbols
    {
        /// <summary>
        /// A marker instance: the ToString methods test for this exact reference to omit unit
        /// suffixes. It is shared and mutable, so changing its properties affects every caller that
        /// uses it.
        /// </summary>
        public static readonly QuantityUnitSymbols NoSymbols = new QuantityUnitSymbols();

        public QuantityUnitSymbols()
        {
            // Parsing ignores this separator; the parsers' regex skips any whitespace between
            // number and symbol.
            SeparatorBetweenNumberAndUnitSymbol = " ";
            SeparatorBetweenFeetAndInches = String.Empty;
            SeparatorBetweenInchesAndFractions = String.Empty;
            // Infinity and PositiveInfinity both parse as positive infinity, while ToString writes
            // only Infinity.
            Infinity = "INF";
            PositiveInfinity = "+INF";
            NegativeInfinity = "-INF";

            Millimeter = "mm";
            Centimeter = "cm";
            Meter = "m";
            Inch = "in";
            Foot = "ft";
            Yard = "yd";

            SquareMillimeter = "mm2";
            SquareCentimeter = "cm2";
            SquareMeter = "m2";
            SquareInch = "in2";
            SquareFoot = "ft2";
            SquareYard = "yd2";

            CubicMillimeter = "mm3";
            CubicCentimeter = "cm3";
            CubicMeter = "m3";
            CubicInch = "in3";
            CubicFoot = "ft3";
            CubicYard = "yd3";

            Liter = "l";
            Gallon = "gal";

            Kilogram = "kg";
            Tonne = "t";
            Pound = "lb";
            // The inner space survives parsing because the parsers capture all text after the
            // number.
            ShortTon = "sh tn";
        }

        public String SeparatorBetweenNumberAndUnitSymbol { get; set; }

        public String SeparatorBetweenFeetAndInches { get; set; }

        public String SeparatorBetweenInchesAndFractions { get; set; }

        /// <summary>
        /// Not set by the constructor, so it keeps its enum's default value.
        /// </summary>
        public InchSymbolPlacement InchSymbolPlacement { get; set; }

        public String Infinity { get; set; }

        public String PositiveInfinity { get; set; }

        public String NegativeInfinity { get; set; }

        public String Millimeter { get; set; }

        public String Centimeter { get; set; }

        public String Meter { get; set; }

        public String Inch { get; set; }

        public String Foot { get; set; }

        public String Yard { get; set; }

        public String SquareMillimeter { get; set; }

        public String SquareCentimeter { get; set; }

        public String SquareMeter { get; set; }

        public String SquareInch { get; set; }

        public String SquareFoot { get; set; }

        public String SquareYard { get; set; }

        public String CubicMillimeter { get; set; }

        public String CubicCentimeter { get; set; }

        public String CubicMeter { get; set; }

        public String CubicInch { get; set; }

        public String CubicFoot { get; set; }

        public String CubicYard { get; set; }

        public String Liter { get; set; }

        public String Gallon { get; set; }

        public String Kilogram { get; set; }

        public String Tonne { get; set; }

        public String Pound { get; set; }

        public String ShortTon { get; set; }
    }
}
