/*
 * Priority levels numbered upward from Low zero to Critical three.
 */
namespace Tekla.Reviewer.Primitives
{
    public enum IssuePriority
    {
        Low = 0,
        Medium,
        High,
        Critical
    }
}
