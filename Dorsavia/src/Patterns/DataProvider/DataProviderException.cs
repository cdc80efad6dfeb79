using System;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Wraps the db specific exceptions into a more generic DataProviderException class.
    /// </summary>
    public class DataProviderException : Exception
    {
        public DataProviderException()
            : base()
        {
        }

        public DataProviderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original database exception as InnerException so its details are not lost.
        /// </summary>
        public DataProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
