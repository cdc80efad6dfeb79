/*
 * Two interfaces: one tests a numeric quantity for NaN and the infinities, the other adds rounding
 * to a given precision in a given rounding mode.
 */
namespace Tekla.BIM.Quantities {
	public interface INumericQuantity {
		bool IsNaN();

		bool IsInfinity();

		bool IsPositiveInfinity();

		bool IsNegativeInfinity();
	}

	public interface INumericQuentity<TQuentity> : INumericQuantity {
		TQuentity Round(TQuentity precision, RoundingMode roundingMode);
	}
}
