namespace NUnit.Framework.Constraints
{
    /// <summary>
    /// The IResolveConstraint interface is implemented by all
    /// complex constraints and constraint builders.
    /// </summary>
    public interface IResolveConstraint
    {
        /// <summary>
        /// Return the top-level constraint for this expression
        /// </summary>
        Constraint Resolve();
    }
}
