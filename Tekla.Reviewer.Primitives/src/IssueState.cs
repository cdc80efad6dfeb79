/*
 * Issue states; Closed aliases Resolved and shares its value.
 */
namespace Tekla.Reviewer.Primitives
{
    public enum IssueState
    {
        New = 0,
        Pending,
        Assigned,
        Critical,
        Resolved,
        Ignored,
        Closed = Resolved
    }
}
