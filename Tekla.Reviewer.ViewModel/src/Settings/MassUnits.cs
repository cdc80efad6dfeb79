/*
 * Defines the fixed set of mass units offered in the settings, each with a key, a localized name
 * read once at class initialization, the library MassUnit, a default decimal format and the
 * Decimals list. All keeps four entries in a fixed order.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Tekla.BIM.Quantities;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
	public static class MassUnits
	{
      /// <summary>
      /// Kilograms default to whole numbers, while tonnes and short tons default to three decimals.
      /// </summary>
      public static readonly QuantityUnit<MassUnit> Kilogram = new QuantityUnit<MassUnit> { Key = "kg", Name = Application.Current.FindStringResource("MassUnits.Kilogram"), Unit = MassUnit.Kilogram, DefaultFormat = QuantityUnitFormat.Decimals0, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<MassUnit> Tonne = new QuantityUnit<MassUnit> { Key = "t", Name = Application.Current.FindStringResource("MassUnits.Tonne"), Unit = MassUnit.Tonne, DefaultFormat = QuantityUnitFormat.Decimals3, Formats = QuantityUnitFormat.Decimals };
      public static readonly QuantityUnit<MassUnit> Pound = new QuantityUnit<MassUnit> { Key = "lb", Name = Application.Current.FindStringResource("MassUnits.Pound"), Unit = MassUnit.Pound, DefaultFormat = QuantityUnitFormat.Decimals1, Formats = QuantityUnitFormat.Decimals };
      /// <summary>
      /// This key contains a space, unlike every other unit key in these tables.
      /// </summary>
      public static readonly QuantityUnit<MassUnit> ShortTon = new QuantityUnit<MassUnit> { Key = "sh tn", Name = Application.Current.FindStringResource("MassUnits.ShortTon"), Unit = MassUnit.ShortTon, DefaultFormat = QuantityUnitFormat.Decimals3, Formats = QuantityUnitFormat.Decimals };
      public static readonly ReadOnlyCollection<QuantityUnit<MassUnit>> All = new[]
      {
         Kilogram,
         Tonne,
         Pound,
         ShortTon
      }.AsReadOnly();
	}
}
