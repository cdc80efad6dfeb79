namespace Tekla.ModelSharingFoundation.Data
{
	/// <summary>
	/// Defines the types of objects that exists in an IFC file.
	/// </summary>
	/// <exclude/>
	public enum ReferenceObjectTypeIfc
	{
		/// <summary>
		/// Invalid, provided as default.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// IfcProduct.
		/// </summary>
		Product = 1,
		/// <summary>
		/// IfcAnnotation.
		/// </summary>
		Annotation = 2,
		/// <summary>
		/// IfcElement.
		/// </summary>
		Element = 3,
		/// <summary>
		/// IfcBuildingElement.
		/// </summary>
		BuildingElement = 4,
		/// <summary>
		/// IfcBeam.
		/// </summary>
		Beam = 5,
		/// <summary>
		/// IfcBuildingElementComponent
		/// </summary>
		BuildingElementComponent = 6,
		/// <summary>
		/// IfcBuildingComponentPart
		/// </summary>
		BuildingElementPart = 7,
		/// <summary>
		/// IfcReinforcingElement
		/// </summary>
		ReinforcingElement = 8,
		/// <summary>
		/// IfcReinforcingBar
		/// </summary>
		ReinforcingBar = 9,
		/// <summary>
		/// IfcReinforcingMesh
		/// </summary>
		ReinforcingMesh = 10,
		/// <summary>
		/// IfcTendon
		/// </summary>
		Tendon = 11,
		/// <summary>
		/// IfcTendonAnchor
		/// </summary>
		TendonAnchor = 12,
		/// <summary>
		/// IfcBuildingElementProxy
		/// </summary>
		BuildingElementProxy = 13,
		/// <summary>
		/// IfcColumn
		/// </summary>
		Column = 14,
		/// <summary>
		/// IfcCovering
		/// </summary>
		Covering = 15,
		/// <summary>
		/// IfcCurtainWall
		/// </summary>
		CurtainWall = 16,
		/// <summary>
		/// IfcDoor
		/// </summary>
		Door = 17,
		/// <summary>
		/// IfcFooting
		/// </summary>
		Footing = 18,
		/// <summary>
		/// IfcMember
		/// </summary>
		Member = 19,
		/// <summary>
		/// IfcPile
		/// </summary>
		Pile = 20,
		/// <summary>
		/// IfcPlate
		/// </summary>
		Plate = 21,
		/// <summary>
		/// IfcRailing
		/// </summary>
		Railing = 22,
		/// <summary>
		/// IfcRamp
		/// </summary>
		Ramp = 23,
		/// <summary>
		/// IfcRampFlight
		/// </summary>
		RampFlight = 24,
		/// <summary>
		/// IfcRoof
		/// </summary>
		Roof = 25,
		/// <summary>
		/// IfcSlab
		/// </summary>
		Slab = 26,
		/// <summary>
		/// IfcStair
		/// </summary>
		Stair = 27,
		/// <summary>
		/// IfcStairFlight
		/// </summary>
		StairFlight = 28,
		/// <summary>
		/// IfcWall
		/// </summary>
		Wall = 29,
		/// <summary>
		/// IfcWallStandardCase
		/// </summary>
		WallStandardCase = 30,
		/// <summary>
		/// IfcWindow
		/// </summary>
		Window = 31,
		/// <summary>
		/// IfcDistributionElement.
		/// </summary>
		DistributionElement = 32,
		/// <summary>
		/// IfcDistributionControlElement.
		/// </summary>
		DistributionControlElement = 33,
		/// <summary>
		/// IfcDistributionFlowElement.
		/// </summary>
		DistributionFlowElement = 34,
		/// <summary>
		/// IfcDistributionChamberElement.
		/// </summary>
		DistributionChamberElement = 35,
		/// <summary>
		/// IfcEnergyConversionDevice.
		/// </summary>
		EnergyConversionDevice = 36,
		/// <summary>
		/// IfcFlowController.
		/// </summary>
		FlowController = 37,
		/// <summary>
		/// IfcElectricDistributionPoint.
		/// </summary>
		ElectricDistributionPoint = 38,
		/// <summary>
		/// IfcFlowFitting.
		/// </summary>
		FlowFitting = 39,
		/// <summary>
		/// IfcFlowMovingDevice.
		/// </summary>
		FlowMovingDevice = 40,
		/// <summary>
		/// IfcFlowSegment.
		/// </summary>
		FlowSegment = 41,
		/// <summary>
		/// IfcFlowStorageDevice.
		/// </summary>
		FlowStorageDevice = 42,
		/// <summary>
		/// IfcFlowTerminal.
		/// </summary>
		FlowTerminal = 43,
		/// <summary>
		/// IfcFlowTreatmentDevice.
		/// </summary>
		FlowTreatmentDevice = 44,
		/// <summary>
		/// IfcElectricalElement.
		/// </summary>
		ElectricalElement = 45,
		/// <summary>
		/// IfcElementAssembly.
		/// </summary>
		ElementAssembly = 46,
		/// <summary>
		/// IfcElementComponent.
		/// </summary>
		ElementComponent = 47,
		/// <summary>
		/// IfcDiscreteAccessory.
		/// </summary>
		DiscreteAccessory = 48,
		/// <summary>
		/// IfcFastener.
		/// </summary>
		Fastener = 49,
		/// <summary>
		/// IfcMechanicalFastener.
		/// </summary>
		MechanicalFastener = 50,
		/// <summary>
		/// IfcEquipmentElement.
		/// </summary>
		EquipmentElement = 51,
		/// <summary>
		/// IfcFeatureElement.
		/// </summary>
		FeatureElement = 52,
		/// <summary>
		/// IfcFeatureElementAddition.
		/// </summary>
		FeatureElementAddition = 53,
		/// <summary>
		/// IfcProjectionElement.
		/// </summary>
		ProjectionElement = 54,
		/// <summary>
		/// IfcFeatureElementSubtraction.
		/// </summary>
		FeatureElementSubtraction = 55,
		/// <summary>
		/// IfcEdgeFeature.
		/// </summary>
		EdgeFeature = 56,
		/// <summary>
		/// IfcChamferEdgeFeature.
		/// </summary>
		ChamferEdgeFeature = 57,
		/// <summary>
		/// IfcRoundedEdgeFeature.
		/// </summary>
		RoundedEdgeFeature = 58,
		/// <summary>
		/// IfcOpeningElement.
		/// </summary>
		OpeningElement = 59,
		/// <summary>
		/// IfcFurnishingElement.
		/// </summary>
		FurnishingElement = 60,
		/// <summary>
		/// IfcTransportElement.
		/// </summary>
		TransportElement = 61,
		/// <summary>
		/// IfcVirtualElement.
		/// </summary>
		VirtualElement = 62,
		/// <summary>
		/// IfcGrid.
		/// </summary>
		Grid = 63,
		/// <summary>
		/// IfcPort.
		/// </summary>
		Port = 64,
		/// <summary>
		/// IfcDistributionPort.
		/// </summary>
		DistributionPort = 65,
		/// <summary>
		/// IfcProxy.
		/// </summary>
		Proxy = 66,
		/// <summary>
		/// IfcSpatialStructureElement.
		/// </summary>
		SpatialStructureElement = 67,
		/// <summary>
		/// IfcBuilding.
		/// </summary>
		Building = 68,
		/// <summary>
		/// IfcBuildingStorey.
		/// </summary>
		BuildingStorey = 69,
		/// <summary>
		/// IfcSite.
		/// </summary>
		Site = 70,
		/// <summary>
		/// IfcSpace.
		/// </summary>
		Space = 71,
		/// <summary>
		/// IfcStructuralActivity.
		/// </summary>
		StructuralActivity = 72,
		/// <summary>
		/// IfcStructuralAction.
		/// </summary>
		StructuralAction = 73,
		/// <summary>
		/// IfcStructuralLinearAction.
		/// </summary>
		StructuralLinearAction = 74,
		/// <summary>
		/// IfcStructuralLinearActionVarying.
		/// </summary>
		StructuralLinearActionVarying = 75,
		/// <summary>
		/// IfcStructuralPlanarAction.
		/// </summary>
		StructuralPlanarAction = 76,
		/// <summary>
		/// IfcStructuralPlanarActionVarying.
		/// </summary>
		StructuralPlanarActionVarying = 77,
		/// <summary>
		/// IfcStructuralPointAction.
		/// </summary>
		StructuralPointAction = 78,
		/// <summary>
		/// IfcStructuralReaction.
		/// </summary>
		StructuralReaction = 79,
		/// <summary>
		/// IfcStructuralPointReaction.
		/// </summary>
		StructuralPointReaction = 80,
		/// <summary>
		/// IfcStructuralItem.
		/// </summary>
		StructuralItem = 81,
		/// <summary>
		/// IfcStructuralConnection.
		/// </summary>
		StructuralConnection = 82,
		/// <summary>
		/// IfcStructuralCurveConnection.
		/// </summary>
		StructuralCurveConnection = 83,
		/// <summary>
		/// IfcStructuralPointConnection.
		/// </summary>
		StructuralPointConnection = 84,
		/// <summary>
		/// IfcStructuralSurfaceConnection.
		/// </summary>
		StructuralSurfaceConnection = 85,
		/// <summary>
		/// IfcStructuralMember.
		/// </summary>
		StructuralMember = 86,
		/// <summary>
		/// IfcStructuralCurveMember.
		/// </summary>
		StructuralCurveMember = 87,
		/// <summary>
		/// IfcStructuralCurveMemberVarying.
		/// </summary>
		StructuralCurveMemberVarying = 88,
		/// <summary>
		/// IfcStructuralSurfaceMember.
		/// </summary>
		StructuralSurfaceMember = 89,
		/// <summary>
		/// IfcStructuralSurfaceMemberVarying.
		/// </summary>
		StructuralSurfaceMemberVarying = 90,
		/// <summary>
		/// IfcProject.
		/// </summary>
		Project = 91,
		/// <summary>
		/// IfcGroup.
		/// </summary>
		Group = 92,
		/// <summary>
		/// IfcSystem.
		/// </summary>
		System = 93,
		/// <summary>
		/// IfcZone.
		/// </summary>
		Zone = 94,
		/// <summary>
		/// IfcElectricCircuit.
		/// </summary>
		ElectricalCircuit = 95,
		Auto = 96,
		Header = 97,
		Unknown = 98,
		SlabElementedCase = 99,
		SlabStandardCase = 100,
		BeamStandardCase = 101,
		ColumnStandardCase = 102,
		DoorStandardCase = 103,
		WindowStandardCase = 104,
		FoundationPile = 105,
		GridAxis = 106,
		Furniture = 107,
		VoidingElement = 108,
		AssemblyPlace = 109,
		RationalAssemblyPlace = 110,
		Polyline = 111,
		TrimCurve = 112,
		CompositeCurve = 113,
		Circle = 114,
		Arc = 115,
		Post = 116,
		PipeSegment = 117,
		PipeFitting = 118,
		MemberStandAlone = 119,
		PlateStandAlone = 120,
		RationalSpline = 121,
		Tube = 122,
		NativeRepresentation = 123,
		PointCloud = 124,
		Bridge = 125,
		BridgePart = 126,
		CaissonFoundation = 127,
		FillElementProxy = 128,
		SpatialUnknown = 129,
		BuildingStoreyUnknown = 130,
		SpatialZoneUnknown = 131,
		ChamferPlate = 132,
		TextLiteralWithExtent = 133,
		DimensionCurveDirectedCallout = 134,
		AnnotationSurface = 135,
		Point = 136,
		AnnotationFillArea = 137,
		AnnotationFillAreaOccurrence = 138,
		AnnotationCurveOccurrence = 139,
		ElectricDistributionBoard = 140,
		ElectricFlowStorageDevice = 141,
		ElectricGenerator = 142,
		ElectricMotor = 143,
		ElectricMotorStarter = 144,
		ElectricTimeControl = 145,
		ElementQuantity = 146,
		CoveringType = 147
    }
}
