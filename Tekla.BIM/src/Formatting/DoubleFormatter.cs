using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// Double formatter. Its settings keys start with "DoubleFormatter.". By default it parses with
	/// Float and AllowThousands, so "1,234.5" reads as 1234.5 in en-US.
	/// </summary>
	public sealed class DoubleFormatter : NumberFormatter<double>
	{
		/// <summary>
		/// Prefix of the number formatter setting keys.
		/// </summary>
		public static readonly string NamePrefix = "DoubleFormatter.";

		/// <summary>
		/// The default number formatter.
		/// </summary>
		public static readonly DoubleFormatter Default = new DoubleFormatter();

		/// <summary>
		/// Initializes a new instance of <see cref="DoubleFormatter"/> class.
		/// </summary>
		public DoubleFormatter()
			: this( NumberStyles.Float | NumberStyles.AllowThousands, null, null )
		{
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="DoubleFormatter"/> class with the specified number conversion style, output format string and format provider.
		/// </summary>
		/// <param name="numberStyle">One or more number conversion style to use.</param>
		/// <param name="formatString">Output format string.</param>
		/// <param name="formatProvider">Format provider to use.</param>
		public DoubleFormatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider)
			: base( numberStyle, formatString, formatProvider )
		{
		}

		/// <summary>
		/// Reads the number formatters from the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;
		/// {
		///		{ "DoubleFormatter.Double.NumberStyle", "Float, AllowThousands" },
		///		{ "DoubleFormatter.Double.FormatString", "#.000" },
		///		{ "DoubleFormatter.Double.FormatProvider", "en-US" }
		///	};
		/// 
		/// var formatters = DoubleFormatter.ReadSettings( settings );
		/// var number = formatters[ "Double" ];
		/// 
		/// value.ToString( number );
		/// </code>
		/// </example>
		/// <param name="settings">Dictionary containing the number formatter settings.</param>
		public static IDictionary<string, DoubleFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A missing or invalid NumberStyle falls back to Float, AllowThousands.
			var formatters = from name in ReadFormatterNames( NamePrefix, settings )
							 let prefixedName = NamePrefix + name
							 select new { name, formatter = new DoubleFormatter( ReadNumberStyle( prefixedName, settings, Default.NumberStyle ), ReadFormatString( prefixedName, settings ), ReadFormatProvider( prefixedName, settings ) ) };
			return formatters.ToDictionary( _ => _.name, _ => _.formatter );
		}

		/// <summary>
		/// Writes the number formatters to the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;();
		/// 
		/// var formatters = new Dictionary&lt;string, DoubleFormatter&gt;
		/// {
		///		{ "Double", new DoubleFormatter( NumberStyles.Float | NumberStyles.AllowThousands, "#.000", new CultureInfo( "en-US" ) ) }
		///	};
		/// 
		/// DoubleFormatter.WriteSettings( formatters, settings );
		/// </code>
		/// </example>
		/// <param name="formatters">Dictionary containing the number formatters.</param>
		/// <param name="settings">Dictionary to write the number formatter settings to.</param>
		public static void WriteSettings(IDictionary<string, DoubleFormatter> formatters, IDictionary<string, string> settings)
		{
			if ( formatters == null )
				throw new ArgumentNullException( "formatters" );

			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A formatter left entirely at its defaults writes no keys, so ReadSettings will not
			// find its name again.
			formatters.ForEach( ( name, formatter ) =>
			{
				var prefixedName = NamePrefix + name;
				formatter.WriteFormatString( prefixedName, settings );
				formatter.WriteFormatProvider( prefixedName, settings );
				formatter.WriteNumberStyle( prefixedName, settings, Default.NumberStyle );
			} );
		}

		/// <summary>
		/// Converts the number to the specified string format.
		/// </summary>
		/// <param name="value">The number to convert.</param>
		/// <returns>A string that represents the converted number.</returns>
		public override string ToString(double value)
		{
			// With a null FormatString, double.ToString uses the general "G" format.
			return value.ToString( FormatString, FormatProvider );
		}

		/// <summary>
		/// Tries to convert the specified string to a number.
		/// </summary>
		/// <param name="text">A string containing a converted number.</param>
		/// <param name="value">When this method returns, contains the converted number if the conversion succeeded, or an undefined value if the conversion failed.</param>
		/// <returns>True if text is converted successfully, false otherwise.</returns>
		public override bool TryParse(string text, out double value)
		{
			// Null text is treated as empty, so the method returns false and value is 0.
			return double.TryParse( text ?? string.Empty, NumberStyle, FormatProvider, out value );
		}
	}
}
