/*
 * Enumerates clash detection outcomes, numbered by declaration order from None at zero.
 */
namespace Tekla.Reviewer.Primitives
{
    public enum ClashType
    {
        None,
        Clash,
        Complex,
        CutThrough,
        ExactMatch,
        FailedSolid,
        FailedTest,
        IsInside,
        MinimumDistance,
        /// <summary>
        /// These members continue numbering after MinimumDistance, so inserting names above them
        /// shifts their values.
        /// </summary>
        DirectClash, PenetrationClash, LongPenetrationClash, PartialDirectClash, InsideClash, ViolationIssue,
        ClashWithTolerance, ClashWithSplitting, CutClash, Containment, SolidFailure, CheckFailure
    }
}
