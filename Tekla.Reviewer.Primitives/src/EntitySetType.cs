/*
 * Declares a three-member enumeration for classifying entity sets.
 */
namespace Tekla.Reviewer.Primitives
{
    public enum EntitySetType
    {
        /// <summary>
        /// Without explicit values, members number 0, 1, 2 in declaration order.
        /// </summary>
        ModelGroups,
        ModelFiles,
        Custom
    }
}
