/*
 * Adds the typed pair each concrete formatter implements: ToString renders a value, TryParse reads
 * it back.
 */
using System;

namespace Tekla.BIM.Formatting
{
	public abstract class Formatter<T> : Formatter
	{
		public abstract string ToString(T value);

		public abstract bool TryParse(string text, out T value);

		public Formatter(string formatString, IFormatProvider formatProvider) : base(formatString, formatProvider)
		{
		}
	}
}
