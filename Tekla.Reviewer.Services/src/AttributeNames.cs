/*
 * String keys used to look up element attributes by name, plus the two values the "Common Type"
 * attribute is compared against.
 */
namespace Tekla.Reviewer.Services
{
    public static class AttributeNames
    {
        public const string NameAttribute = "Name";

        public const string CommonTypeAttribute = "Common Type";

        public const string CommonTypeValueBeam = "Beam";

        public const string CommonTypeValueColumn = "Column";

        public const string GUIDAttribute = "GUID";

        public const string FormatAttribute = "Format";

        public const string GeometricClassificationAttribute = "Geometric Classification";
    }
}
