/*
 * Defines the fixed set of volume units offered in the settings. Each entry has a key, a localized
 * name read once at class initialization, the library VolumeUnit, a default format and the
 * Decimals list. All keeps the six entries in a fixed order, metric before imperial.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Tekla.BIM.Quantities;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
	public static class VolumeUnits
	{
      /// <summary>
      /// Cubic millimetres default to whole numbers. Every other volume unit, cubic metres
      /// included, defaults to one decimal, unlike square metres, which default to two.
      /// </summary>
      public static readonly QuantityUnit<VolumeUnit> CubicMillimeter = new QuantityUnit<VolumeUnit> { Key = "mm3", Name = Application.Current.FindStringResource("VolumeUnits.CubicMillimeter"), Unit = VolumeUnit.CubicMillimeter, DefaultFormat = QuantityUnitFormat.Decimals0, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<VolumeUnit> CubicCentimeter = new QuantityUnit<VolumeUnit> { Key = "cm3", Name = Application.Current.FindStringResource("VolumeUnits.CubicCentimeter"), Unit = VolumeUnit.CubicCentimeter, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<VolumeUnit> CubicMeter = new QuantityUnit<VolumeUnit> { Key = "m3", Name = Application.Current.FindStringResource("VolumeUnits.CubicMeter"), Unit = VolumeUnit.CubicMeter, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<VolumeUnit> CubicInch = new QuantityUnit<VolumeUnit> { Key = "in3", Name = Application.Current.FindStringResource("VolumeUnits.CubicInch"), Unit = VolumeUnit.CubicInch, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<VolumeUnit> CubicFoot = new QuantityUnit<VolumeUnit> { Key = "ft3", Name = Application.Current.FindStringResource("VolumeUnits.CubicFoot"), Unit = VolumeUnit.CubicFoot, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<VolumeUnit> CubicYard = new QuantityUnit<VolumeUnit> { Key = "yd3", Name = Application.Current.FindStringResource("VolumeUnits.CubicYard"), Unit = VolumeUnit.CubicYard, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      /// <summary>
      /// The order matches the area table, so the same position in each list holds the matching
      /// metric or imperial unit.
      /// </summary>
      public static readonly ReadOnlyCollection<QuantityUnit<VolumeUnit>> All = new[]
      {
         CubicMillimeter,
         CubicCentimeter,
         CubicMeter,
         CubicInch,
         CubicFoot,
         CubicYard
      }.AsReadOnly();
	}
}
