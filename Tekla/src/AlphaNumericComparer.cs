namespace Tekla
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using Tekla.BIM.Toolkit;

	#endregion Using Directives

	/// <summary>
	/// Orders mixed values for sorting: nulls last, doubles by value, dates by time, text that
	/// starts with a number by that number, and other text case-insensitively.
	/// </summary>
	public class AlphaNumericComparer : Comparer<object>, IComparer<double>, IEqualityComparer<object>, IEqualityComparer<double>
	{
		public static readonly AlphaNumericComparer Default = new AlphaNumericComparer();

		#region Methods

		/// <summary>
		/// Numeric values that are near each other are considered equal
		/// </summary>
		/// <param name="x">First value to compare</param>
		/// <param name="y">Second value to compare</param>
		public int Compare(double x, double y)
		{
			// Values that Near treats as equal return 0 before any ordering is tried, so equality
			// here is approximate.
			if (!x.Near(y, 10))
			{
				return x.CompareTo(y);
			}
			return 0;
		}

		/// <summary>
		/// Compares values with nulls last, numbers by value, dates by time and everything else as case-insensitive text.
		/// </summary>
		/// <param name="x">First value to compare</param>
		/// <param name="y">Second value to compare</param>
		public override int Compare(object x, object y)
		{
			// A null sorts after every non-null value.
			if (x == null && y != null)
			{
				return 1;
			}

			if (x != null && y == null)
			{
				return -1;
			}

			if (x == null && y == null)
			{
				return 0;
			}

			if (x is double && y is double)
			{
				return this.Compare((double)x, (double)y);
			}

			if (x is DateTime && y is DateTime)
			{
				return ((DateTime)x).CompareTo((DateTime)y);
			}

			var strX = x as string;
			var strY = y as string;
			// If either side is not a string, both are turned into text, so 5.0 against "12" still
			// compares as 5 < 12.
			if (strX == null || strY == null)
			{
				strX = x.ToString();
				strY = y.ToString();
			}

			// Trailing text is allowed, so "10 mm" compares as 10 and sorts after "9 m" rather
			// than before it as plain text would.
			if (ColorExtensions.IsDouble(strX) && ColorExtensions.IsDouble(strY))
			{
				return this.Compare(strX.AsDouble(), strY.AsDouble());
			}

			return string.Compare(strX, strY, true, CultureInfo.InvariantCulture);
		}

		public bool Equals(object x, object y)
		{
			return this.Compare(x, y) == 0;
		}

		public int GetHashCode(object obj)
		{
			// Equality is case-insensitive, numeric-text aware and approximate, so only a constant
			// hash keeps equal values in the same bucket.
			return 0;
		}

		public bool Equals(double x, double y)
		{
			return x.Near(y, 10);
		}

		public int GetHashCode(double obj)
		{
			// Equality is approximate, so only a constant hash keeps near values in one bucket.
			return 0;
		}

		#endregion Methods
	}
}
