/*
 * Which entities a geometry clash check takes as its input.
 */
namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
    public enum EntitySelectorType
    {
        All,
        Visible,
        Selected,
        Model,
        Exclusive,
    }
}
