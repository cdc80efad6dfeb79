/*
 * The kinds of result a geometry clash test can give for a pair of objects.
 */
namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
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
        MinimumDistance
    }
}
