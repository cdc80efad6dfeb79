using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// How long ago a time was, in words ("5 minutes ago", "yesterday"), with the buckets of the
    /// user interface's converter of the same name, which this assembly cannot reach.
    /// </summary>
    internal sealed class DateTimeToAgeConverter
    {
        private static readonly Tuple<double, string, double>[] Buckets =
        {
            Tuple.Create(1.0, "LessThanMinuteAgo", 0.0),
            Tuple.Create(45.0, "MinutesAgo", 1.0),
            Tuple.Create(90.0, "OneHourAgo", 0.0),
            Tuple.Create(60.0 * 24, "HoursAgo", 60.0),
            Tuple.Create(60.0 * 24 * 2, "OneDayAgo", 0.0),
            Tuple.Create(60.0 * 24 * 30, "DaysAgo", 60.0 * 24),
            Tuple.Create(60.0 * 24 * 30 * 2, "OneMonthAgo", 0.0),
            Tuple.Create(60.0 * 24 * 365, "MonthsAgo", 60.0 * 24 * 30),
            Tuple.Create(60.0 * 24 * 365 * 2, "OneYearAgo", 0.0),
            Tuple.Create(double.MaxValue, "YearsAgo", 60.0 * 24 * 365),
        };

        public string Convert(DateTime value, object parameter, CultureInfo culture)
        {
            // Past and future times fall into the same buckets; the limits are inclusive only for the first.
            // A future time takes the bucket's "From" text (the one month key is spelled "OneMonthForm").
            var signedMinutes = (DateTime.UtcNow - value.ToUniversalTime()).TotalMinutes;
            var minutes = Math.Abs(signedMinutes);
            var bucket = Buckets.First(b => b.Item1 == 1.0 ? minutes <= 1.0 : minutes < b.Item1);
            var key = signedMinutes >= 0 ? bucket.Item2 : bucket.Item2 == "OneMonthAgo" ? "OneMonthForm" : bucket.Item2.Replace("Ago", "From");
            var text = Application.Current.FindStringResource("DateTimeToAgeConverter." + key);
            return bucket.Item3 == 0 ? text : string.Format(culture, text, (int)(minutes / bucket.Item3));
        }
    }
}
