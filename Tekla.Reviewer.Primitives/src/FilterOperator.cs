namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Comparison operators for filter conditions.
    /// </summary>
    public enum FilterOperator
    {
        Contains = 0,
        EndsWith,
        IsContainedIn,
        IsEqualTo,
        IsGreaterThan,
        IsGreaterThanOrEqualTo,
        IsLessThan,
        IsLessThanOrEqualTo,
        IsNotEqualTo,
        StartsWith,
        /// <summary>
        /// Equal and In alias IsEqualTo and IsContainedIn, so ToString may return either name.
        /// </summary>
        Equal = IsEqualTo,
        In = IsContainedIn
    }
}
