/*
 * Length units, numbered upward from Millimeter at zero.
 */
namespace Tekla.Reviewer
{
    public enum UnitType
    {
        Millimeter = 0,
        Centimeter,
        Meter,
        Inch,
        Foot
    }
}
