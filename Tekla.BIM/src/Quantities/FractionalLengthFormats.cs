/*
 * String constants for length format options: eight fractions from 1/1 to 1/128, each denominator
 * double the last, plus one pattern of whole feet with inches to two decimals.
 */
namespace Tekla.BIM.Quantities {
	public static class FractionalLengthFormats {
		public const string Fractional1 = "1/1";
		public const string Fractional2 = "1/2";
		public const string Fractional4 = "1/4";
		public const string Fractional8 = "1/8";
		public const string Fractional16 = "1/16";
		public const string Fractional32 = "1/32";
		public const string Fractional64 = "1/64";
		public const string Fractional128 = "1/128";
		public const string WholeFeetDecimalInches = "0'0.00\"";
	}
}
