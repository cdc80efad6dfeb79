/*
 * Enumerates definition sources, numbered upward from Visible at zero.
 */
namespace Tekla.Reviewer.Primitives
{
    public enum DefinedFrom
    {
        Visible = 0,
        Selected,
        Primary,
        Secondary
    }
}
