/*
 * Enumerates six length units, three metric and three imperial.
 */
namespace Tekla.BIM.Quantities {
	public enum LengthUnit {
		Millimeter,
		Centimeter,
		Meter,
		Inch,
		Foot,
		Yard,
	}
}
