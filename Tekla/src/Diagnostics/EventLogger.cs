/*
 * Writes application messages to a dedicated Windows event log, and only if its event source is
 * already registered. The private Log property opens that log lazily and caches it.
 * CreateTeklaEventLog registers the source, and Write drops blank messages and swallows write
 * failures. Callers see no exception except the ArgumentNullException for a null exception
 * argument. Available and Entries both read through Log, so both reflect the same cached instance.
 */
namespace Tekla.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public static class EventLogger
    {
        private const string SourceTekla = "Tekla BIMsight";
        private const string LogNameTekla = "Tekla";

        /// <summary>
        /// True only when the source exists and the log could be opened; reading it may open and
        /// cache the log.
        /// </summary>
        public static bool Available => Log != null;

        /// <summary>
        /// Yields an empty sequence instead of null when no log is available, so callers can always
        /// enumerate.
        /// </summary>
        public static IEnumerable<EventLogEntry> Entries => Log?.Entries.OfType<EventLogEntry>() ?? Enumerable.Empty<EventLogEntry>();

        private static EventLog Log
        {
            get
            {
                // While the cache is null, the source check is repeated on every access, so a
                // source registered later in the process is picked up. Any exception from the
                // check, such as a security error, counts as no log and nothing is cached.
                if (_log == null)
                {
                    try
                    {
                        if (EventLog.SourceExists(SourceTekla))
                        {
                            // The "." machine name means the local computer.
                            _log = new EventLog(LogNameTekla, ".", SourceTekla);
                        }
                    }
                    catch (Exception)
                    {
                        // Logger is optionally activated.
                        return null;
                    }
                }

                return _log;
            }
        }

        private static EventLog _log = null;

        internal static bool CreateTeklaEventLog()
        {
            try
            {
                // Use events in the seperate Tekla Log
                if (!EventLog.SourceExists(SourceTekla))
                {
                    // Creating the source under the given log name also creates that log if it
                    // does not exist yet.
                    var log = new EventSourceCreationData(SourceTekla, LogNameTekla);
                    EventLog.CreateEventSource(log);
                }

                // Also returns true when the source was already registered and nothing was
                // created.
                return true;
            }
            catch (Exception)
            {
                // Logger is optionally activated.
                return false;
            }
        }

        /// <summary>
        /// A null argument throws here; Logger.LogException catches exactly that exception.
        /// </summary>
        internal static void LogException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Log exception name and message with stack trace.
            Write(exception.ToString(), EventLogEntryType.Error);
        }

        private static void Write(string message, EventLogEntryType type)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            // Blank messages return before Log is touched, so they never trigger the lazy open.
            if (Log == null)
            {
                return;
            }

            try
            {
                Log.WriteEntry(message, type);
            }
            catch (Exception)
            {
                // Logger is optionally activated.
            }
        }

        /// <summary>
        /// Format errors from string.Format are not caught here and reach the caller.
        /// </summary>
        public static void WriteLine(EventLogEntryType type, string format, params object[] arguments)
        {
            Write(string.Format(format, arguments), type);
        }        
    }
}
