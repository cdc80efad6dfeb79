/*
 * Whether the clash entity sets span all model files or are custom.
 */
namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
    public enum EntitySetsDefinitionType
    {
        AllModelFiles,
        Custom,
    }
}
