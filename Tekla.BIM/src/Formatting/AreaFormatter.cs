using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Quantities;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// Area formatter. Its settings keys start with "AreaFormatter.", and its default unit is
	/// square millimeter.
	/// </summary>
	public sealed class AreaFormatter : QuantityFormatter<Area, AreaUnit>
	{
		/// <summary>
		/// Prefix of the area formatter setting keys.
		/// </summary>
		public static readonly string NamePrefix = "AreaFormatter.";

		/// <summary>
		/// The default area formatter.
		/// </summary>
		public static readonly AreaFormatter Default = new AreaFormatter();

		/// <summary>
		/// Initializes a new instance of <see cref="AreaFormatter"/> class.
		/// </summary>
		public AreaFormatter()
			: this( AreaUnit.SquareMillimeter, null, null, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="AreaFormatter"/> class with the specified unit, output format string, format provider and unit symbols.
		/// </summary>
		/// <param name="unit">Unit to use.</param>
		/// <param name="formatString">Output format string.</param>
		/// <param name="formatProvider">Format provider to use.</param>
		/// <param name="symbols">Unit symbols to use.</param>
		public AreaFormatter(AreaUnit unit, string formatString, IFormatProvider formatProvider, QuantityUnitSymbols symbols)
			: base( unit, formatString, formatProvider, symbols )
		{
		}

		/// <summary>
		/// Reads the area formatters from the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;
		/// {
		///		{ "AreaFormatter.Report.Unit", "SquareInch" },
		///		{ "AreaFormatter.Report.FormatString", "#.000" },
		///		{ "AreaFormatter.Report.FormatProvider", "en-US" },
		///		{ "AreaFormatter.Report.Symbols", ... }
		/// };
		/// 
		/// var formatters = AreaFormatter.ReadSettings( settings );
		/// var report = formatters[ "Report" ];
		/// 
		/// area.ToString( report );
		/// </code>
		/// </example>
		/// <param name="settings">Dictionary containing the area formatter settings.</param>
		/// <returns>Dictionary containing the area formatters.</returns>
		public static IDictionary<string, AreaFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A name that has no Unit key gets Default.Unit. Missing FormatString, FormatProvider
			// or Symbols keys stay null.
			var formatters = from name in ReadFormatterNames( NamePrefix, settings ) let prefixedName = NamePrefix + name select new { name, formatter = new AreaFormatter( ReadUnit( prefixedName, settings, Default.Unit ), ReadFormatString( prefixedName, settings ), ReadFormatProvider( prefixedName, settings ), ReadSymbols( prefixedName, settings ) ) };
			// Names are already distinct, so ToDictionary cannot throw on duplicates.
			return formatters.ToDictionary( _ => _.name, _ => _.formatter );
		}

		/// <summary>
		/// Writes the area formatters to the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;();
		/// 
		/// var formatters = new Dictionary&lt;string, AreaFormatter&gt;
		/// {
		///		{ "Report", new AreaFormatter( AreaUnit.SquareInch, "#.000", new CultureInfo( "en-US" ), ... ) }
		/// };
		/// 
		/// AreaFormatter.WriteSettings( formatters, settings );
		/// </code>
		/// </example>
		/// <param name="formatters">Dictionary containing the area formatters.</param>
		/// <param name="settings">Dictionary to write the area formatter settings to.</param>
		public static void WriteSettings(IDictionary<string, AreaFormatter> formatters, IDictionary<string, string> settings)
		{
			if ( formatters == null )
				throw new ArgumentNullException( "formatters" );

			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// Each property is written only when it is set, or when the unit differs from the
			// default. Keys already in settings that are not written stay as they are.
			formatters.ForEach( ( name, formatter ) =>
			{
				var prefixedName = NamePrefix + name;
				formatter.WriteFormatString( prefixedName, settings );
				formatter.WriteFormatProvider( prefixedName, settings );
				formatter.WriteUnit( prefixedName, settings, Default.Unit );
				formatter.WriteSymbols( prefixedName, settings );
			} );
		}

		/// <summary>
		/// Converts the area to the specified string format.
		/// </summary>
		/// <param name="value">The area to convert.</param>
		/// <returns>A string that represents the converted area.</returns>
		public override string ToString(Area value)
		{
			return value.ToString( Unit, FormatString, FormatProvider, Symbols );
		}

		/// <summary>
		/// Tries to convert the specified string to an area.
		/// </summary>
		/// <param name="text">A string containing a converted area.</param>
		/// <param name="value">When this method returns, contains the converted area if the conversion succeeded, or an undefined value if the conversion failed.</param>
		/// <returns>True if text is converted successfully, false otherwise.</returns>
		public override bool TryParse(string text, out Area value)
		{
			// Null text is treated as empty, so it fails to parse instead of throwing.
			return Area.TryParse( text ?? string.Empty, out value, Unit, FormatProvider, Symbols );
		}
	}
}
