/*
 * Turns a native reference-object class record, which holds a format code and a class code, into a
 * managed class object. FromNative picks the managed wrapper by format. For IFC, DWG and DGN it
 * passes the class code through a per-format mapper that matches native enum constants one by one
 * to managed ones, while WebViewerXml codes are cast straight across. Each of the three mappers
 * starts from Auto and overwrites it only on a matching case, so an unrecognised class code gives
 * Auto and an unrecognised format gives null. No state is kept between calls.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Holds only static members and no fields, so it is never instantiated in the shown code and
    /// works purely as a container for the conversion functions.
    /// </summary>
    internal struct ReferenceObjectClassConverter
    {
        /// <summary>
        /// Builds the managed class from the native format and class value. Formats without a
        /// managed class (Cadmatic) give null.
        /// </summary>
        public static unsafe ReferenceObjectClass FromNative(ImportCommon.ReferenceObjectClass* nativeClass)
        {
            // The pointer is dereferenced without a null check, so callers must pass a valid
            // native record. The single Class field is read as a different native enum depending
            // on which format case is taken.
            switch ((ReferenceObjectFormat)nativeClass->Format)
            {
                case ReferenceObjectFormat.Ifc:
                    // Example: Format IFC with Class IFCBEAM goes through
                    // CreateReferenceObjectTypeIfc, which returns Beam, and that is wrapped in a
                    // ReferenceObjectClassIfc.
                    return new ReferenceObjectClassIfc(CreateReferenceObjectTypeIfc((ImportCommon.AttributeClassIFC_e)nativeClass->Class));
                case ReferenceObjectFormat.Dwg:
                    // Same pattern as IFC, but the class code is reinterpreted as the DWG native
                    // enum before mapping.
                    return new ReferenceObjectClassDwg(CreateReferenceObjectTypeDwg((ImportCommon.AttributeClassDWG_e)nativeClass->Class));
                case ReferenceObjectFormat.Dgn:
                    // DGN codes go through their own mapper, which has far fewer cases than the
                    // IFC and DWG ones.
                    return new ReferenceObjectClassDgn(CreateReferenceObjectTypeDgn((ImportCommon.AttributeClassDGN_e)nativeClass->Class));
                case ReferenceObjectFormat.WebViewerXml:
                    // Unlike the other formats there is no mapping function here. The managed enum
                    // receives the native integer unchanged, so its members must hold the same
                    // numeric values as the native ones. A code with no matching member becomes an
                    // unnamed enum value, not Auto.
                    return new ReferenceObjectClassWebViewerXml((ReferenceObjectTypeWebViewerXml)nativeClass->Class);
            }
            // Reached for every format value not handled above, including codes that match no
            // ReferenceObjectFormat member at all.
            return null;
        }

        /// <summary>
        /// Matches native IFC constants by name rather than by numeric value, so the two enums may
        /// be ordered differently without breaking the translation. Adding a native IFC class needs
        /// a new case here, or that class silently comes back as Auto.
        /// </summary>
        static ReferenceObjectTypeIfc CreateReferenceObjectTypeIfc(ImportCommon.AttributeClassIFC_e nativeObjectClass)
        {
            // Fallback result: any native value with no case below returns Auto and cannot be told
            // apart from a genuine IFCAUTO.
            ReferenceObjectTypeIfc rereferenceObjectClass = ReferenceObjectTypeIfc.Auto;
            switch (nativeObjectClass)
            {
                case ImportCommon.AttributeClassIFC_e.IFCAUTO:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Auto;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCHEADER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Header;
                    break;
                // IFCUNKNOWN has its own managed member, so an explicitly unknown object stays
                // distinct from the Auto fallback.
                case ImportCommon.AttributeClassIFC_e.IFCUNKNOWN:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Unknown;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCWALL:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Wall;
                    break;
                // The "standard case" native variants each map to their own managed member rather
                // than being folded into the base element. The same holds for slab, beam, column,
                // door and window below.
                case ImportCommon.AttributeClassIFC_e.IFCWALLSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.WallStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSLAB:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Slab;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSLABELEMENTEDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.SlabElementedCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSLABSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.SlabStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBEAM:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Beam;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBEAMSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.BeamStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCOLUMN:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Column;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCOLUMNSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ColumnStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTAIR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Stair;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTAIRFLIGHT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StairFlight;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCRAMP:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Ramp;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCRAMPFLIGHT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.RampFlight;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCROOF:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Roof;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCURTAINWALL:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.CurtainWall;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCDOOR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Door;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCDOORSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.DoorStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCWINDOW:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Window;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCWINDOWSTANDARDCASE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.WindowStandardCase;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSPACE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Space;
                    break;
                // BuildingElementProxy is kept as a separate class instead of being merged into
                // any specific element kind.
                case ImportCommon.AttributeClassIFC_e.IFCBUILDINGELEMENTPROXY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.BuildingElementProxy;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPILE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Pile;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFOUNDATIONPILE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FoundationPile;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCGRID:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Grid;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCGRIDAXIS:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.GridAxis;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSITE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Site;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBUILDING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Building;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBUILDINGSTOREY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.BuildingStorey;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCDISCRETEACCESSORY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.DiscreteAccessory;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFASTENER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Fastener;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCMECHANICALFASTENER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.MechanicalFastener;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPLATE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Plate;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFOOTING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Footing;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCMEMBER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Member;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFURNISHINGELEMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FurnishingElement;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFURNITURE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Furniture;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCRAILING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Railing;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFLOWTERMINAL:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FlowTerminal;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFLOWSEGMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FlowSegment;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFLOWFITTING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FlowFitting;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCTENDON:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Tendon;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCTENDONANCHOR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.TendonAnchor;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCREINFORCINGBAR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ReinforcingBar;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCOPENINGELEMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.OpeningElement;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCVOIDINGELEMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.VoidingElement;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPROJECTIONELEMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ProjectionElement;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCZONE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Zone;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCASSEMBLYPLACE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.AssemblyPlace;
                    break;
                // The native constant is spelled IFCRATIONELMENTASSEMBLYPLACE while the managed
                // member is RationalAssemblyPlace, so a text search for one name will not find the
                // other.
                case ImportCommon.AttributeClassIFC_e.IFCRATIONELMENTASSEMBLYPLACE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.RationalAssemblyPlace;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPOLYLINE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Polyline;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCTRIMCURVE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.TrimCurve;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCOMPOSITECURVE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.CompositeCurve;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCIRCLE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Circle;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCARC:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Arc;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPOST:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Post;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPIPESEGMENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.PipeSegment;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPIPEFITTING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.PipeFitting;
                    break;
                // The StandAlone variants for member and plate map to members separate from Member
                // and Plate, so consumers see them as different classes.
                case ImportCommon.AttributeClassIFC_e.IFCMEMBERSTANDALONE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.MemberStandAlone;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPLATESTANDALONE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.PlateStandAlone;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCRATIONALSPLINE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.RationalSpline;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCTUBE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Tube;
                    break;
                // NativeRepresentation and PointCloud are carried through like any element class,
                // with no special handling in this converter.
                case ImportCommon.AttributeClassIFC_e.IFCNATIVEREPRESENTATION:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.NativeRepresentation;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPOINTCLOUD:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.PointCloud;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBRIDGE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Bridge;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBRIDGEPART:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.BridgePart;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCAISSONFOUNDATION:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.CaissonFoundation;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCFILLELEMENTPROXY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.FillElementProxy;
                    break;
                // The three *_UNKNOWN spatial constants each keep a distinct managed member rather
                // than collapsing into Unknown.
                case ImportCommon.AttributeClassIFC_e.IFCSPATIAL_UNKNOWN:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.SpatialUnknown;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCBUILDINGSTOREY_UNKNOWN:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.BuildingStoreyUnknown;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSPATIALZONE_UNKNOWN:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.SpatialZoneUnknown;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCHAMFERPLATE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ChamferPlate;
                    break;
                // The annotation-related constants from here on map one to one by matching names.
                case ImportCommon.AttributeClassIFC_e.IFCTEXTLITERALWITHEXTENT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.TextLiteralWithExtent;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCDIMENSIONCURVEDIRECTEDCALLOUT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.DimensionCurveDirectedCallout;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCANNOTATIONSURFACE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.AnnotationSurface;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCPOINT:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Point;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCANNOTATIONFILLAREA:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.AnnotationFillArea;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCANNOTATIONFILLAREAOCCURRENCE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.AnnotationFillAreaOccurrence;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCANNOTATIONCURVEOCCURRENCE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.AnnotationCurveOccurrence;
                    break;
                // The electric equipment classes are mapped one to one and have no shared group
                // value.
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICDISTRIBUTIONBOARD:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricDistributionBoard;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICFLOWSTORAGEDEVICE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricFlowStorageDevice;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICGENERATOR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricGenerator;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICMOTOR:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricMotor;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICMOTORSTARTER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricMotorStarter;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELECTRICTIMECONTROL:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElectricTimeControl;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCELEMENTQUANTITY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElementQuantity;
                    break;
                // The structural analysis member classes keep their "varying" variants as separate
                // members.
                case ImportCommon.AttributeClassIFC_e.IFCSTRUCTURALCURVEMEMBER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StructuralCurveMember;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTRUCTURALCURVEMEMBERVARYING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StructuralCurveMemberVarying;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTRUCTURALLINEARACTION:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StructuralLinearAction;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTRUCTURALSURFACEMEMBER:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StructuralSurfaceMember;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCSTRUCTURALSURFACEMEMBERVARYING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.StructuralSurfaceMemberVarying;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCOVERING:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.Covering;
                    break;
                case ImportCommon.AttributeClassIFC_e.IFCCOVERINGTYPE:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.CoveringType;
                    break;
                // Last IFC case. Values past this point in the native enum, if any exist, fall
                // through to the Auto set at the top.
                case ImportCommon.AttributeClassIFC_e.IFCELEMENTASSEMBLY:
                    rereferenceObjectClass = ReferenceObjectTypeIfc.ElementAssembly;
                    break;
            }
            return rereferenceObjectClass;
        }

        /// <summary>
        /// DGN mapper with the same shape as the IFC one: default Auto, overwritten only on an
        /// exact constant match, so an unlisted native value returns Auto.
        /// </summary>
        static ReferenceObjectTypeDgn CreateReferenceObjectTypeDgn(ImportCommon.AttributeClassDGN_e nativeObjectClass)
        {
            // The starting value doubles as the result for any unmatched class code.
            ReferenceObjectTypeDgn rereferenceObjectClass = ReferenceObjectTypeDgn.Auto;
            switch (nativeObjectClass)
            {
                case ImportCommon.AttributeClassDGN_e.DGNAUTO:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Auto;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNGROUP:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Group;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNPOLYGON:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Polygon;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNLINESTRING:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.LineString;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNTEXT:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Text;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Line;
                    break;
                // DGNARC maps to a DGN-specific Arc member, which is separate from the IFC and DWG
                // Arc members because each format has its own enum type.
                case ImportCommon.AttributeClassDGN_e.DGNARC:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Arc;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNDIMENSION:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.Dimension;
                    break;
                // Shared-cell definitions and references map to two different members, so a caller
                // can still tell a definition apart from its placement.
                case ImportCommon.AttributeClassDGN_e.DGNSHAREDCELLDEF:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.SharedCellDef;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNSHAREDCELLREF:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.SharedCellRef;
                    break;
                // The native BSPLINESURFACE constant becomes BsplineSurface, with only the first
                // letter capitalised.
                case ImportCommon.AttributeClassDGN_e.DGNBSPLINESURFACE:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.BsplineSurface;
                    break;
                case ImportCommon.AttributeClassDGN_e.DGNPOINTSTRING:
                    rereferenceObjectClass = ReferenceObjectTypeDgn.PointString;
                    break;
            }
            return rereferenceObjectClass;
        }

        /// <summary>
        /// DWG mapper following the same default-Auto rule. It also renames several native
        /// constants, for example by adding an underscore prefix or changing the spelling, so a
        /// search by managed name alone will not find every native counterpart.
        /// </summary>
        static ReferenceObjectTypeDwg CreateReferenceObjectTypeDwg(ImportCommon.AttributeClassDWG_e nativeObjectClass)
        {
            // Any DWG class code not listed below, including values added natively later, comes
            // back as Auto.
            ReferenceObjectTypeDwg rereferenceObjectClass = ReferenceObjectTypeDwg.Auto;
            switch (nativeObjectClass)
            {
                case ImportCommon.AttributeClassDWG_e.DWGAUTO:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Auto;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGARC:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Arc;
                    break;
                // The 3D members are named with a leading underscore because C# identifiers cannot
                // begin with a digit.
                case ImportCommon.AttributeClassDWG_e.DWG3DFACE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DFace;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWG3DMESH:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DMesh;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWG3DPOINT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DPoint;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWG3DPOLYGON:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DPolygon;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWG3DSOLID:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DSolid;
                    break;
                // DWGATTDEF maps to AttrDef, whose spelling adds an "r" that the native name does
                // not have.
                case ImportCommon.AttributeClassDWG_e.DWGATTDEF:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.AttrDef;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGATTRIB:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Attrib;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGBODY:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Body;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGBLOCKREF:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.BlockRef;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGCIRCLE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Circle;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGDIMENSION:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Dimension;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGELLIPSE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Ellipse;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGHATCH:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Hatch;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGIMAGE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Image;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGLEADER:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Leader;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Line;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGMLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.MLine;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGMTEXT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.MText;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGPOINT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Point;
                    break;
                // PointCloud and PointCloudEx are separate native classes and stay separate here.
                case ImportCommon.AttributeClassDWG_e.DWGPOINTCLOUD:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.PointCloud;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGPOINTCLOUDEX:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.PointCloudEx;
                    break;
                // DWGPOLYLINE maps to PolyLine, while the next case, DWGPPOLYLINE, maps to
                // _3DPolyline. The two names differ only by one letter on the native side, so take
                // care when editing these cases.
                case ImportCommon.AttributeClassDWG_e.DWGPOLYLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.PolyLine;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGPPOLYLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg._3DPolyline;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGROUND:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Round;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGSEQEND:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.SeqEnd;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGSHAPE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Shape;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGTEXT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Text;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGTOLERANCE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Tolerance;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGTRACE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Trace;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGVERTEX:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Vertex;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGVIEWPORT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.ViewPort;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGWIPEOUT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.WipeOut;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGXLINE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.XLine;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGARCALIGNEDTEXT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.ArcAlignedText;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGFACERECORD:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.FaceRecord;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGHELIX:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Helix;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGLARGERADIALDIMENSION:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.LargeRadialDimension;
                    break;
                // Layer information records are treated as an object class by this mapping,
                // alongside the geometric entities.
                case ImportCommon.AttributeClassDWG_e.DWGLAYERINFORMATION:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.LayerInformation;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGNESTEDARC:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.NestedArc;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGPOINTMAPTABLE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.PointMapTable;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGPOINTTEXT:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.PointText;
                    break;
                // The UCS-related constants map to three separate members that differ only by
                // suffix.
                case ImportCommon.AttributeClassDWG_e.DWGUCS:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Ucs;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGUCSPERSPECTIVE:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.UcsPerspective;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGUCSPLANVARIABLEDIMENSION:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.UcsPlanVariableDimension;
                    break;
                // The generic, 2D, 3D and mesh vertex constants each map to their own member. The
                // earlier DWGVERTEX case maps to the generic Vertex.
                case ImportCommon.AttributeClassDWG_e.DWGVERTEX2D:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Vertex2D;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGVERTEX3D:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.Vertex3D;
                    break;
                case ImportCommon.AttributeClassDWG_e.DWGVERTEXMESH:
                    rereferenceObjectClass = ReferenceObjectTypeDwg.VertexMesh;
                    break;
            }

            // Returns either the matched member or the Auto default. This method never returns any
            // other value.
            return rereferenceObjectClass;
        }
    }
}
