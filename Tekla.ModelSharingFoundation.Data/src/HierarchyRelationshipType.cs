namespace Tekla.ModelSharingFoundation.Data {
	/// <summary>
	/// The type of a hierarchy relationship, based on the relationships defined in the IFC schema. The different
	/// relation types have similar semantics, so one needs to determine which type of relationship one is
	/// interested in.
	/// </summary>
	public enum HierarchyRelationshipType {
		/// <summary>
		/// A relationship that in the IFC schema is not defined as a entity
		/// (IfcReletionship...), but is still considered a hierarchical relationship
		/// between two elements.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Spatial hierarchy relationship that in the schema is a IfcRelAggregates.
		/// Spatial structure elements are hierarchically related to other spatial
		/// structure elements, when applicable.
		/// </summary>
		IfcSpatialHierarchy = 1,
		/// <summary>
		/// Spatial containment relationship that in the schema is a 
		/// IfcRelContainedInSpatialStructure. Products are level associated to the
		/// spatial structure elements, when applicable.
		/// </summary>
		IfcSpatialContainment = 2,
		/// <summary>
		/// Containment relationship that in the schema is a IfcRelAggregates.
		/// Assemblies are hierarchically related to their elements or to provide
		/// subsystems.
		/// </summary>
		IfcContainment = 3,
		/// <summary>
		/// Element assembly relationship that in the schema is a IfcRelAssembly.
		/// Assemblies are hierarchically related to their elements or to provide
		/// subsystems.
		/// </summary>
		IfcElementAssembly = 4,
		/// <summary>
		/// Group relationship that in the schema is a IfcRelAssigns. A generic
		/// grouping of objects, where the group is implemented as a IfcGroup, or
		/// one of its subtypes. The group contains products or processes. The
		/// same group may be reused between different products, processes or
		/// resources.
		/// </summary>
		IfcGroup = 5,
		/// <summary>
		/// System relationship that in the schema is a IfcRelServicesBuildings.
		/// Systems are used to interconnect products with other products,
		/// functionally or structurally related. The service relationship
		/// provides information on the functional association between the
		/// system and the building spatial structure that is serviced.
		/// </summary>
		IfcSystem = 6,
		/// <summary>
		/// Zone relationship that in the schema is a IfcRelAssignsToGroup.
		/// Several kinds of zones are supported, from safety zones over
		/// construction zones to work zones.
		/// </summary>
		IfcZone = 7,
		Undefined = Unknown,
		ReferenceTo = 8,
		InstanceOf = 9,
		InstancePartial = 10,
		MeshContains = 11,
		AttachedToAdded = 12,
		AttachedToRemoved = 13,
		InstanceGroupToRepresentationInstance = 14,
		Assembly = IfcElementAssembly
	}
}
