using System;
using System.Diagnostics;
using System.Globalization;

namespace Dorsavia.Diagnostics
{
    /// <summary>
    /// Severity of a log entry.
    /// </summary>
    public enum EventType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// One log line: severity, verbosity level (lower is more important), text and an optional exception.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(EventType eventType, int level, string message)
            : this(eventType, level, message, null)
        {
        }

        public LogEntry(EventType eventType, int level, string message, Exception exception)
        {
            EventType = eventType;
            Level = level;
            Message = message;
            Exception = exception;
            Time = DateTime.UtcNow;
        }

        public EventType EventType { get; private set; }
        public int Level { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public DateTime Time { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:o} {1}({2}) {3}{4}", Time, EventType, Level, Message,
                Exception == null ? string.Empty : ": " + Exception);
        }
    }

    /// <summary>
    /// The process-wide log of the Dorsavia client; entries go to the trace listeners.
    /// </summary>
    public sealed class Logger
    {
        private static readonly Logger _instance = new Logger();

        private Logger()
        {
        }

        public static Logger Instance
        {
            get { return _instance; }
        }

        public void AddEntry(LogEntry entry)
        {
            if (entry != null)
            {
                Trace.WriteLine(entry.ToString(), "Dorsavia");
            }
        }
    }
}
