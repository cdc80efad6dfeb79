using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// DateTime formatter. Its settings keys start with "DateTimeFormatter.", and its style
	/// defaults to None.
	/// </summary>
	public sealed class DateTimeFormatter : Formatter<DateTime>
	{
		/// <summary>
		/// Prefix of the time formatter setting keys.
		/// </summary>
		public static readonly string NamePrefix = "DateTimeFormatter.";

		/// <summary>
		/// The default time formatter.
		/// </summary>
		public static readonly DateTimeFormatter Default = new DateTimeFormatter();

		/// <summary>
		/// Initializes a new instance of <see cref="DateTimeFormatter"/> class.
		/// </summary>
		public DateTimeFormatter()
			: this( DateTimeStyles.None, null, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DateTimeFormatter"/> class with the specified time conversion style, output format string and format provider.
		/// </summary>
		/// <param name="dateTimeStyle">One or more time conversion style to use.</param>
		/// <param name="formatString">Output format string.</param>
		/// <param name="formatProvider">Format provider to use.</param>
		public DateTimeFormatter(DateTimeStyles dateTimeStyle, string formatString, IFormatProvider formatProvider)
			: base( formatString, formatProvider )
		{
			DateTimeStyle = dateTimeStyle;
		}

		/// <summary>
		/// Gets a combination of <see cref="DateTimeStyles"/> values indicating the time conversion style to use.
		/// </summary>
		public DateTimeStyles DateTimeStyle { get; private set; }

		/// <summary>
		/// Reads the time formatters from the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;
		/// {
		///		{ "DateTimeFormatter.Report.DateTimeStyle", "None" },
		///		{ "DateTimeFormatter.Report.FormatString", "yyyy-MM-dd-HH-mm" },
		///		{ "DateTimeFormatter.Report.FormatProvider", "en-US" }
		///	};
		/// 
		/// var formatters = DateTimeFormatter.ReadSettings( settings );
		/// var report = formatters[ "Report" ];
		/// 
		/// dateTime.ToString( report );
		/// </code>
		/// </example>
		/// <param name="settings">Dictionary containing the time formatter settings.</param>
		public static IDictionary<string, DateTimeFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A missing or unparsable DateTimeStyle falls back to Default.DateTimeStyle, which is
			// None.
			var formatters = from name in ReadFormatterNames( NamePrefix, settings )
							 let prefixedName = NamePrefix + name
							 select new { name, formatter = new DateTimeFormatter( ReadDateTimeStyle( prefixedName, settings, Default.DateTimeStyle ), ReadFormatString( prefixedName, settings ), ReadFormatProvider( prefixedName, settings ) ) };
			return formatters.ToDictionary( _ => _.name, _ => _.formatter );
		}

		/// <summary>
		/// Writes the time formatters to the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;();
		/// 
		/// var formatters = new Dictionary&lt;string, DateTimeFormatter&gt;
		/// {
		///		{ "Report", new DateTimeFormatter( DateTimeStyles.None, "yyyy-MM-dd-HH-mm", new CultureInfo( "en-US" ) ) }
		///	};
		/// 
		/// DateTimeFormatter.WriteSettings( formatters, settings );
		/// </code>
		/// </example>
		/// <param name="formatters">Dictionary containing the time formatters.</param>
		/// <param name="settings">Dictionary to write the time formatter settings to.</param>
		public static void WriteSettings(IDictionary<string, DateTimeFormatter> formatters, IDictionary<string, string> settings)
		{
			if ( formatters == null )
				throw new ArgumentNullException( "formatters" );

			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// FormatString and FormatProvider are written only when set. DateTimeStyle is written
			// only when it is not None.
			formatters.ForEach( ( name, formatter ) =>
			{
				var prefixedName = NamePrefix + name;
				formatter.WriteFormatString( prefixedName, settings );
				formatter.WriteFormatProvider( prefixedName, settings );
				formatter.WriteDateTimeStyle( prefixedName, settings );
			} );
		}

		/// <summary>
		/// Converts the time to the specified string format.
		/// </summary>
		/// <param name="value">The time to convert.</param>
		/// <returns>A string that represents the converted time.</returns>
		public override string ToString(DateTime value)
		{
			// A null FormatString or FormatProvider makes DateTime use the general format and the
			// current culture.
			return value.ToString( FormatString, FormatProvider );
		}

		/// <summary>
		/// Tries to convert the specified string to a time.
		/// </summary>
		/// <param name="text">A string containing a converted time.</param>
		/// <param name="value">When this method returns, contains the converted time if the conversion succeeded, or an undefined value if the conversion failed.</param>
		/// <returns>True if text is converted successfully, false otherwise.</returns>
		public override bool TryParse(string text, out DateTime value)
		{
			// Text is first matched against FormatString when one is set, and otherwise parsed
			// leniently through FormatProvider and DateTimeStyle.
			var input = text ?? string.Empty;
			if ( !string.IsNullOrEmpty( FormatString ) && DateTime.TryParseExact( input, FormatString, FormatProvider, DateTimeStyle, out value ) )
				return true;
			return DateTime.TryParse( input, FormatProvider, DateTimeStyle, out value );
		}

		internal static DateTimeStyles ReadDateTimeStyle(string name, IDictionary<string, string> settings, DateTimeStyles defaultValue)
		{
			return ReadEnum( name + ".DateTimeStyle", settings, defaultValue );
		}

		/// <summary>
		/// Skipping the default keeps the store small, and the value reads back the same because
		/// ReadDateTimeStyle falls back to that default.
		/// </summary>
		internal void WriteDateTimeStyle(string name, IDictionary<string, string> settings)
		{
			if ( DateTimeStyle != Default.DateTimeStyle )
				settings[name + ".DateTimeStyle"] = DateTimeStyle.ToString();
		}
	}
}
