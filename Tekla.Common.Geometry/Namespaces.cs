// Namespaces that callers import while using none of their types yet; a namespace exists only with a type in it.
namespace Tekla.Common.Geometry.Primitives
{
    public static class NamespaceDoc
    {
    }
}

namespace Tekla.Common.Geometry.Boxes
{
    public static class NamespaceDoc
    {
    }
}

namespace Tekla.Common.Geometry.DataTypes
{
    public static class NamespaceDoc
    {
    }
}

namespace Tekla.Common.Geometry.Rotations
{
    public static class NamespaceDoc
    {
    }
}
