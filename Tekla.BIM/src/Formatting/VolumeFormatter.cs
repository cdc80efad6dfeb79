namespace Tekla.BIM.Formatting
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quantities;
    using Toolkit;

    /// <summary>
    /// Formatter for volumes.
    /// </summary>
    public sealed class VolumeFormatter : QuantityFormatter<Volume, VolumeUnit>
    {
        /// <summary>
        /// Gets the settings name prefix.
        /// </summary>
        /// <value>The name prefix.</value>
        public static readonly string NamePrefix = "VolumeFormatter." ;

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>The default.</value>
        public static readonly VolumeFormatter Default = new VolumeFormatter() ;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeFormatter"/> class using cubic millimeters.
        /// </summary>
        public VolumeFormatter()
          : this(
              unit: VolumeUnit.CubicMillimeter,
              formatString: null,
              formatProvider: null,
              symbols: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeFormatter"/> class.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="formatString">The format string.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <param name="symbols">The unit symbols.</param>
        public VolumeFormatter(
            VolumeUnit unit,
            string formatString,
            IFormatProvider formatProvider,
            QuantityUnitSymbols symbols)
          : base(
                unit,
                formatString,
                formatProvider,
                symbols)
        {
        }

        /// <summary>
        /// Reads the settings.
        /// </summary>
        /// <param name="settings">The settings (<c>!= null</c>).</param>
        /// <returns>Formatters by name (<c>output != null</c>).</returns>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null"/>.</exception>
        public static IDictionary<string, VolumeFormatter> ReadSettings( IDictionary<string, string> settings )
        {
            // A null dictionary is rejected before anything is read, so a missing settings store
            // fails here and not partway through the query.
            if( settings == null )
            {
                throw new ArgumentNullException( "settings" ) ;
            }

            // The query is lazy and only runs in ToDictionary below. Each name gets its own key
            // prefix, for example "VolumeFormatter.Metric". Duplicate names from
            // ReadFormatterNames would make ToDictionary throw ArgumentException. No names gives
            // an empty dictionary.
            var formatters =
                ReadFormatterNames( NamePrefix, settings )
                .Select( name => new { name = name, prefixedName = NamePrefix + name } )
                .Select( a => new
                {
                    name = a.name,
                    formatter = new VolumeFormatter(
                        ReadUnit( a.prefixedName, settings, Default.Unit ),
                        ReadFormatString( a.prefixedName, settings ),
                        ReadFormatProvider( a.prefixedName, settings ),
                        ReadSymbols( a.prefixedName, settings ) )
                } ) ;

            return formatters.ToDictionary( e => e.name, e => e.formatter ) ;
        }

        /// <summary>
        /// Writes the settings.
        /// </summary>
        /// <param name="formatters">The formatters (<c>!= null</c>).</param>
        /// <param name="settings">The settings (<c>!= null</c>).</param>
        /// <exception cref="ArgumentNullException"><paramref name="formatters"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null"/>.</exception>
        public static void WriteSettings( IDictionary<string, VolumeFormatter> formatters, IDictionary<string, string> settings )
        {
            if( formatters == null )
            {
                throw new ArgumentNullException( "formatters" ) ;
            }

            if( settings == null )
            {
                throw new ArgumentNullException( "settings" ) ;
            }

            // Each formatter writes under its own dictionary key, so entries cannot collide.
            formatters.ForEach( ( name, formatter ) =>
            {
                var prefixedName = NamePrefix + name ;

                formatter.WriteFormatString( prefixedName, settings ) ;
                formatter.WriteFormatProvider( prefixedName, settings ) ;
                // The same Default.Unit is passed as in ReadSettings. Changing it on only one side
                // would break the pairing between written and read settings.
                formatter.WriteUnit( prefixedName, settings, Default.Unit ) ;
                formatter.WriteSymbols( prefixedName, settings ) ;
            } ) ;
        }

        /// <summary>
        /// Formats volume to text.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Formatted text (<c>!= null</c>).</returns>
        public override string ToString( Volume value )
        {
            // The value is rendered in this formatter's Unit, whatever unit it was created in,
            // together with the configured format, culture and symbols.
            return value.ToString( Unit, FormatString, FormatProvider, Symbols ) ;
        }

        /// <summary>
        /// Parses a value from text.
        /// </summary>
        /// <param name="text">The value.</param>
        /// <param name="value">When this method returns, contains the value equivalent of the specified text.</param>
        /// <returns>
        ///   <see langword="true"/> if the string to parse is valid; otherwise, <see langword="false"/>.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1021:AvoidOutParameters",
            MessageId = "1#",
            Justification = "The out parameter is also return value so this API is consistent with the .Net Framework API's."
        )]
        public override bool TryParse( string text, out Volume value )
        {
            // Null text is treated as empty. This call passes the same Unit, FormatProvider and
            // Symbols that ToString uses.
            return Volume.TryParse( text ?? string.Empty, out value, Unit, FormatProvider, Symbols ) ;
        }
    }
}
