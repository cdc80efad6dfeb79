using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Quantities;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	/// <summary>
	/// Mass formatter. Its settings keys start with "MassFormatter.", and its default unit is
	/// kilogram.
	/// </summary>
	public sealed class MassFormatter : QuantityFormatter<Mass, MassUnit>
	{
		/// <summary>
		/// Prefix of the mass formatter setting keys.
		/// </summary>
		public static readonly string NamePrefix = "MassFormatter.";

		/// <summary>
		/// The default mass formatter.
		/// </summary>
		public static readonly MassFormatter Default = new MassFormatter();

		/// <summary>
		/// Initializes a new instance of <see cref="MassFormatter"/> class.
		/// </summary>
		public MassFormatter()
			: this( MassUnit.Kilogram, null, null, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="MassFormatter"/> class with the specified unit, output format string, format provider and unit symbols.
		/// </summary>
		/// <param name="unit">Unit to use.</param>
		/// <param name="formatString">Output format string.</param>
		/// <param name="formatProvider">Format provider to use.</param>
		/// <param name="symbols">Unit symbols to use.</param>
		public MassFormatter(MassUnit unit, string formatString, IFormatProvider formatProvider, QuantityUnitSymbols symbols)
			: base( unit, formatString, formatProvider, symbols )
		{
		}

		/// <summary>
		/// Reads the mass formatters from the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;
		/// {
		///		{ "MassFormatter.Report.Unit", "Kilogram" },
		///		{ "MassFormatter.Report.FormatString", "#.000" },
		///		{ "MassFormatter.Report.FormatProvider", "en-US" },
		///		{ "MassFormatter.Report.Symbols", ... }
		///	};
		/// 
		/// var formatters = MassFormatter.ReadSettings( settings );
		/// var report = formatters[ "Report" ];
		/// 
		/// mass.ToString( report );
		/// </code>
		/// </example>
		/// <param name="settings">Dictionary containing the mass formatter settings.</param>
		public static IDictionary<string, MassFormatter> ReadSettings(IDictionary<string, string> settings)
		{
			if ( settings == null )
				throw new ArgumentNullException( "settings" );

			// A name that has no Unit key gets Default.Unit. Missing FormatString, FormatProvider
			// or Symbols keys stay null.
			var formatters = from name in ReadFormatterNames( NamePrefix, settings ) let prefixedName = NamePrefix + name select new { name, formatter = new MassFormatter( ReadUnit( prefixedName, settings, Default.Unit ), ReadFormatString( prefixedName, settings ), ReadFormatProvider( prefixedName, settings ), ReadSymbols( prefixedName, settings ) ) };
			return formatters.ToDictionary( _ => _.name, _ => _.formatter );
		}

		/// <summary>
		/// Writes the mass formatters to the specified settings.
		/// </summary>
		/// <example>
		/// <code>
		/// var settings = new Dictionary&lt;string, string&gt;();
		/// 
		/// var formatters = new Dictionary&lt;string, MassFormatter&gt;
		/// {
		///		{ "Report", new MassFormatter( MassUnit.Kilogram, "#.000", new CultureInfo( "en-US" ), ... ) }
		///	};
		/// 
		/// MassFormatter.WriteSettings( formatters, settings );
		/// </code>
		/// </example>
		/// <param name="formatters">Dictionary containing the mass formatters.</param>
		/// <param name="settings">Dictionary to write the mass formatter settings to.</param>
		public static void WriteSettings(IDictionary<string, MassFormatter> formatters, IDictionary<string, string> settings)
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
		/// Converts the mass to the specified string format.
		/// </summary>
		/// <param name="value">The mass to convert.</param>
		/// <returns>A string that represents the converted mass.</returns>
		public override string ToString(Mass value)
		{
			return value.ToString( Unit, FormatString, FormatProvider, Symbols );
		}

		/// <summary>
		/// Tries to convert the specified string to a mass.
		/// </summary>
		/// <param name="text">A string containing a converted mass.</param>
		/// <param name="value">When this method returns, contains the converted mass if the conversion succeeded, or an undefined value if the conversion failed.</param>
		/// <returns>True if text is converted successfully, false otherwise.</returns>
		public override bool TryParse(string text, out Mass value)
		{
			// Null text is treated as empty, so it fails to parse instead of throwing.
			return Mass.TryParse( text ?? string.Empty, out value, Unit, FormatProvider, Symbols );
		}
	}
}
