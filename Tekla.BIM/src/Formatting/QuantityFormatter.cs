/*
 * Adds a unit and a set of unit symbols to the shared formatter state, for quantity types such as
 * area and mass. The unit is stored as its enum name under "<name>.Unit" and the symbols as one
 * '|'-separated string under "<name>.Symbols", whose field order WriteSymbols and ReadSymbols must
 * keep identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Quantities;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// TQuantityUnit is limited to structs because ReadEnum, which parses the unit, requires one.
	/// </summary>
	public abstract class QuantityFormatter<TQuantity, TQuantityUnit> : Formatter<TQuantity> where TQuantityUnit : struct
	{
		public QuantityFormatter(TQuantityUnit unit, string formatString, IFormatProvider formatProvider, QuantityUnitSymbols symbols)
			: base( formatString, formatProvider )
		{
			Unit = unit;
			Symbols = symbols;
		}

		/// <summary>
		/// Gets the unit to use.
		/// </summary>
		public TQuantityUnit Unit { get; private set; }

		/// <summary>
		/// Gets the unit symbols to use.
		/// </summary>
		public QuantityUnitSymbols Symbols { get; private set; }

		internal static TQuantityUnit ReadUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			return ReadEnum( name + ".Unit", settings, defaultValue );
		}

		internal static QuantityUnitSymbols ReadSymbols(string name, IDictionary<string, string> settings)
		{
			string symbolsString;

			// Three outcomes: no key gives null, an empty string gives the NoSymbols instance, and
			// anything else is split into fields.
			if ( settings.TryGetValue( name + ".Symbols", out symbolsString ) )
			{
				if ( symbolsString == string.Empty )
					return QuantityUnitSymbols.NoSymbols;

				var index = 0;
				// The first 28 fields are required in this fixed order, from the number-to-unit
				// separator through ShortTon; a shorter string makes the array indexing throw
				// IndexOutOfRangeException.
				var symbolArray = symbolsString.Split( new [] { '|' } );
				var symbols = new QuantityUnitSymbols();
				symbols.SeparatorBetweenNumberAndUnitSymbol = symbolArray[index++];
				symbols.Infinity = symbolArray[index++];
				symbols.PositiveInfinity = symbolArray[index++];
				symbols.NegativeInfinity = symbolArray[index++];
				symbols.Millimeter = symbolArray[index++];
				symbols.Centimeter = symbolArray[index++];
				symbols.Meter = symbolArray[index++];
				symbols.Inch = symbolArray[index++];
				symbols.Foot = symbolArray[index++];
				symbols.Yard = symbolArray[index++];
				symbols.SquareMillimeter = symbolArray[index++];
				symbols.SquareCentimeter = symbolArray[index++];
				symbols.SquareMeter = symbolArray[index++];
				symbols.SquareInch = symbolArray[index++];
				symbols.SquareFoot = symbolArray[index++];
				symbols.SquareYard = symbolArray[index++];
				symbols.CubicMillimeter = symbolArray[index++];
				symbols.CubicCentimeter = symbolArray[index++];
				symbols.CubicMeter = symbolArray[index++];
				symbols.CubicInch = symbolArray[index++];
				symbols.CubicFoot = symbolArray[index++];
				symbols.CubicYard = symbolArray[index++];
				symbols.Liter = symbolArray[index++];
				symbols.Gallon = symbolArray[index++];
				symbols.Kilogram = symbolArray[index++];
				symbols.Tonne = symbolArray[index++];
				symbols.Pound = symbolArray[index++];
				symbols.ShortTon = symbolArray[index++];

				// Fields 29 to 31 are optional: each is read only if the array still has it, and
				// fields beyond 31 are ignored.
				if ( symbolArray.Length > index )
					symbols.SeparatorBetweenFeetAndInches = symbolArray[index++];

				if ( symbolArray.Length > index )
					symbols.SeparatorBetweenInchesAndFractions = symbolArray[index++];

				if ( symbolArray.Length > index )
				{
					InchSymbolPlacement inchSymbolPlacement;
					// An unparsable placement name leaves the value the new instance already
					// holds.
					if ( Enum.TryParse( symbolArray[index++], out inchSymbolPlacement ) )
						symbols.InchSymbolPlacement = inchSymbolPlacement;
				}

				return symbols;
			}

			return null;
		}

		internal void WriteUnit(string name, IDictionary<string, string> settings, TQuantityUnit defaultValue)
		{
			// Equals is used because != is not defined for a generic struct parameter; a unit
			// equal to the default is omitted, so ReadUnit returns that default.
			if ( !Unit.Equals( defaultValue ) )
				settings[name + ".Unit"] = Unit.ToString();
		}

		internal void WriteSymbols(string name, IDictionary<string, string> settings)
		{
			if ( Symbols != null )
			{
				// The NoSymbols instance is written as an empty string, which ReadSymbols maps
				// back to it; null symbols write nothing.
				if ( Symbols == QuantityUnitSymbols.NoSymbols )
				{
					settings[name + ".Symbols"] = string.Empty;
				}
				else
				{
					// Same 31-field order ReadSymbols expects; string.Join writes a null entry as
					// an empty field, which reads back as an empty string.
					string[] symbolArray =
					{
						Symbols.SeparatorBetweenNumberAndUnitSymbol,
						Symbols.Infinity,
						Symbols.PositiveInfinity,
						Symbols.NegativeInfinity,
						Symbols.Millimeter,
						Symbols.Centimeter,
						Symbols.Meter,
						Symbols.Inch,
						Symbols.Foot,
						Symbols.Yard,
						Symbols.SquareMillimeter,
						Symbols.SquareCentimeter,
						Symbols.SquareMeter,
						Symbols.SquareInch,
						Symbols.SquareFoot,
						Symbols.SquareYard,
						Symbols.CubicMillimeter,
						Symbols.CubicCentimeter,
						Symbols.CubicMeter,
						Symbols.CubicInch,
						Symbols.CubicFoot,
						Symbols.CubicYard,
						Symbols.Liter,
						Symbols.Gallon,
						Symbols.Kilogram,
						Symbols.Tonne,
						Symbols.Pound,
						Symbols.ShortTon,
						Symbols.SeparatorBetweenFeetAndInches,
						Symbols.SeparatorBetweenInchesAndFractions,
						Symbols.InchSymbolPlacement.ToString()
					};

					settings[name + ".Symbols"] = string.Join( "|", symbolArray );
				}
			}
		}
	}
}
