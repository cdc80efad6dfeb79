/*
 * Appends timestamped lines to one file whose path is held in static state shared by all callers.
 * Setting FileName creates the file's directory. Each write opens the file in append mode, writes
 * one line and closes it, so no handle stays open between calls. While the name is null or empty,
 * every write returns without doing anything.
 */
namespace Tekla.Diagnostics
{
    using System;
    using System.IO;

    public static class FileLogger
    {
        public static string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;

                // Creating the directory when the name is set lets later appends succeed. A bare
                // file name such as "error.log" has no directory part, so this step is skipped.
                if (!string.IsNullOrEmpty(_fileName))
                {
                    string directory = Path.GetDirectoryName(_fileName);

                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
            }
        }

        public static void WriteLine(string msg)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return;
            }

            // IO errors such as a locked file are not caught and propagate to the caller.
            using (StreamWriter sw = new StreamWriter(FileName, true))
            {
                // The "s" format gives sortable local time without a zone, followed by " ==> " and
                // the message.
                sw.WriteLine("{0:s} ==> {1}", DateTime.Now, msg);
                sw.Flush();
                sw.Close();
            }
        }

        public static void WriteLine(string format, params object[] arguments)
        {
            WriteLine(string.Format(format, arguments));
        }

        internal static void LogException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Log exception name and message with stack trace.
            WriteLine(exception.ToString());
        }

        private static string _fileName;
    }
}
