// Stands in for the native engine's declarations that Tekla.ModelSharingFoundation.Data.Interop uses:
// the ImportSDK / ImportCommon import engine, GeometryObjectLib, the C++ runtime (NativeRuntime), and the
// Z-KIT renderer's handle and value types. Blocks handed across are opaque; the engine keeps its state
// behind them (see Heap).
using System;

namespace ImportSDK
{
    public struct AttributeCursor { }
    public struct CacheInfo { }
    public struct CacheInfoContainer { }
    public struct DrawableCursor { }
    public struct ForeignObjectCursor { }
    public enum ForeignObjectID_e { eFOI_INVALID }
    public struct ForeignObjectImportDB { }
    public struct ForeignObjectManager { }
    public struct HierarchyCursor { }
    public struct LayerCursor { }
    public struct LogCursor2
    {
        public enum Level_t { eLL_ERROR, eLL_INFO, eLL_UNDEFINED, eLL_UNSUPPORTED, eLL_WARNING }
        public enum Type_t { eLT_BAD_STREAM_CLASS, eLT_BAD_STREAM_VERSION, eLT_FACET_CACHE_ABUSE, eLT_INCOMPLETE_CACHE, eLT_INVALID_COLOR, eLT_INVALID_DATA, eLT_INVALID_LOCATION, eLT_INVALID_MATERIAL, eLT_INVALID_NORMAL, eLT_INVALID_NUMBER, eLT_INVALID_ORIENTATION, eLT_INVALID_POINTER, eLT_INVALID_SESSION_ID, eLT_INVALID_TEXTURE, eLT_INVALID_TRANSPARENCY, eLT_INVALID_WIRE_NODE, eLT_STREAM_TOO_NEW, eLT_STREAM_TOO_OLD, eLT_TRIMMED_STRING }
    }
    public struct MaterialCursor { }
    public enum MaterialID_e { eMI_INVALID }
    public struct PluginInfo { }
    public struct PluginInfoContainer { }
    public struct ReferenceFile { }
    public enum ReferenceFileID_e { eRFI_INVALID }
    public struct SolidCursor { }
    public struct ZKitGeometry { }
}

namespace ImportCommon
{
    public enum AttributeClassDGN_e { DGNARC, DGNAUTO, DGNBSPLINESURFACE, DGNDIMENSION, DGNGROUP, DGNLINE, DGNLINESTRING, DGNPOINTSTRING, DGNPOLYGON, DGNSHAREDCELLDEF, DGNSHAREDCELLREF, DGNTEXT }
    public enum AttributeClassDWG_e { DWG3DFACE, DWG3DMESH, DWG3DPOINT, DWG3DPOLYGON, DWG3DSOLID, DWGARC, DWGARCALIGNEDTEXT, DWGATTDEF, DWGATTRIB, DWGAUTO, DWGBLOCKREF, DWGBODY, DWGCIRCLE, DWGDIMENSION, DWGELLIPSE, DWGFACERECORD, DWGHATCH, DWGHELIX, DWGIMAGE, DWGLARGERADIALDIMENSION, DWGLAYERINFORMATION, DWGLEADER, DWGLINE, DWGMLINE, DWGMTEXT, DWGNESTEDARC, DWGPOINT, DWGPOINTCLOUD, DWGPOINTCLOUDEX, DWGPOINTMAPTABLE, DWGPOINTTEXT, DWGPOLYLINE, DWGPPOLYLINE, DWGROUND, DWGSEQEND, DWGSHAPE, DWGTEXT, DWGTOLERANCE, DWGTRACE, DWGUCS, DWGUCSPERSPECTIVE, DWGUCSPLANVARIABLEDIMENSION, DWGVERTEX, DWGVERTEX2D, DWGVERTEX3D, DWGVERTEXMESH, DWGVIEWPORT, DWGWIPEOUT, DWGXLINE }
    public enum AttributeClassIFC_e { IFCANNOTATIONCURVEOCCURRENCE, IFCANNOTATIONFILLAREA, IFCANNOTATIONFILLAREAOCCURRENCE, IFCANNOTATIONSURFACE, IFCARC, IFCASSEMBLYPLACE, IFCAUTO, IFCBEAM, IFCBEAMSTANDARDCASE, IFCBRIDGE, IFCBRIDGEPART, IFCBUILDING, IFCBUILDINGELEMENTPROXY, IFCBUILDINGSTOREY, IFCBUILDINGSTOREY_UNKNOWN, IFCCAISSONFOUNDATION, IFCCHAMFERPLATE, IFCCIRCLE, IFCCOLUMN, IFCCOLUMNSTANDARDCASE, IFCCOMPOSITECURVE, IFCCOVERING, IFCCOVERINGTYPE, IFCCURTAINWALL, IFCDIMENSIONCURVEDIRECTEDCALLOUT, IFCDISCRETEACCESSORY, IFCDOOR, IFCDOORSTANDARDCASE, IFCELECTRICDISTRIBUTIONBOARD, IFCELECTRICFLOWSTORAGEDEVICE, IFCELECTRICGENERATOR, IFCELECTRICMOTOR, IFCELECTRICMOTORSTARTER, IFCELECTRICTIMECONTROL, IFCELEMENTASSEMBLY, IFCELEMENTQUANTITY, IFCFASTENER, IFCFILLELEMENTPROXY, IFCFLOWFITTING, IFCFLOWSEGMENT, IFCFLOWTERMINAL, IFCFOOTING, IFCFOUNDATIONPILE, IFCFURNISHINGELEMENT, IFCFURNITURE, IFCGRID, IFCGRIDAXIS, IFCHEADER, IFCMECHANICALFASTENER, IFCMEMBER, IFCMEMBERSTANDALONE, IFCNATIVEREPRESENTATION, IFCOPENINGELEMENT, IFCPILE, IFCPIPEFITTING, IFCPIPESEGMENT, IFCPLATE, IFCPLATESTANDALONE, IFCPOINT, IFCPOINTCLOUD, IFCPOLYLINE, IFCPOST, IFCPROJECTIONELEMENT, IFCRAILING, IFCRAMP, IFCRAMPFLIGHT, IFCRATIONALSPLINE, IFCRATIONELMENTASSEMBLYPLACE, IFCREINFORCINGBAR, IFCROOF, IFCSITE, IFCSLAB, IFCSLABELEMENTEDCASE, IFCSLABSTANDARDCASE, IFCSPACE, IFCSPATIALZONE_UNKNOWN, IFCSPATIAL_UNKNOWN, IFCSTAIR, IFCSTAIRFLIGHT, IFCSTRUCTURALCURVEMEMBER, IFCSTRUCTURALCURVEMEMBERVARYING, IFCSTRUCTURALLINEARACTION, IFCSTRUCTURALSURFACEMEMBER, IFCSTRUCTURALSURFACEMEMBERVARYING, IFCTENDON, IFCTENDONANCHOR, IFCTEXTLITERALWITHEXTENT, IFCTRIMCURVE, IFCTUBE, IFCUNKNOWN, IFCVOIDINGELEMENT, IFCWALL, IFCWALLSTANDARDCASE, IFCWINDOW, IFCWINDOWSTANDARDCASE, IFCZONE }
    public enum AttributeType_t { eAT_NONE, eAT_PRODUCT, eAT_PSET_CUSTOM, eAT_GRID_AXIS }
    public struct CalculatedGeometryValues_s { }
    public struct ExternalGUID
    {
        public struct TSGUID_t { public Guid Guid; }
        public enum Type_t { eGUID_INVALID, eGUID_TS, eGUID_CADMATIC, eGUID_SPATIAL_HASH }
    }
    public struct ExternalVersion
    {
        public enum Type_t {  }
    }
    /// <summary>Values follow Data.FaceSideBinding.</summary>
    public enum FaceSideBinding_s { eFSB_SINGLE_SIDED, eFSB_DOUBLE_SIDED, eFSB_FRONT_FACE, eFSB_BACK_FACE }
    /// <summary>Values follow Data.DrawableGeometryType.</summary>
    public enum GeoType_t { eGT_INVALID, eGT_TRIMESH, eGT_POINTSET, eGT_SWEPTDISK }
    public enum HierarchyRelationType_e { eHRT_AttachedToAdded, eHRT_AttachedToRemoved, eHRT_InstanceGroupToRepresentationInstance, eHRT_InstanceOf, eHRT_InstancePartial, eHRT_MeshContains, eHRT_ReferenceTo, eHRT_IfcSpatialHierarchy, eHRT_IfcSpatialContainment, eHRT_IfcElementAssembly }
    public struct IFC2X3Property
    {
        public enum Type_t { eType_COMPLEX, eType_SIMPLE }
    }
    public struct IFC2X3PropertyComplex { }
    public struct IFC2X3PropertySet { }
    public struct IFC2X3PropertySingleValue
    {
        public enum Logical_s { eLOGICAL_FALSE, eLOGICAL_TRUE, eLOGICAL_UNKNOWN }
        public enum ValueType_t { eVT_STRING, eVT_INTEGER, eVT_REAL, eVT_LOGICAL }
    }
    public enum IFC2X3_GridAxisType_e { eAXIS_CURVE_IN, eAXIS_CURVE_OUT, eAXIS_CURVE_SECONDARY }
    /// <summary>Start and End are x, y, z in millimetres.</summary>
    public unsafe struct IFC2X3_GridAxis_s { public char* AxisTag; public IFC2X3_GridAxisType_e AxisType; public double* Start; public double* End; }
    public struct IFC2X3_MaterialLayerSetUsage_s { }
    public struct IFC2X3_Material_s { }
    public enum IFC2X3_OwnerHistoryChangeAction_s { eOWNER_HISTORY_CHANGE_ACTION_ADDED, eOWNER_HISTORY_CHANGE_ACTION_DELETED, eOWNER_HISTORY_CHANGE_ACTION_MODIFIED, eOWNER_HISTORY_CHANGE_ACTION_NONE }
    public enum IFC2X3_OwnerHistoryState_s { eOWNER_HISTORY_STATE_ADDED, eOWNER_HISTORY_STATE_DELETED, eOWNER_HISTORY_STATE_MODIFIED, eOWNER_HISTORY_STATE_NONE, eOWNER_HISTORY_STATE_NOT_MODIFIED }
    public unsafe struct IFC2X3_PSet_Custom_s { public Guid Guid; public char* Name; public char* Description; public IFC2X3PropertySet* Properties; }
    public struct IFC2X3_ParametricObject_AsymmetricIShapeProfile_s { }
    public struct IFC2X3_ParametricObject_CShapeProfile_s { }
    public struct IFC2X3_ParametricObject_CircleHollowProfile_s { }
    public struct IFC2X3_ParametricObject_CircleProfile_s { }
    public struct IFC2X3_ParametricObject_EllipseProfile_s { }
    public struct IFC2X3_ParametricObject_IShapeProfile_s { }
    public struct IFC2X3_ParametricObject_LShapeProfile_s { }
    public struct IFC2X3_ParametricObject_RectangleHollowProfile_s { }
    public struct IFC2X3_ParametricObject_RectangleProfile_s { }
    public struct IFC2X3_ParametricObject_RoundedRectangleProfile_s { }
    public struct IFC2X3_ParametricObject_TShapeProfile_s { }
    public struct IFC2X3_ParametricObject_TrapeziumProfile_s { }
    public struct IFC2X3_ParametricObject_UShapeProfile_s { }
    public struct IFC2X3_ParametricObject_ZShapeProfile_s { }
    /// <summary>Dates as seconds since 1970 UTC; LastModifiedDate is null when unset.</summary>
    public unsafe struct IFC2X3_OwnerHistory_s
    {
        public char* PersonId; public char* OrganizationName; public char* Version; public char* ApplicationFullName; public char* ApplicationIdentifier;
        public IFC2X3_OwnerHistoryState_s State; public IFC2X3_OwnerHistoryChangeAction_s ChangeAction; public long CreationDate; public long* LastModifiedDate;
    }
    /// <summary>OwnerHistory is null when the file has none.</summary>
    public unsafe struct IFC2X3_Product_s { public char* Name; public char* Description; public char* ObjectType; public IFC2X3_OwnerHistory_s* OwnerHistory; }
    public struct ParametricObject_CustomProfile_s { }
    public enum ProgressStatus_e { ePS_WAIT, ePS_LOADING, ePS_CACHING, ePS_LOADED, ePS_FAILED, ePS_CANCELED }
    /// <summary>Format as ReferenceObjectFormat; Class as the format's AttributeClass*_e value.</summary>
    public struct ReferenceObjectClass { public int Format; public int Class; }
    public struct SystemTime_s { public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; }
    public struct WebViewerXML_s { }
}

namespace GeometryObjectLib
{
    public struct Arc3D { }
    public struct CompositeCurve3D { }
    public struct Contour { }
    public struct ContourEdge { }
    public struct ContourEdgeArc { }
    public struct ContourEdgePolyline { }
    public struct ContourWithHoles { }
    public struct Curve3D { }
    public struct Polyline3D { }
    public struct Transform { }
    public struct Vertex { public double X, Y, Z; }
    public struct Vertex2D { public double X, Y; }
}

namespace NativeRuntime
{
    public struct ControlBlock { }
    public struct DoubleBuffer { }
    public struct IntBuffer { }
    public struct MapContext { }
    public struct MapNode { }
    public struct MapTreeHead { }
    public struct NativeBlock { }
    public struct VectorBase { }
    public struct _Container_base0 { }
    public struct _Container_base12 { }
    public struct exception { }
    public struct ht { }
    public struct io { }
    public struct ip { }
    public struct iu { }
    public struct locale
    {
        public struct id { }
    }
}

namespace a
{
    public struct ClashCheckResultSink { }
}

public enum dz_error_t { DZ_OK }
public enum dz_projectiontype_e { dz_projectiontype_perspective, dz_projectiontype_orthogonal }
public enum dz_materiallinewidth_t { DZ_MATERIALLINEWIDTH_1, DZ_MATERIALLINEWIDTH_2, DZ_MATERIALLINEWIDTH_4, DZ_MATERIALLINEWIDTH_8 }
public enum dz_interactortype_e { }
public enum dz_lighttype_t { }
public enum dz_materialshininess_t { DZ_MATERIALSHININESS_NONE, DZ_MATERIALSHININESS_LOW, DZ_MATERIALSHININESS_MEDIUM, DZ_MATERIALSHININESS_HIGH }
public enum dz_renderingdevicetype_e { }
public enum dz_scenetype_e { }
public enum dz_viewtype_e { }
public enum dzg_cursortype_t { }
public enum dzg_interactormode_t { }
public enum gll_result_t { GLL_OK }
public enum gll_gridlinestate_t { GLL_NORMAL, GLL_HIGHLIGHTED, GLL_SELECTED }
public enum red_projection_e { RED_PROJECTION_3D, RED_PROJECTION_25D }
public enum BitmapFontCharset_t { }
public enum ReferenceObjectCustomMaterial_e { }
public enum RedlineZkitID { REDLINE_ZKIT_INVALID_ID = -1 }
public enum DynamiClippingPlaneState_e { Normal, Selected, Dragging }
public enum ForeignObjectState_e
{
    eFOS_DEFAULT, eFOS_HIGHLIGHTED, eFOS_SELECTED, eFOS_HIGHLIGHTED_SELECTED, eFOS_WIREFRAME, eFOS_HIDDEN, eFOS_TRANSPARENT, eFOS_GHOST,
    eFOS_WIREFRAME_HIGHLIGHTED, eFOS_WIREFRAME_SELECTED, eFOS_WIREFRAME_HIGHLIGHTED_SELECTED, eFOS_TRANSPARENT_HIGHLIGHTED,
    eFOS_TRANSPARENT_SELECTED, eFOS_TRANSPARENT_HIGHLIGHTED_SELECTED
}

public struct dz_color_t { public float r, g, b, a; }
public struct dz_vector_t { public double x, y, z; }
public struct ZKitModel { }
public struct ZKitPicker { }
public struct ZKitBitmapRenderer { }
public struct ZKitSymbolLibrary2D { }
public struct ZKitWindowWin32 { }
public struct RedliningZkit
{
    public enum VisualStyle_e { REDLINE_ZKIT_VISUALSTYLE_HIDDEN, REDLINE_ZKIT_VISUALSTYLE_NORMAL, REDLINE_ZKIT_VISUALSTYLE_HIGHLIGHTED, REDLINE_ZKIT_VISUALSTYLE_SELECTED }
}
public struct ras_image_s { }
public struct red_point2d_t { public double x, y; }
public struct red_point3d_t { public double x, y, z; }
public struct red_line2d_t { public red_point2d_t start, end; }
public struct red_line3d_t { public red_point3d_t start, end; }
public struct dzg_cursorcustomline_t { public double x1, y1, z1, x2, y2, z2; }
public struct dzg_layerobjecttriangle_t { }
public struct dzg_layersymbolline_t { }
public struct tagRECT { }
public struct _ICONINFO { }
public struct _s__ThrowInfo { }
public struct _EXCEPTION_POINTERS { }

// Z-KIT object handles: 0 is no object.
public struct dz_world_t
{
    public static readonly dz_world_t DZ_INVALID_WORLD_ID;
    private readonly int id;
    public dz_world_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_world_t a, dz_world_t b) { return a.id == b.id; }
    public static bool operator !=(dz_world_t a, dz_world_t b) { return a.id != b.id; }
    public static explicit operator int(dz_world_t h) { return h.id; }
    public static explicit operator dz_world_t(int id) { return new dz_world_t(id); }
}
public struct dz_window_t
{
    public static readonly dz_window_t DZ_INVALID_ID;
    private readonly int id;
    public dz_window_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_window_t a, dz_window_t b) { return a.id == b.id; }
    public static bool operator !=(dz_window_t a, dz_window_t b) { return a.id != b.id; }
    public static explicit operator int(dz_window_t h) { return h.id; }
    public static explicit operator dz_window_t(int id) { return new dz_window_t(id); }
}
public struct dz_scene_t
{
    public static readonly dz_scene_t DZ_INVALID_SCENE_ID;
    private readonly int id;
    public dz_scene_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_scene_t a, dz_scene_t b) { return a.id == b.id; }
    public static bool operator !=(dz_scene_t a, dz_scene_t b) { return a.id != b.id; }
    public static explicit operator int(dz_scene_t h) { return h.id; }
    public static explicit operator dz_scene_t(int id) { return new dz_scene_t(id); }
}
public struct dz_scenecontext_t
{
    public static readonly dz_scenecontext_t DZ_INVALID_CONTEXT_ID;
    private readonly int id;
    public dz_scenecontext_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_scenecontext_t a, dz_scenecontext_t b) { return a.id == b.id; }
    public static bool operator !=(dz_scenecontext_t a, dz_scenecontext_t b) { return a.id != b.id; }
    public static explicit operator int(dz_scenecontext_t h) { return h.id; }
    public static explicit operator dz_scenecontext_t(int id) { return new dz_scenecontext_t(id); }
}
public struct dz_view_t
{
    private readonly int id;
    public dz_view_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_view_t a, dz_view_t b) { return a.id == b.id; }
    public static bool operator !=(dz_view_t a, dz_view_t b) { return a.id != b.id; }
    public static explicit operator int(dz_view_t h) { return h.id; }
    public static explicit operator dz_view_t(int id) { return new dz_view_t(id); }
}
public struct dz_layer_t
{
    private readonly int id;
    public dz_layer_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_layer_t a, dz_layer_t b) { return a.id == b.id; }
    public static bool operator !=(dz_layer_t a, dz_layer_t b) { return a.id != b.id; }
    public static explicit operator int(dz_layer_t h) { return h.id; }
    public static explicit operator dz_layer_t(int id) { return new dz_layer_t(id); }
}
public struct dz_light_t
{
    private readonly int id;
    public dz_light_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_light_t a, dz_light_t b) { return a.id == b.id; }
    public static bool operator !=(dz_light_t a, dz_light_t b) { return a.id != b.id; }
    public static explicit operator int(dz_light_t h) { return h.id; }
    public static explicit operator dz_light_t(int id) { return new dz_light_t(id); }
}
public struct dz_interactor_t
{
    private readonly int id;
    public dz_interactor_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_interactor_t a, dz_interactor_t b) { return a.id == b.id; }
    public static bool operator !=(dz_interactor_t a, dz_interactor_t b) { return a.id != b.id; }
    public static explicit operator int(dz_interactor_t h) { return h.id; }
    public static explicit operator dz_interactor_t(int id) { return new dz_interactor_t(id); }
}
public struct dz_renderingdevice_t
{
    private readonly int id;
    public dz_renderingdevice_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_renderingdevice_t a, dz_renderingdevice_t b) { return a.id == b.id; }
    public static bool operator !=(dz_renderingdevice_t a, dz_renderingdevice_t b) { return a.id != b.id; }
    public static explicit operator int(dz_renderingdevice_t h) { return h.id; }
    public static explicit operator dz_renderingdevice_t(int id) { return new dz_renderingdevice_t(id); }
}
public struct dz_renderingdevicecontext_t
{
    private readonly int id;
    public dz_renderingdevicecontext_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_renderingdevicecontext_t a, dz_renderingdevicecontext_t b) { return a.id == b.id; }
    public static bool operator !=(dz_renderingdevicecontext_t a, dz_renderingdevicecontext_t b) { return a.id != b.id; }
    public static explicit operator int(dz_renderingdevicecontext_t h) { return h.id; }
    public static explicit operator dz_renderingdevicecontext_t(int id) { return new dz_renderingdevicecontext_t(id); }
}
public struct dz_windowdetailview_t
{
    private readonly int id;
    public dz_windowdetailview_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(dz_windowdetailview_t a, dz_windowdetailview_t b) { return a.id == b.id; }
    public static bool operator !=(dz_windowdetailview_t a, dz_windowdetailview_t b) { return a.id != b.id; }
    public static explicit operator int(dz_windowdetailview_t h) { return h.id; }
    public static explicit operator dz_windowdetailview_t(int id) { return new dz_windowdetailview_t(id); }
}
public struct gll_gridlinecontainer_t
{
    private readonly int id;
    public gll_gridlinecontainer_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(gll_gridlinecontainer_t a, gll_gridlinecontainer_t b) { return a.id == b.id; }
    public static bool operator !=(gll_gridlinecontainer_t a, gll_gridlinecontainer_t b) { return a.id != b.id; }
    public static explicit operator int(gll_gridlinecontainer_t h) { return h.id; }
    public static explicit operator gll_gridlinecontainer_t(int id) { return new gll_gridlinecontainer_t(id); }
}
public struct gll_gridline_t
{
    private readonly int id;
    public gll_gridline_t(int id) { this.id = id; }
    public bool IsValid() { return id != 0; }
    public static bool operator ==(gll_gridline_t a, gll_gridline_t b) { return a.id == b.id; }
    public static bool operator !=(gll_gridline_t a, gll_gridline_t b) { return a.id != b.id; }
    public static explicit operator int(gll_gridline_t h) { return h.id; }
    public static explicit operator gll_gridline_t(int id) { return new gll_gridline_t(id); }
}
