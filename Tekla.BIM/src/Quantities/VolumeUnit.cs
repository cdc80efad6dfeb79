/*
 * Enumerates eight volume units: cubic metric and imperial ones, plus liter and gallon.
 */
namespace Tekla.BIM.Quantities {
	public enum VolumeUnit {
		CubicMillimeter,
		CubicCentimeter,
		CubicMeter,
		CubicInch,
		CubicFoot,
		CubicYard,
		Liter,
		Gallon,
	}
}
