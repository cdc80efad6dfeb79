/*
 * Stores the format string and format provider shared by all formatters, plus helpers that read
 * and write them as "<prefix><name>.<setting>" entries of a flat string dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Formatting
{
	public abstract class Formatter
	{
		public Formatter(string formatString, IFormatProvider formatProvider)
		{
			FormatString = formatString;
			FormatProvider = formatProvider;
		}

		/// <summary>
		/// Gets the output format string.
		/// </summary>
		public string FormatString { get; private set; }

		/// <summary>
		/// Gets the format provider.
		/// </summary>
		public IFormatProvider FormatProvider { get; private set; }

		internal static TEnum ReadEnum<TEnum>(string key, IDictionary<string, string> settings, TEnum defaultValue) where TEnum : struct
		{
			string enumString;

			// A missing key or any parse failure, such as an unknown or empty name, yields
			// defaultValue instead of throwing.
			if ( settings.TryGetValue( key, out enumString ) )
			{
				try
				{
					return (TEnum) Enum.Parse( typeof( TEnum ), enumString );
				}
				catch
				{
				}
			}

			return defaultValue;
		}

		internal static IEnumerable<string> ReadFormatterNames(string prefix, IDictionary<string, string> settings)
		{
			// Takes the text between the prefix and the last dot, so "AreaFormatter.Report.Unit"
			// gives "Report"; a key with no dot after the prefix has start >= end and is dropped,
			// and Distinct merges the several keys of one formatter.
			var formatterNames = from key in settings.Keys
								 where key.StartsWith( prefix )
								 let start = prefix.Length
								 let end = key.LastIndexOf( '.' )
								 where start < end
								 select key.Substring( start, end - start );
			return formatterNames.Distinct();
		}

		internal static string ReadFormatString(string name, IDictionary<string, string> settings)
		{
			return settings.GetValueOrDefault( name + ".FormatString" );
		}

		internal static IFormatProvider ReadFormatProvider(string name, IDictionary<string, string> settings)
		{
			var cultureName = settings.GetValueOrDefault( name + ".FormatProvider" );
			// An unknown culture name makes the CultureInfo constructor throw; it is not caught
			// here.
			return cultureName == null ? null : new System.Globalization.CultureInfo( cultureName );
		}

		internal void WriteFormatString(string name, IDictionary<string, string> settings)
		{
			if ( FormatString != null )
				settings[name + ".FormatString"] = FormatString;
		}

		internal void WriteFormatProvider(string name, IDictionary<string, string> settings)
		{
			// Only culture providers are stored, by culture name; any other provider is not
			// written and reads back as null.
			if ( FormatProvider is System.Globalization.CultureInfo )
				settings[name + ".FormatProvider"] = FormatProvider.ToString();
		}
	}
}
