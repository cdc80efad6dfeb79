/*
 * Extension helpers for strings and for collections of named primitives. CreateName picks a name
 * that is not yet used in a collection, comparing names without regard to case.
 */
namespace Tekla.Reviewer
{
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.Reviewer.Primitives;

    public static class PrimitiveExtensions
    {
        /// <summary>
        /// Determines whether this string contains the specified value using the given comparison method.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="text">The text to indexOf.</param>
        /// <param name="stringComparison">Specifies how to compare strings.</param>
        public static bool Contains(this string instance, string text, System.StringComparison stringComparison)
        {
            // An empty text is found at index 0, so it counts as contained; a null text makes
            // IndexOf throw.
            return instance.IndexOf(text, stringComparison) >= 0;
        }

        public static string CreateName<TPrimitive>(this IEnumerable<TPrimitive> collection, string defaultName, string numberSuffixFormat = " {0}")
            where TPrimitive : NamedPrimitive
        {
            Require.ArgumentNotNullOrEmpty(defaultName, "defaultName");
            Require.ArgumentNotNullOrEmpty(numberSuffixFormat, "numberSuffixFormat");
            // The set ignores case under the invariant culture, so "View" and "VIEW" count as the
            // same name.
            HashSet<string> names = collection.Select(i => i.Name)
                .ToHashSet(System.StringComparer.InvariantCultureIgnoreCase);

            if (names.Contains(defaultName))
            {
                // Numbers are tried lazily from 1 upward and the first free one is taken: with
                // defaultName "View" and existing names "view" and "View 1", this yields "View 2".
                return
                    Enumerable.Range(1, int.MaxValue)
                        .Select(number => defaultName + string.Format(numberSuffixFormat, number))
                        .First(name => !(names.Contains(name)));
            }
            else
            {
                return defaultName;
            }
        }
    }
}
