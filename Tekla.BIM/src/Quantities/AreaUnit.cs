/*
 * Enumerates six area units, three metric and three imperial, for area quantities.
 */
namespace Tekla.BIM.Quantities {
	public enum AreaUnit {
		SquareMillimeter,
		SquareCentimeter,
		SquareMeter,
		SquareInch,
		SquareFoot,
		SquareYard,
	}
}
