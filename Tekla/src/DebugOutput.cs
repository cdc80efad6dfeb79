namespace Tekla
{
    using System.Diagnostics;

    /// <summary>
    /// Class that helps to Debug Output to the output window.
    /// </summary>
    public static class DebugOutput
    {
        /// <summary>
        /// Writes the specified text.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="line">The text.</param>
        public static void WriteLine(object origin, string line)
        {
            if (origin != null)
            {
                // A string origin is printed as it is; any other origin is printed as its type
                // name.
                Trace.WriteLine(string.Format("[{0}] {1}", origin is string ? origin : origin.GetType().Name, line));
            }
            else
            {
                Trace.WriteLine(line);
            }
        }

        /// <summary>
        /// Writes the specified format.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="format">The format.</param>
        /// <param name="arguments">The arguments.</param>
        public static void WriteLine(object origin, string format, params object[] arguments)
        {
            WriteLine(origin, string.Format(format, arguments));
        }

        /// <summary>
        /// Writes the name and value line.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="method">The method.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public static void WriteNameAndValueLine(object origin, string method, string name, object value)
        {
            if (value is string)
            {
                WriteLine(origin, "{0} : {1} = '{2}'", method, name, value);
            }
            else
            {
                // A null value prints as the word null, and only strings are quoted.
                WriteLine(origin, "{0} : {1} = {2}", method, name, value ?? "null");                
            }
        }

        /// <summary>
        /// Writes the name and value line.
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="method">The method.</param>
        /// <param name="name">The name.</param>
        /// <param name="values">The values.</param>
        public static void WriteNameAndValueLine(object origin, string method, string name, object[] values)
        {
            // A null array prints one null line, while an empty array prints nothing.
            if (values == null)
            {
                WriteLine(origin, "{0} : {1} = null", method, name);
                return;
            }

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is string)
                {
                    WriteLine(origin, "{0} : {1}[{2}] = '{3}'", method, name, i, values[i]);
                }
                else
                {
                    WriteLine(origin, "{0} : {1}[{2}] = {3}", method, name, i, values[i] ?? "null");
                }
            }
        }
    }
}
