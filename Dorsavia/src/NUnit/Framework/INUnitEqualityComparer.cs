using System.Collections;
using NUnit.Framework.Constraints;

namespace NUnit.Framework
{
    /// <summary>
    /// Interface for NUnit's own equality comparer
    /// whose API is closer to the original .NET
    /// IComparer than the one in the BCL.
    /// </summary>
    public interface INUnitEqualityComparer
    {
        /// <summary>
        /// Allows for comparison using ==
        /// </summary>
        /// <param name="x">First object to compare</param>
        /// <param name="y">Second object to compare</param>
        /// <param name="tolerance">Tolerance used in the comparison</param>
        /// <returns><c>true</c> if the values are equal</returns>
        bool AreEqual(object x, object y, ref Tolerance tolerance);
    }

    /// <summary>
    /// Interface for NUnit's own generic equality comparer.
    /// </summary>
    /// <typeparam name="T">The expected calling type.</typeparam>
    public interface INUnitEqualityComparer<T>
    {
        /// <summary>
        /// Tolerance is passed by reference, so an implementation may replace the caller's
        /// tolerance.
        /// </summary>
        bool AreEqual(T x, T y, ref Tolerance tolerance);
    }
}
