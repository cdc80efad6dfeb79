/*
 * Turns a culture name into its native display name for showing in the UI.
 */
namespace Tekla.WPF.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    [ValueConversion(typeof(String), typeof(String))]
    public class LocaleToNameConverter : ValueConverter<string, string>
    {
        public override string Convert(string value, object parameter, System.Globalization.CultureInfo culture)
        {
            CultureInfo[] allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            var result = allCultures.FirstOrDefault(c => c.Name.Equals(value));
            
            // An unknown culture name comes back unchanged, and so does null, because no culture
            // name equals it.
            if (result == null)
            {
                return value;
            }

            if (value.Equals("zh-Hans") || value.Equals("zh-Hant"))
            {
                return result.NativeName;
            }
            // Keeps the text before the first parenthesis, so a native name "X (Y)" gives "X "
            // with its trailing space. The two Chinese script names keep their full native name.
            var index = result.NativeName.IndexOf("(");
            if ( index > 0 )
            {
                return result.NativeName.Substring(0, index);
            }
            else
            {
                return result.NativeName;
            }
        }
    }
}
