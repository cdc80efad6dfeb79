using System;
using System.Diagnostics;

namespace Tekla.WPF {
    /// <summary>
    /// The debugger steps over these guards, so a failed check stops at the calling code.
    /// </summary>
    [DebuggerNonUserCode]
    static class Require {
        /// <summary>
        /// Requires the argument to be non-null; otherwise an <see cref="ArgumentNullException"/> is thrown.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="name">The name of the argument.</param>
        public static void ArgumentNotNull(object argument, string name) {
            // Throws with the parameter name only. The exception's default message is used.
            if(argument == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Requires the argument to be non-null or empty; otherwise an <see cref="ArgumentException"/> is thrown.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <param name="name">The name of the argument.</param>
        public static void ArgumentNotNullOrEmpty(string argument, string name) {
            // Null and "" are both rejected with an ArgumentException, not ArgumentNullException.
            if(string.IsNullOrEmpty(argument))
                throw ArgumentException("'{0}' may not be null or an empty string.", name);
        }

        /// <summary>
        /// Builds the exception without throwing it, so the caller's throw statement shows the
        /// exit. The name fills {0} in the format.
        /// </summary>
        static Exception ArgumentException(string format, string name) {
            return new ArgumentException(string.Format(format, name), name);
        }
    }
}
