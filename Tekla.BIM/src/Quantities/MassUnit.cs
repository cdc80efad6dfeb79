/*
 * Enumerates four mass units, two metric and two customary.
 */
namespace Tekla.BIM.Quantities {
	public enum MassUnit {
		Kilogram,
		Tonne,
		Pound,
		ShortTon,
	}
}
