/*
 * Turns a date and time into a localised relative-age phrase, past or future. The value is
 * compared with the current UTC time. The sign of the difference chooses the From or Ago resource,
 * and its size picks one of ten bands, checked from the smallest up. Counted bands format the
 * truncated number of units into the resource string. Months count as 30 days and years as 365.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tekla.WPF.Converters;
using System.Windows;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToAgeConverter : ValueConverter<DateTime, string>
    {
        public override string Convert(DateTime value, object parameter, CultureInfo culture)
        {
            // ToUniversalTime treats a value of Unspecified kind as local time, so the value's
            // Kind changes the result.
            TimeSpan span = (DateTime.UtcNow - value.ToUniversalTime());
            string output = "unknown time";

            // A negative span means the value lies ahead of now; flipping it lets every band below
            // compare positive lengths only.
            bool isFuture = span.TotalMinutes < 0;
            if (isFuture)
                span = -span;

            // A span of exactly one minute still falls in the less-than-a-minute text.
            if (span.TotalMinutes <= 1)
            {
                if (isFuture)
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.LessThanMinuteFrom");
                else
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.LessThanMinuteAgo");
            }
            else if (span.TotalMinutes < 45)
            {
                // Example: 44.9 minutes truncates to 44 in the minutes text.
                if (isFuture)
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.MinutesFrom"), (int)span.TotalMinutes);
                else
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.MinutesAgo"), (int)span.TotalMinutes);
            }
            else if (span.TotalMinutes < 90)
            {
                // Spans from 45 minutes up to just under 90 minutes all read as one hour.
                if (isFuture)
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneHourFrom");
                else
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneHourAgo");
            }
            else if (span.TotalMinutes < 60 * 24)
            {
                // Example: 5 hours 50 minutes has TotalHours 5.83, shown as 5 hours; this band
                // starts at 1.5 hours, so the count runs from 1 to 23.
                if (isFuture)
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.HoursFrom"), (int)span.TotalHours);
                else
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.HoursAgo"), (int)span.TotalHours);
            }
            else if (span.TotalMinutes < 60 * 24 * 2)
            {
                if (isFuture)
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneDayFrom");
                else
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneDayAgo");
            }
            else if (span.TotalMinutes < 60 * 24 * 30)
            {
                // This band covers 2 to just under 30 days, so 29.9 days shows as 29.
                if (isFuture)
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.DaysFrom"), (int)span.TotalDays);
                else
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.DaysAgo"), (int)span.TotalDays);
            }
            else if (span.TotalMinutes < 60 * 24 * 30 * 2)
            {
                if (isFuture)
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneMonthForm");
                else
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneMonthAgo");
            }
            else if (span.TotalMinutes < 60 * 24 * 365)
            {
                // Example: 200 days is 200 / 30 = 6.67, shown as 6 months; the band ends below 365
                // days, so the count runs from 2 to 12.
                if (isFuture)
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.MonthsFrom"), (int)(span.TotalMinutes / 60 / 24 / 30));
                else
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.MonthsAgo"), (int)(span.TotalMinutes / 60 / 24 / 30));
            }
            else if (span.TotalMinutes < 60 * 24 * 365 * 2)
            {
                if (isFuture)
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneYearFrom");
                else
                    output = (string)Application.Current.FindStringResource("DateTimeToAgeConverter.OneYearAgo");
            }
            else
            {
                // Example: 800 days is 800 / 365 = 2.19, shown as 2 years.
                if (isFuture)
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.YearsFrom"), (int)(span.TotalMinutes / 60 / 24 / 365));
                else
                    output = string.Format((string)Application.Current.FindStringResource("DateTimeToAgeConverter.YearsAgo"), (int)(span.TotalMinutes / 60 / 24 / 365));
            }

            return output;
        }
    }
}
