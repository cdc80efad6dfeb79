/*
 * Lets a quantity render itself as text in a chosen unit, format, culture and symbol set.
 */
namespace Tekla.BIM.Quantities {
	using System;

	public interface IFormattableQuantity<TQuantityUnit> {
		string ToString(TQuantityUnit quantityUnit, string format, IFormatProvider formatProvider, QuantityUnitSymbols symbols);
	}
}
