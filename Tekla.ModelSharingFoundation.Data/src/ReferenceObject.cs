using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// A Reference Object is a single specific object in a specific format, uniquely identifying the object across the multitude of formats.
    /// </summary>
    public sealed class ReferenceObject
    {
        public ReferenceObject(ReferenceObjectId referenceObjectId, ReferenceObjectClass referenceObjectClass, AxisAlignedBox3 boundingBox, Box3? orientedBoundingBox, ReferenceObjectGuid referenceObjectGuid, GeometryClassification geometryClassification)
        {
            ReferenceObjectId = referenceObjectId;
            ReferenceObjectClass = referenceObjectClass;
            BoundingBox = boundingBox;
            OrientedBoundingBox = orientedBoundingBox;
            ReferenceObjectGuid = referenceObjectGuid;
            GeometryClassification = geometryClassification;
        }

        /// <summary>
        /// No Equals override, so two instances with the same guid are still different objects for
        /// equality and dictionary keys.
        /// </summary>
        public ReferenceObjectClass ReferenceObjectClass { get; private set; }

        /// <summary>
        /// The id of the object in its loaded reference file.
        /// </summary>
        public ReferenceObjectId ReferenceObjectId { get; private set; }

        public AxisAlignedBox3 BoundingBox { get; private set; }

        /// <summary>
        /// Null when no oriented box is supplied; BoundingBox itself is always present.
        /// </summary>
        public Box3? OrientedBoundingBox { get; private set; }

        public ReferenceObjectGuid ReferenceObjectGuid { get; private set; }

        /// <summary>
        /// Identifies weather or not a Reference Object has its geometry provided.
        /// 
        /// Null if not known, should generally not be null.
        /// </summary>.
        public GeometryClassification GeometryClassification { get; private set; }

        public override string ToString()
        {
            // IFC objects print their guid in IFC string form; other formats use the guid's own
            // ToString. A null ReferenceObjectClass throws here.
            if (ReferenceObjectClass.Format == ReferenceObjectFormat.Ifc)
            {
                return string.Format("({0} {1})", ReferenceObjectClass, ReferenceObjectGuid.AsIfcString());
            }
            return string.Format("({0} {1})", ReferenceObjectClass, ReferenceObjectGuid);
        }
    }
}
