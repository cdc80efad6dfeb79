/*
 * Defines the fixed set of length units offered in the settings. Each entry has a key, a localized
 * display name read once at class initialization, the library LengthUnit, a default format and the
 * allowed formats. Most entries use decimal formats. The ft-in entry uses the Foot unit with
 * fraction formats, so two entries share a Unit value and can only be told apart by Key or
 * formats.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Tekla.BIM.Quantities;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
    public static class LengthUnits
    {
        /// <summary>
        /// Whole millimetres by default. Finer units get more decimals, up to three for metres.
        /// </summary>
        public static readonly QuantityUnit<LengthUnit> Millimeter = new QuantityUnit<LengthUnit> { Key = "mm", Name = Application.Current.FindStringResource("LengthUnits.Millimeter"), Unit = LengthUnit.Millimeter, DefaultFormat = QuantityUnitFormat.Decimals0, Formats = QuantityUnitFormat.Decimals };
        public static readonly QuantityUnit<LengthUnit> Centimeter = new QuantityUnit<LengthUnit> { Key = "cm", Name = Application.Current.FindStringResource("LengthUnits.Centimeter"), Unit = LengthUnit.Centimeter, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
        public static readonly QuantityUnit<LengthUnit> Meter = new QuantityUnit<LengthUnit> { Key = "m", Name = Application.Current.FindStringResource("LengthUnits.Meter"), Unit = LengthUnit.Meter, DefaultFormat = QuantityUnitFormat.Decimals3, Formats = QuantityUnitFormat.Decimals };
        public static readonly QuantityUnit<LengthUnit> Inch = new QuantityUnit<LengthUnit> { Key = "in", Name = Application.Current.FindStringResource("LengthUnits.Inch"), Unit = LengthUnit.Inch, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
        public static readonly QuantityUnit<LengthUnit> Foot = new QuantityUnit<LengthUnit> { Key = "ft", Name = Application.Current.FindStringResource("LengthUnits.Foot"), Unit = LengthUnit.Foot, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
        public static readonly QuantityUnit<LengthUnit> Yard = new QuantityUnit<LengthUnit> { Key = "yd", Name = Application.Current.FindStringResource("LengthUnits.Yard"), Unit = LengthUnit.Yard, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
        /// <summary>
        /// Has the same Unit as Foot. Only the key, the name and the fraction formats, defaulting
        /// to quarters, make this a separate choice.
        /// </summary>
        public static readonly QuantityUnit<LengthUnit> FtIn = new QuantityUnit<LengthUnit> { Key = "ft-in", Name = Application.Current.FindStringResource("LengthUnits.FtIn"), Unit = LengthUnit.Foot, DefaultFormat = QuantityUnitFormat.Fractions4, Formats = QuantityUnitFormat.Fractions };

        /// <summary>
        /// Seven entries, of which Foot and FtIn share LengthUnit.Foot.
        /// </summary>
        public static readonly ReadOnlyCollection<QuantityUnit<LengthUnit>> All = new[] 
        {
            Millimeter,
            Centimeter,
            Meter,
            Inch,
            Foot,
            Yard,
            FtIn
        }.AsReadOnly();
    }
}
