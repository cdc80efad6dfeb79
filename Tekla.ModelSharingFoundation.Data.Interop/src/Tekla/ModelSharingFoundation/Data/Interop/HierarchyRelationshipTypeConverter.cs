/*
 * Maps the native hierarchy relation enum to the public HierarchyRelationshipType one value at a
 * time. Each of the ten named native values has a counterpart with a matching name. Any other
 * value yields Undefined, so the method never throws.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal struct HierarchyRelationshipTypeConverter
    {
        /// <summary>
        /// The method needs no instance of the struct. HierarchyEnumerator.MoveNext calls it once
        /// for each relationship it builds.
        /// </summary>
        public static HierarchyRelationshipType FromNative(ImportCommon.HierarchyRelationType_e type)
        {
            // Undefined is the starting value. It stays the result for any value that no case
            // matches, for example an integer cast to the native enum outside its named values.
            HierarchyRelationshipType result = HierarchyRelationshipType.Undefined;
            switch (type)
            {
                case ImportCommon.HierarchyRelationType_e.eHRT_ReferenceTo:
                    result = HierarchyRelationshipType.ReferenceTo;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_InstanceOf:
                    result = HierarchyRelationshipType.InstanceOf;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_InstancePartial:
                    result = HierarchyRelationshipType.InstancePartial;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_MeshContains:
                    result = HierarchyRelationshipType.MeshContains;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_AttachedToAdded:
                    result = HierarchyRelationshipType.AttachedToAdded;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_AttachedToRemoved:
                    result = HierarchyRelationshipType.AttachedToRemoved;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_InstanceGroupToRepresentationInstance:
                    result = HierarchyRelationshipType.InstanceGroupToRepresentationInstance;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_IfcSpatialHierarchy:
                    result = HierarchyRelationshipType.IfcSpatialHierarchy;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_IfcSpatialContainment:
                    result = HierarchyRelationshipType.IfcSpatialContainment;
                    break;
                case ImportCommon.HierarchyRelationType_e.eHRT_IfcElementAssembly:
                    result = HierarchyRelationshipType.IfcElementAssembly;
                    break;
            }
            return result;
        }
    }
}
