/*
 * Defines the closed set of display formats and a generic record tying a unit to its formats. The
 * private constructor means only the static instances declared here exist, grouped into a Decimals
 * list and a Fractions list. QuantityUnit has internal setters, so only code in this assembly,
 * such as the unit tables, fills it in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tekla.BIM.Quantities;

namespace Tekla.Reviewer.ViewModel.Settings
{
	public sealed class QuantityUnitFormat
	{
		private QuantityUnitFormat()
      {
      }
      
      public String Name { get; private set; }
      public String FormatString { get; private set; }

      /// <summary>
      /// Name is the step shown to the user, and FormatString is the .NET custom numeric pattern.
      /// Decimals2, for example, pairs "0.01" with "0.00".
      /// </summary>
      public static readonly QuantityUnitFormat Decimals0 = new QuantityUnitFormat { Name = "0", FormatString = "0" };
      public static readonly QuantityUnitFormat Decimals1 = new QuantityUnitFormat { Name = "0.1", FormatString = "0.0" };
      public static readonly QuantityUnitFormat Decimals2 = new QuantityUnitFormat { Name = "0.01", FormatString = "0.00" };
      public static readonly QuantityUnitFormat Decimals3 = new QuantityUnitFormat { Name = "0.001", FormatString = "0.000" };

      public static readonly ReadOnlyCollection<QuantityUnitFormat> Decimals = new[]
      {
         Decimals0, Decimals1, Decimals2, Decimals3
      }.AsReadOnly();

      /// <summary>
      /// For fractions, FormatString repeats the denominator text such as "1/4". This is not a .NET
      /// numeric pattern, and it is passed on as is to the quantity formatting.
      /// </summary>
      public static readonly QuantityUnitFormat Fractions2 = new QuantityUnitFormat { Name = "1/2", FormatString = "1/2" };
      public static readonly QuantityUnitFormat Fractions4 = new QuantityUnitFormat { Name = "1/4", FormatString = "1/4" };
      public static readonly QuantityUnitFormat Fractions8 = new QuantityUnitFormat { Name = "1/8", FormatString = "1/8" };
      public static readonly QuantityUnitFormat Fractions16 = new QuantityUnitFormat { Name = "1/16", FormatString = "1/16" };
      public static readonly QuantityUnitFormat Fractions32 = new QuantityUnitFormat { Name = "1/32", FormatString = "1/32" };
      public static readonly QuantityUnitFormat Fractions64 = new QuantityUnitFormat { Name = "1/64", FormatString = "1/64" };

      public static readonly ReadOnlyCollection<QuantityUnitFormat> Fractions = new[]
      {
         Fractions2, Fractions4, Fractions8, Fractions16, Fractions32, Fractions64
      }.AsReadOnly();
	}

   /// <summary>
   /// Pairs a unit value with its key, display name, default format and allowed formats. The unit
   /// tables set all five fields.
   /// </summary>
   public sealed class QuantityUnit<TUnit>
   {
      public String Key { get; internal set; }
	   public String Name { get; internal set; }
      public TUnit Unit { get; internal set; }
      public QuantityUnitFormat DefaultFormat { get; internal set; }
      public IEnumerable<QuantityUnitFormat> Formats { get; internal set; }
   }
}
