/*
 * Defines the three fixed unit sets, each naming the units for length, area, volume and mass
 * together with a localized display name. The private constructor means these static instances are
 * the only ones, and All lists them in a fixed order. The names are fetched from application
 * resources once, when the class is first initialized.
 */
namespace Tekla.Reviewer.ViewModel.Settings
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Automation;
    using Tekla;
    using Tekla.Reviewer.Resources;
    using Tekla.BIM.Quantities;

    public sealed class QuantityUnitSystem
    {
        /// <summary>
        /// Metric set: millimetres for length, square and cubic metres, tonnes for mass.
        /// </summary>
        public static readonly QuantityUnitSystem European = new QuantityUnitSystem
        {
            Name = Application.Current.FindStringResource("QuantityUnitSystem.European"),
            Length = LengthUnits.Millimeter,
            Area = AreaUnits.SquareMeter,
            Volume = VolumeUnits.CubicMeter,
            Mass = MassUnits.Tonne,
        };

        public static readonly QuantityUnitSystem UsImperialDecimal = new QuantityUnitSystem
        {
            Name = Application.Current.FindStringResource("QuantityUnitSystem.UsImperialDecimal"),
            Length = LengthUnits.Foot,
            Area = AreaUnits.SquareFoot,
            Volume = VolumeUnits.CubicYard,
            Mass = MassUnits.Pound,
        };

        /// <summary>
        /// Same as UsImperialDecimal except that lengths use the feet-and-inches unit.
        /// </summary>
        public static readonly QuantityUnitSystem UsImperialFractional = new QuantityUnitSystem
        {
            Name = Application.Current.FindStringResource("QuantityUnitSystem.UsImperialFractional"),
            Length = LengthUnits.FtIn,
            Area = AreaUnits.SquareFoot,
            Volume = VolumeUnits.CubicYard,
            Mass = MassUnits.Pound,
        };

        /// <summary>
        /// Static fields initialize in textual order, so the three instances exist before this
        /// array is built; moving All above them would fill it with nulls.
        /// </summary>
        public static readonly ReadOnlyCollection<QuantityUnitSystem> All = new[]
        {
            QuantityUnitSystem.European,
            QuantityUnitSystem.UsImperialDecimal,
            QuantityUnitSystem.UsImperialFractional
        }.AsReadOnly();

        private QuantityUnitSystem()
        {
        }

        /// <summary>
        /// Private setters can be used only by the object initializers in this class.
        /// </summary>
        public string Name { get; private set; }
        public QuantityUnit<LengthUnit> Length { get; private set; }
        public QuantityUnit<AreaUnit> Area { get; private set; }
        public QuantityUnit<VolumeUnit> Volume { get; private set; }
        public QuantityUnit<MassUnit> Mass { get; private set; }
    }
}
