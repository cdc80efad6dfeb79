/*
 * Defines the fixed set of area units offered in the settings. Each entry pairs a short key, a
 * display name looked up in the application's string resources, the library's AreaUnit value, a
 * default decimal format and the allowed decimal formats. Names are read once, when the class is
 * first initialized, so later resource changes are not picked up. All lists the six entries in a
 * fixed order.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Tekla.BIM.Quantities;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
	public static class AreaUnits
	{
      /// <summary>
      /// Every area unit offers the same Decimals list. Only the default differs: 0 decimals for
      /// mm², 2 for m², and 1 for the other four units.
      /// </summary>
      public static readonly QuantityUnit<AreaUnit> SquareMillimeter = new QuantityUnit<AreaUnit>{ Key = "mm2", Name = Application.Current.FindStringResource("AreaUnits.SquareMillimeter"), Unit = AreaUnit.SquareMillimeter, DefaultFormat = QuantityUnitFormat.Decimals0, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<AreaUnit> SquareCentimeter = new QuantityUnit<AreaUnit> { Key = "cm2", Name = Application.Current.FindStringResource("AreaUnits.SquareCentimeter"), Unit = AreaUnit.SquareCentimeter, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<AreaUnit> SquareMeter = new QuantityUnit<AreaUnit> { Key = "m2", Name = Application.Current.FindStringResource("AreaUnits.SquareMeter"), Unit = AreaUnit.SquareMeter, DefaultFormat = QuantityUnitFormat.Decimals2, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<AreaUnit> SquareInch = new QuantityUnit<AreaUnit> { Key = "in2", Name = Application.Current.FindStringResource("AreaUnits.SquareInch"), Unit = AreaUnit.SquareInch, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<AreaUnit> SquareFoot = new QuantityUnit<AreaUnit> { Key = "ft2", Name = Application.Current.FindStringResource("AreaUnits.SquareFoot"), Unit = AreaUnit.SquareFoot, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<AreaUnit> SquareYard = new QuantityUnit<AreaUnit> { Key = "yd2", Name = Application.Current.FindStringResource("AreaUnits.SquareYard"), Unit = AreaUnit.SquareYard, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      /// <summary>
      /// Metric units come first, smallest to largest, then imperial ones. This order is fixed
      /// here.
      /// </summary>
      public static readonly ReadOnlyCollection<QuantityUnit<AreaUnit>> All = new[]
      {
         SquareMillimeter,
         SquareCentimeter,
         SquareMeter,
         SquareInch,
         SquareFoot,
         SquareYard
      }.AsReadOnly();
	}
}
