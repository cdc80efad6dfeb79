/*
 * Adds a NumberStyles value, used by subclasses when parsing, and stores it under
 * "<name>.NumberStyle".
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tekla.BIM.Formatting
{
	public abstract class NumberFormatter<TNumber> : Formatter<TNumber>
	{
		public NumberFormatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider)
			: base( formatString, formatProvider )
		{
			NumberStyle = numberStyle;
		}

		public NumberStyles NumberStyle { get; private set; }

		internal static NumberStyles ReadNumberStyle(string name, IDictionary<string, string> settings, NumberStyles defaultValue)
		{
			return ReadEnum( name + ".NumberStyle", settings, defaultValue );
		}

		internal void WriteNumberStyle(string name, IDictionary<string, string> settings, NumberStyles defaultValue)
		{
			// Writes only when the style differs from defaultValue; the reader then falls back to
			// its own default, so callers pass the same value to both.
			if ( NumberStyle != defaultValue )
				settings[name + ".NumberStyle"] = NumberStyle.ToString();
		}
	}
}
