namespace Tekla.BIM.Formatting
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Toolkit;

    /// <summary>
    /// Formatter for time spans.
    ///
    /// http://msdn.microsoft.com/en-us/library/73c1axt8.aspx
    /// http://msdn.microsoft.com/en-us/library/ee372286.aspx#Intro
    /// </summary>
    public sealed class TimeSpanFormatter : Formatter<TimeSpan>
    {
        /// <summary>
        /// Gets the settings name prefix.
        /// </summary>
        /// <value>The name prefix.</value>
        public static readonly string NamePrefix = "TimeSpanFormatter." ;

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>The default.</value>
        public static readonly TimeSpanFormatter Default = new TimeSpanFormatter() ;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanFormatter"/> class.
        /// </summary>
        public TimeSpanFormatter()
          : this(
              formatString: null,
              formatProvider: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanFormatter"/> class.
        /// </summary>
        /// <param name="formatString">Format for time span as defined by <see cref="TimeSpan.ToString(string, IFormatProvider)"/>.</param>
        /// <param name="formatProvider">Format provider for time span as defined by <see cref="TimeSpan.ToString(string, IFormatProvider)"/>.</param>
        public TimeSpanFormatter(
            string formatString,
            IFormatProvider formatProvider)
          : base(
                formatString,
                formatProvider)
        {
        }

        /// <summary>
        /// Reads the settings.
        /// </summary>
        /// <param name="settings">The settings (<c>!= null &amp;&amp; settings.Count >= 0</c>).</param>
        /// <returns>Formatters by name (<c>output != null</c>).</returns>
        public static IDictionary<string, TimeSpanFormatter> ReadSettings( IDictionary<string, string> settings )
        {
            // A null dictionary is rejected before anything is read, so a missing settings store
            // fails here and not partway through the query.
            if( settings == null )
            {
                throw new ArgumentNullException( "settings" ) ;
            }

            // The query is lazy and only runs in ToDictionary below. Each name gets its own key
            // prefix, for example the name "Short" reads keys under "TimeSpanFormatter.Short".
            // Only the format string and the provider are read, matching what WriteSettings
            // writes.
            var formatters =
                ReadFormatterNames( NamePrefix, settings )
                .Select( name => new { name = name, prefixedName = NamePrefix + name } )
                .Select( a => new
                {
                    name = a.name,
                    formatter = new TimeSpanFormatter(
                        ReadFormatString( a.prefixedName, settings ),
                        ReadFormatProvider( a.prefixedName, settings ) )
                } ) ;

            // Duplicate names from ReadFormatterNames would make ToDictionary throw
            // ArgumentException. No names gives an empty dictionary, not null.
            return formatters.ToDictionary( e => e.name, e => e.formatter ) ;
        }

        /// <summary>
        /// Writes the settings.
        /// </summary>
        /// <param name="formatters">The formatters (<c>!= null</c>).</param>
        /// <param name="settings">The settings (<c>!= null</c>).</param>
        /// <exception cref="ArgumentNullException"><paramref name="formatters"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null"/>.</exception>
        public static void WriteSettings( IDictionary<string, TimeSpanFormatter> formatters, IDictionary<string, string> settings )
        {
            if( formatters == null )
            {
                throw new ArgumentNullException( "formatters" ) ;
            }

            if( settings == null )
            {
                throw new ArgumentNullException( "settings" ) ;
            }

            // Each formatter writes under its own dictionary key, so entries cannot collide. A
            // time span has no unit or symbols, so only these two values are stored.
            formatters.ForEach( ( name, formatter ) =>
            {
                var prefixedName = NamePrefix + name ;

                formatter.WriteFormatString( prefixedName, settings ) ;
                formatter.WriteFormatProvider( prefixedName, settings ) ;
            } ) ;
        }

        /// <summary>
        /// Formats time span to text.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Formatted text (<c>!= null</c>).</returns>
        public override string ToString( TimeSpan value )
        {
            // A null or empty FormatString makes TimeSpan use the constant format "c". A custom
            // format that TimeSpan rejects throws FormatException.
            return value.ToString( FormatString, FormatProvider ) ;
        }

        /// <summary>
        /// Parses a value from text.
        /// </summary>
        /// <param name="text">The value.</param>
        /// <param name="value">When this method returns, contains the value equivalent of the text specified text.</param>
        /// <returns>
        ///   <see langword="true"/> if the string to parse is valid; otherwise, <see langword="false"/>.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1021:AvoidOutParameters",
            MessageId = "1#",
            Justification = "The out parameter is also return value so this API is consistent with the .Net Framework API's."
        )]
        public override bool TryParse( string text, out TimeSpan value )
        {
            // Null text is treated as empty, so it fails and leaves value as TimeSpan.Zero.
            // Text is first matched against FormatString when one is set, and otherwise parsed
            // as TimeSpan.TryParse accepts it under FormatProvider.
            if( !string.IsNullOrEmpty( FormatString ) && TimeSpan.TryParseExact( text ?? string.Empty, FormatString, FormatProvider, out value ) )
            {
                return true ;
            }

            return TimeSpan.TryParse( text ?? string.Empty, FormatProvider, out value ) ;
        }
    }
}
