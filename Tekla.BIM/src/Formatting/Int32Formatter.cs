using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// Int32 formatter. Its settings keys start with "Int32Formatter.", and it parses with
	/// NumberStyles.Integer by default.
	/// </summary>
	public sealed class Int32Formatter : NumberFormatter<int>
	{
		/// <summary>
		/// Prefix of the number formatter setting keys.
		/// </summary>
		public static readonly string NamePrefix = "Int32Formatter.";

		/// <summary>
		/// The default number formatter.
		/// </summary>
		public static readonly Int32Formatter Default = new Int32Formatter();

		/// <summary>
		/// Initializes a new instance of <see cref="Int32Formatter"/> class.
		/// </summary>
		public Int32Formatter()
			: this( NumberStyles.Integer, null, null )
		{
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="Int32Formatter"/> class with the specified number conversion style, output format string and format provider.
		/// </summary>
		/// <param name="numberStyle">One or more number conversion style to use.</param>
		/// <param name="formatString">Output format string.</param>
		/// <param name="formatProvider">Format provider to use.</param>
		public Int32Formatter(NumberStyles numberStyle, string formatString, IFormatProvider formatProvider)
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
		///		{ "Int32Formatter.Int.NumberStyle", "Integer" },
		///		{ "Int32Formatter.Int.FormatString", "0.0" },
		///		{ "Int32Formatter.Int.FormatProvider", "en-US" }
		///	};
		/// 
		/// var formatters = Int32Formatter.ReadSettings( settings );
		/// var integer = formatters[ "Int" ];
		/// 
		/// value.ToString( integer );
		/// </code>
		/// </example>
		/// <param name="settings">Dictionary containing the number formatter settings.</param>
		public static IDictionary<string, Int32Formatter> ReadSettings(IDictionary<string, string> settings)
		{
			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A missing or invalid NumberStyle falls back to Integer.
			var formatters = from name in ReadFormatterNames( NamePrefix, settings )
							 let prefixedName = NamePrefix + name
							 select new { name, formatter = new Int32Formatter( ReadNumberStyle( prefixedName, settings, Default.NumberStyle ), ReadFormatString( prefixedName, settings ), ReadFormatProvider( prefixedName, settings ) ) };
			return formatters.ToDictionary( _ => _.name, _ => _.formatter );
		}

		/// <summary>
		/// Writes the number formatters to the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;();
		/// 
		/// var formatters = new Dictionary&lt;string, Int32Formatter&gt;
		/// {
		///		{ "Int", new Int32Formatter( NumberStyles.Integer, "0.0", new CultureInfo( "en-US" ) ) }
		///	};
		/// 
		/// Int32Formatter.WriteSettings( formatters, settings );
		/// </code>
		/// </example>
		/// <param name="formatters">Dictionary containing the number formatters.</param>
		/// <param name="settings">Dictionary to write the number formatter settings to.</param>
		public static void WriteSettings(IDictionary<string, Int32Formatter> formatters, IDictionary<string, string> settings)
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
		public override string ToString(int value)
		{
			// A format such as "0.0" prints 5 as "5.0". Integer style cannot parse that text back
			// because it has no AllowDecimalPoint.
			return value.ToString( FormatString, FormatProvider );
		}

		/// <summary>
		/// Tries to convert the specified string to a number.
		/// </summary>
		/// <param name="text">A string containing a converted number.</param>
		/// <param name="value">When this method returns, contains the converted number if the conversion succeeded, or an undefined value if the conversion failed.</param>
		/// <returns>True if text is converted successfully, false otherwise.</returns>
		public override bool TryParse(string text, out int value)
		{
			// Values outside the Int32 range, and null or empty text, return false instead of
			// throwing.
			return int.TryParse( text ?? string.Empty, NumberStyle, FormatProvider, out value );
		}
	}
}
