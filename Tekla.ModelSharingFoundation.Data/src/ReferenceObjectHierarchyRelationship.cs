namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Holds a parent-child relationship of <see cref="ReferenceObject"/>s, and the nature of the relationship between the parent and the child as a <see cref="HierarchyRelationshipType"/>
    /// </summary>
    public class ReferenceObjectHierarchyRelationship
    {
        /// <summary>
        /// Parent and child are not checked for null or for being the same object.
        /// </summary>
        public ReferenceObjectHierarchyRelationship(ReferenceObject parent, ReferenceObject child, HierarchyRelationshipType relationshipType)
        {
            Parent = parent;
            Child = child;
            RelationshipType = relationshipType;
        }

        public ReferenceObject Parent { get; private set; }

        public ReferenceObject Child { get; private set; }

        public HierarchyRelationshipType RelationshipType { get; private set; }

        public override string ToString()
        {
            // Prints as "type: Parent p, Child c".
            return string.Format("{0}: Parent {1}, Child {2}", RelationshipType, Parent, Child);
        }
    }
}
