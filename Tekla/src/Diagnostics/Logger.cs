/*
 * Routes log calls to the event log or the error file, chosen per call by the shared
 * _useEventLogging flag. Initialize sets that flag from EventLogger.Available and points
 * FileLogger at error.log inside the given folder. Configure registers the event source but
 * switches output to the file. Only a later Initialize or the UseEventLogging setter turns the
 * event log back on.
 */
namespace Tekla.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.IO;

    public class Logger
    {
        public const string ConfigurationLogName = "configuration.log";
        public const string ErrorLogName = "error.log";

        public static void Initialize(string logPath)
        {
            _useEventLogging = EventLogger.Available;
            _logPath = logPath;

            // For example, logPath "logs" gives "logs\error.log"; file writes stay disabled until
            // this runs.
            FileLogger.FileName = Path.Combine(logPath, ErrorLogName);
        }

        public static bool Configure()
        {
            // Output goes to the file from here on, even if registration succeeds.
            _useEventLogging = false;
            return EventLogger.CreateTeklaEventLog();
        }

        public static void WriteLine(EventLogEntryType type, string format, params object[] arguments)
        {
            if (_useEventLogging)
            {
                EventLogger.WriteLine(type, format, arguments);
            }
            else
            {
                FileLogger.WriteLine(format, arguments);
            }
        }

        public static void LogException(Exception exception)
        {
            // Only the ArgumentNullException from a null argument is swallowed; IO errors from the
            // file path propagate.
            try
            {
                if (_useEventLogging)
                {
                    EventLogger.LogException(exception);
                }
                else
                {
                    FileLogger.LogException(exception);
                }
            }
            catch (ArgumentNullException)
            {
                // Logger is optionally activated.
            }
        }

        public static bool Initialized => _useEventLogging;

        public static bool UseEventLogging
        {
            get
            {
                return _useEventLogging;
            }

            set
            {
                _useEventLogging = value;
            }
        }

        /// <summary>
        /// Evaluated during type initialization, so the event log is probed before Initialize is
        /// ever called.
        /// </summary>
        private static bool _useEventLogging = EventLogger.Available;
        private static string _logPath;
    }
}
