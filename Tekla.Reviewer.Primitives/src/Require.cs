/*
 * Argument guards that throw ArgumentNullException or ArgumentException carrying the parameter
 * name. DebuggerNonUserCode marks them as non-user code for the debugger.
 */
using System;
using System.Diagnostics;

namespace Tekla.Reviewer.Primitives
{
    [DebuggerNonUserCode]
    public static class Require
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null) throw new ArgumentNullException(name);
        }

        public static void ArgumentNotNullOrEmpty(string argument, string name)
        {
            if (string.IsNullOrEmpty(argument)) throw ArgumentException("'{0}' may not be null or an empty string.", name);
        }

        public static void ArgumentIdentifierNotNullOrEmpty(Primitive argument, string name)
        {
            // Only the Identifier is tested; the argument itself must be non-null.
            if (string.IsNullOrEmpty(argument.Identifier)) throw ArgumentException("'{0}' must have a valid identifier.", name);
        }

        private static Exception ArgumentException(string format, string name)
        {
            // The name is used both in the formatted message and as the exception's parameter
            // name.
            return new ArgumentException(string.Format(format, name), name);
        }
    }
}
