/*
 * Builds one log line: a bracketed UTC timestamp in the sortable yyyy-MM-ddTHH:mm:ss form,
 * followed by the source when it is not null, then a space, the message formatted from format and
 * data in invariant culture, and a newline.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Globalization;
	using System.Text;

	public static class EventLogFormatter {
		public static string Format(object source, string format, params object[] data) {
			if (format == null) {
				throw new ArgumentNullException("format");
			}

			var sb = new StringBuilder();

			if (source != null) {
				sb.AppendFormat(CultureInfo.InvariantCulture, "[{0:s} {1}]", DateTime.UtcNow, source);
			} else {
				sb.AppendFormat(CultureInfo.InvariantCulture, "[{0:s}]", DateTime.UtcNow);
			}

			return sb.Append(" ").AppendFormat(CultureInfo.InvariantCulture, format, data).Append(Environment.NewLine).ToString();
		}
	}
}
