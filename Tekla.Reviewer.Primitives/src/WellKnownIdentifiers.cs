/*
 * Two fixed project constraint identifiers, one named for checks between models and one for checks
 * inside models.
 */
namespace Tekla.Reviewer.Primitives
{
    public static class WellKnownIdentifiers
    {
        public static readonly string BetweenModelsConstrainIdentifier = @"project://constrains/d0b34ae9-a7fc-4a27-94ba-1d9390568e4a";

        public static readonly string InsideModelsConstrainIdentifier = @"project://constrains/e0df7bbf-1224-4cb2-a67b-fbcbaa6e8500";
    }
}
