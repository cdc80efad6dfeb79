namespace Tekla.Reviewer.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Reviewer issue comparer. Base on Entities.
    /// </summary>
    public class IssueComparer : IEqualityComparer<Issue>
    {
        /// <summary>
        /// Checks if two issues are the same.
        /// </summary>
        /// <param name="x">Issue to compare.</param>
        /// <param name="y">Issue to compare with left.</param>
        /// <returns>True if issues are the same.</returns>
        public bool Equals(Issue x, Issue y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }

            if (object.ReferenceEquals(null, x) || object.ReferenceEquals(null, y))
            {
                return false;
            }

            // Entity order and repeated entities are ignored; only the sets of entities are
            // compared.
            return x.Entities.ToHashSet().SetEquals(y.Entities);
        }

        /// <summary>
        /// Gets the hash code for an issue.
        /// </summary>
        /// <param name="obj">Issue to obtain hash code for.</param>
        /// <returns>Hash code value.</returns>
        public int GetHashCode(Issue obj)
        {
            // Null is rejected here, although Equals accepts null issues.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // XOR does not depend on order, so it matches the order-free comparison in Equals.
            // Null entities add 0, and an empty entity list gives 0.
            return obj.Entities.Distinct().Aggregate(0, (current, entity) => current ^ (entity == null ? 0 : entity.GetHashCode()));
        }
    }
}
