/*
 * Finds a loaded type by its full name, scanning every assembly in the current domain and caching
 * the answer per name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla
{
    internal static class TypeCache
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        public static Type GetType(string namespaceQualifiedName)
        {
            // Drops any assembly part, so "A.B, Asm" becomes "A.B".
            int index = namespaceQualifiedName.IndexOf(',');
            if (index >= 0) namespaceQualifiedName = namespaceQualifiedName.Substring(0, index);

            return Types.GetOrAdd(
                namespaceQualifiedName,
                name => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == namespaceQualifiedName));
        }
    }
}
