// Stands in for the native Z-KIT renderer under Tekla.ModelSharingFoundation.Data.Interop: the
// geometric model and picker, dynamic clipping planes, redlining, 2D symbols, grid lines, the bitmap
// renderer, and the window, cursor and touch calls of the 3D viewport. It keeps the handles and values it
// is given and draws nothing: pictures are blank and picks find nothing. The viewport's child window and
// touch input go to Win32 (user32), as the Z-KIT window layer does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NativeRuntime;

public static unsafe class ZKit
{
    private static int lastId;
    private static readonly Dictionary<string, object> settings = new Dictionary<string, object>();

    private static int NextId() { return System.Threading.Interlocked.Increment(ref lastId); }

    /// <summary>Keeps a value the renderer is given, under what it is for.</summary>
    private static dz_error_t Keep(string key, object value)
    {
        lock (settings)
            settings[key] = value;
        return dz_error_t.DZ_OK;
    }

    /// <summary>A value kept by Keep, or null.</summary>
    public static object Kept(string key)
    {
        object value;
        lock (settings)
            return settings.TryGetValue(key, out value) ? value : null;
    }

    #region Geometric model and picker

    private sealed class ModelState : NativeObject
    {
        public readonly dz_world_t World = new dz_world_t(NextId());
        public readonly dz_window_t Window = new dz_window_t(NextId());
        public readonly dz_scene_t Scene = new dz_scene_t(NextId());
        public readonly dz_scenecontext_t SceneContext = new dz_scenecontext_t(NextId());
        public readonly Dictionary<int, double[]> Objects = new Dictionary<int, double[]>();
        public readonly Dictionary<int, ForeignObjectState_e> States = new Dictionary<int, ForeignObjectState_e>();
        public readonly Dictionary<int, ReferenceObjectCustomMaterial_e> Materials = new Dictionary<int, ReferenceObjectCustomMaterial_e>();
        public readonly HashSet<string> DisabledLayers = new HashSet<string>();
        public readonly Dictionary<int, double[]> ClippingPlanes = new Dictionary<int, double[]>();
        public readonly Dictionary<int, DynamiClippingPlaneState_e> ClippingPlaneStates = new Dictionary<int, DynamiClippingPlaneState_e>();
        public double[] WorldArea;
        public void* PlanesBlock;
    }

    private static ModelState Model(void* p) { return Heap.Get<ModelState>(p); }
    private static ModelState Planes(void* p) { return (ModelState)Heap.Get<Part>(p).Value; }

    public static ZKitModel* CloneModel(ZKitModel* pThis) { return (ZKitModel*)Heap.Put(pThis, new ModelState()); }
    public static void DisposeModel(ZKitModel* pThis) { Heap.Release(pThis); }
    public static ZKitPicker* AttachPickerToModel(ZKitPicker* pThis, ZKitModel* p0) { return (ZKitPicker*)Heap.Put(pThis, Model(p0)); }
    public static void DisposePicker(ZKitPicker* pThis) { Heap.Release(pThis); }
    public static dz_world_t GetModelWorld(ZKitModel* pThis) { return Model(pThis).World; }
    public static dz_window_t GetModelWindow(ZKitModel* pThis) { return Model(pThis).Window; }
    public static dz_scene_t GetModelScene(ZKitModel* pThis) { return Model(pThis).Scene; }
    public static dz_scenecontext_t GetModelSceneContext(ZKitModel* pThis) { return Model(pThis).SceneContext; }

    /// <summary>
    /// Puts the file's objects into the model, each as its box placed by the transform (axis x, y, z,
    /// origin, scale).
    /// </summary>
    public static void SetModelObjects(ZKitModel* model, ImportSDK.ForeignObjectImportDB* database, double* transform, int count, int* ids)
    {
        ModelState state = Model(model);
        var objects = Heap.Get<ImportSDK.ImportFile>(database).Database.Objects.ToDictionary(o => o.Id);
        for (int i = 0; i < count; i++)
        {
            ImportSDK.ImportedObject o;
            if (!objects.TryGetValue(ids[i], out o))
                continue;
            var box = new double[6];
            for (int corner = 0; corner < 8; corner++)
            {
                double x = o.Bounds[(corner & 1) * 3], y = o.Bounds[1 + (corner & 2) / 2 * 3], z = o.Bounds[2 + (corner & 4) / 4 * 3];
                for (int axis = 0; axis < 3; axis++)
                {
                    double placed = transform[9 + axis] + (transform[axis] * x + transform[3 + axis] * y + transform[6 + axis] * z) * transform[12];
                    box[axis] = corner == 0 ? placed : Math.Min(box[axis], placed);
                    box[axis + 3] = corner == 0 ? placed : Math.Max(box[axis + 3], placed);
                }
            }
            state.Objects[ids[i]] = box;
        }
    }

    public static void ClearModelObjects(ZKitModel* model, int count, int* ids)
    {
        ModelState state = Model(model);
        for (int i = 0; i < count; i++)
        {
            state.Objects.Remove(ids[i]);
            state.States.Remove(ids[i]);
            state.Materials.Remove(ids[i]);
        }
    }

    /// <summary>The box around the model's objects; false when it holds none.</summary>
    public static bool GetModelBounds(ZKitModel* model, double* bounds)
    {
        ModelState state = Model(model);
        if (state.Objects.Count == 0)
            return false;
        for (int i = 0; i < 6; i++)
            bounds[i] = i < 3 ? state.Objects.Values.Min(b => b[i]) : state.Objects.Values.Max(b => b[i]);
        return true;
    }

    public static void SetModelWorldArea(ZKitModel* model, double* bounds) { Model(model).WorldArea = new[] { bounds[0], bounds[1], bounds[2], bounds[3], bounds[4], bounds[5] }; }
    public static void SetModelLayerEnabled(ZKitModel* model, char* layer, bool enabled) { if (enabled) Model(model).DisabledLayers.Remove(new string(layer)); else Model(model).DisabledLayers.Add(new string(layer)); }
    public static void SetObjectMaterial(ZKitModel* model, int id, ReferenceObjectCustomMaterial_e material) { Model(model).Materials[id] = material; }
    public static void SetObjectState(ZKitModel* model, int id, ForeignObjectState_e state) { Model(model).States[id] = state; }

    public static ReferenceObjectCustomMaterial_e CreateCustomMaterial(ZKitModel* pThis, dz_color_t* p0, dz_color_t* p1, dz_materialshininess_t p2, bool p3, bool p4, bool p5, bool p6)
    {
        var material = (ReferenceObjectCustomMaterial_e)NextId();
        Keep("material " + (int)material, new object[] { *p0, *p1, p2, p3, p4, p5, p6 });
        return material;
    }

    /// <summary>
    /// How a colour part (0 surface, 1 edge line, 2 rebar) of objects in the state is shown: a fixed
    /// colour, or adjustments (min, max, scale, offset of colour, then of alpha).
    /// </summary>
    public static void SetStatePresentation(ZKitModel* model, ForeignObjectState_e state, int part, dz_color_t* fixedColor, float* adjustments)
    {
        object value = fixedColor != null ? (object)*fixedColor : Enumerable.Range(0, 8).Select(i => adjustments[i]).ToArray();
        Keep(string.Format("model {0} {1} {2}", (int)Model(model).World, state, part), value);
    }

    /// <summary>Nothing is drawn, so nothing is picked.</summary>
    public static ImportSDK.ForeignObjectID_e PickForeignObjectAt(ZKitPicker* pThis, void* p0, GeometryObjectLib.Vertex2D* p1, GeometryObjectLib.Vertex2D* p2, double p3, GeometryObjectLib.Vertex* p4, iu* p5, VectorBase* p6) { return 0; }

    /// <summary>Nothing is drawn, so no point is picked: the first flag says no hit.</summary>
    public static void PickInCamera(ZKitPicker* pThis, void* p0, bool p1, DoubleBuffer* p2, IntBuffer* p3) { ((int*)p3)[0] = 0; ((int*)p3)[1] = 0; }

    /// <summary>Nothing is drawn, so no object is picked.</summary>
    public static int PickObjects(ZKitPicker* picker, double* camera, int planeCount, double* planes, bool totallyInside, int* ids, int capacity) { return 0; }

    #endregion

    #region Dynamic clipping planes

    public static void* GetClippingPlanes(ZKitModel* pThis)
    {
        ModelState state = Model(pThis);
        if (state.PlanesBlock == null)
            state.PlanesBlock = state.Block(state);
        return state.PlanesBlock;
    }

    /// <summary>Adds a plane through the point with the normal; returns its id.</summary>
    public static int ComparePlanePoints(void* pThis, GeometryObjectLib.Vertex* p0, GeometryObjectLib.Vertex* p1)
    {
        int id = NextId();
        SetClippingPlaneEdge(pThis, id, p0, p1);
        return id;
    }

    public static void SetClippingPlaneEdge(void* pThis, int p0, GeometryObjectLib.Vertex* p1, GeometryObjectLib.Vertex* p2) { Planes(pThis).ClippingPlanes[p0] = new[] { p1->X, p1->Y, p1->Z, p2->X, p2->Y, p2->Z }; }
    public static void RemoveClippingPlane(void* pThis, int p0) { Planes(pThis).ClippingPlanes.Remove(p0); Planes(pThis).ClippingPlaneStates.Remove(p0); }
    public static void SetClippingPlaneState(void* pThis, int p0, DynamiClippingPlaneState_e p1) { Planes(pThis).ClippingPlaneStates[p0] = p1; }

    #endregion

    #region Redlining

    private sealed class RedliningState : NativeObject
    {
        public readonly Dictionary<RedlineZkitID, RedlineState> Redlines = new Dictionary<RedlineZkitID, RedlineState>();
        public readonly Dictionary<RedlineZkitID, RedliningZkit.VisualStyle_e> Styles = new Dictionary<RedlineZkitID, RedliningZkit.VisualStyle_e>();
    }

    private sealed class RedlineState : NativeObject
    {
        public readonly List<object> Items = new List<object>();
    }

    private static RedliningState Redlining(void* p) { return Heap.Get<RedliningState>(p); }
    private static bool Add(void* redline, object item) { Heap.Get<RedlineState>(redline).Items.Add(item); return true; }

    public static RedliningZkit* CloneRedlining(RedliningZkit* pThis) { return (RedliningZkit*)Heap.Put(pThis, new RedliningState()); }
    public static void DisposeRedlining(RedliningZkit* pThis) { Heap.Release(pThis); }
    public static bool IsRedliningInWorld(RedliningZkit* pThis, dz_world_t p0) { Keep("redlining world", (int)p0); return true; }
    public static bool IsRedliningInScene(RedliningZkit* pThis, dz_scene_t p0, dz_scenecontext_t p1) { Keep("redlining scene", (int)p0); return true; }
    public static void* CloneRedline(void* pThis) { return Heap.Put(pThis, new RedlineState()); }

    public static void* MergeRedlines(void* pThis, void* p0)
    {
        var redline = new RedlineState();
        redline.Items.AddRange(Heap.Get<RedlineState>(p0).Items);
        return Heap.Put(pThis, redline);
    }

    public static void ClearRedline(void* p0) { Heap.Release(p0); }
    public static bool AddRedlineLine2D(void* p0, red_line2d_t p1) { return Add(p0, p1); }
    public static bool AddRedlineLine3D(void* p0, red_line3d_t p1) { return Add(p0, p1); }
    public static bool SetRedlineText(void* p0, red_point3d_t p1, char* p2, red_point2d_t p3) { return Add(p0, new object[] { p1, new string(p2), p3 }); }
    public static bool SetRedlineProjection(void* p0, red_projection_e p1, double p2, double p3, red_point3d_t p4, red_point3d_t p5, red_point3d_t p6) { return Add(p0, new object[] { p1, p2, p3, p4, p5, p6 }); }

    /// <summary>Shows the redline as a symbol of the kit; returns the symbol's id.</summary>
    public static RedlineZkitID AddRedline(RedliningZkit* p0, void* p1)
    {
        var id = (RedlineZkitID)NextId();
        Redlining(p0).Redlines[id] = Heap.Get<RedlineState>(p1);
        return id;
    }

    /// <summary>Takes the symbol back from the kit.</summary>
    public static bool IsRedlineVisible(RedliningZkit* p0, RedlineZkitID p1) { Redlining(p0).Styles.Remove(p1); return Redlining(p0).Redlines.Remove(p1); }

    /// <summary>Sets the symbol's style in every window; false for a symbol the kit does not hold.</summary>
    public static bool RemoveRedlineFromWindow(RedliningZkit* pThis, dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) { return SetStyle(pThis, p1, p2); }
    public static bool HideRedlineInWindow(RedliningZkit* pThis, dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) { return SetStyle(pThis, p1, p2); }
    public static bool ShowRedlineInWindow(RedliningZkit* pThis, dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) { return SetStyle(pThis, p1, p2); }
    public static bool ResetRedlineStyle(RedliningZkit* pThis, RedlineZkitID p0, RedliningZkit.VisualStyle_e p1) { return SetStyle(pThis, p0, p1); }
    public static bool ApplyRedlineStyle(RedliningZkit* pThis, RedlineZkitID p0, RedliningZkit.VisualStyle_e p1) { return SetStyle(pThis, p0, p1); }

    private static bool SetStyle(RedliningZkit* kit, RedlineZkitID id, RedliningZkit.VisualStyle_e style)
    {
        if (!Redlining(kit).Redlines.ContainsKey(id))
            return false;
        Redlining(kit).Styles[id] = style;
        return true;
    }

    /// <summary>The colour and width of one visual style for segments, 2D segments and texts.</summary>
    public static bool SetRedlineColor(RedliningZkit* pThis, RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_materiallinewidth_t p2) { Keep("redline color " + p0, new object[] { p1, p2 }); return true; }
    public static bool SetRedlineLineWidth(RedliningZkit* pThis, RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_materiallinewidth_t p2) { Keep("redline segment2 " + p0, new object[] { p1, p2 }); return true; }
    public static bool SetRedlineTextColor(RedliningZkit* pThis, RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_materiallinewidth_t p2) { Keep("redline text " + p0, new object[] { p1, p2 }); return true; }

    /// <summary>The text colour, background, font size and font of one visual style.</summary>
    public static bool SetRedlineStyle(RedliningZkit* pThis, RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_color_t p2, uint p3, sbyte* p4) { Keep("redline font " + p0, new object[] { p1, p2, p3, new string(p4) }); return true; }

    /// <summary>The bitmap marking target points in one visual style.</summary>
    public static void SetRedlinePlacementBitmap(RedliningZkit* kit, RedliningZkit.VisualStyle_e style, int width, int height, int* argb) { Keep("redline placement " + style, new[] { width, height }); }

    #endregion

    #region 2D symbols

    private sealed class SymbolState : NativeObject
    {
        public readonly Dictionary<int, object> Templates = new Dictionary<int, object>();
        public readonly Dictionary<int, object> Materials = new Dictionary<int, object>();
        public readonly Dictionary<int, int> Symbols = new Dictionary<int, int>();
        public readonly Dictionary<int, dz_vector_t> Positions = new Dictionary<int, dz_vector_t>();
    }

    private static SymbolState Symbols(void* p) { return Heap.Get<SymbolState>(p); }

    public static ZKitSymbolLibrary2D* AttachSymbolLibrary(ZKitSymbolLibrary2D* pThis, dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2) { return (ZKitSymbolLibrary2D*)Heap.Put(pThis, new SymbolState()); }
    public static void ClearSymbolLibrary(ZKitSymbolLibrary2D* pThis) { Heap.Release(pThis); }

    /// <summary>Creates an empty template; returns its id.</summary>
    public static int GetSymbolEntryCount(ZKitSymbolLibrary2D* pThis) { int id = NextId(); Symbols(pThis).Templates[id] = null; return id; }

    /// <summary>Creates a template showing a w x h picture placed at an offset; returns its id.</summary>
    public static int AddSymbolGlyph(ZKitSymbolLibrary2D* pThis, double p0, double p1, uint p2, uint p3, byte* p4) { int id = NextId(); Symbols(pThis).Templates[id] = new object[] { p0, p1, p2, p3 }; return id; }

    /// <summary>Creates a material; returns its id.</summary>
    public static int GetSymbolCount(ZKitSymbolLibrary2D* pThis) { int id = NextId(); Symbols(pThis).Materials[id] = null; return id; }

    /// <summary>Sets the material's colour.</summary>
    public static void SetSymbolBounds(ZKitSymbolLibrary2D* pThis, int p0, double p1, double p2, double p3, double p4) { Symbols(pThis).Materials[p0] = new[] { p1, p2, p3, p4 }; }

    /// <summary>Creates a symbol of the template; returns its id.</summary>
    public static int GetSymbolFlags(ZKitSymbolLibrary2D* pThis, int p0) { int id = NextId(); Symbols(pThis).Symbols[id] = p0; return id; }

    public static void SetSymbolOrigin(ZKitSymbolLibrary2D* pThis, int p0, dz_vector_t* p1) { Symbols(pThis).Positions[p0] = *p1; }

    /// <summary>Deletes a symbol.</summary>
    public static void SelectSymbolEntry(ZKitSymbolLibrary2D* pThis, int p0) { Symbols(pThis).Symbols.Remove(p0); Symbols(pThis).Positions.Remove(p0); }

    /// <summary>Deletes a template.</summary>
    public static void ClearSymbolEntry(ZKitSymbolLibrary2D* pThis, int p0) { Symbols(pThis).Templates.Remove(p0); }

    #endregion

    #region Grid lines

    private static readonly Dictionary<int, Dictionary<int, gll_gridlinestate_t>> gridLines = new Dictionary<int, Dictionary<int, gll_gridlinestate_t>>();

    public static gll_gridlinecontainer_t gll_creategridlinecontainer(dz_world_t p0, BitmapFontCharset_t p1)
    {
        var container = new gll_gridlinecontainer_t(NextId());
        lock (gridLines)
            gridLines[(int)container] = new Dictionary<int, gll_gridlinestate_t>();
        return container;
    }

    public static gll_result_t gll_deletegridlinecontainer(gll_gridlinecontainer_t p0) { lock (gridLines) gridLines.Remove((int)p0); return gll_result_t.GLL_OK; }
    public static gll_result_t gll_attachscenecontext(gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2) { Keep("grid scene " + (int)p0, (int)p2); return gll_result_t.GLL_OK; }
    public static gll_result_t gll_detachscenecontext(gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2) { Keep("grid scene " + (int)p0, null); return gll_result_t.GLL_OK; }

    public static gll_gridline_t gll_addgridlineW(gll_gridlinecontainer_t p0, dz_vector_t* p1, char* p2, double p3, double p4, uint p5, dz_vector_t* p6, char* p7, double p8, double p9, uint p10)
    {
        var line = new gll_gridline_t(NextId());
        lock (gridLines)
            gridLines[(int)p0][(int)line] = gll_gridlinestate_t.GLL_NORMAL;
        return line;
    }

    public static gll_result_t gll_setgridlinestate(gll_gridlinecontainer_t p0, gll_gridline_t p1, gll_gridlinestate_t p2) { lock (gridLines) gridLines[(int)p0][(int)p1] = p2; return gll_result_t.GLL_OK; }
    public static gll_result_t gll_windowchangecb(dz_world_t p0, dz_window_t p1, int p2, int p3) { return gll_result_t.GLL_OK; }

    #endregion

    #region Bitmap renderer

    private sealed class RasterImage
    {
        public int Width, Height;
    }

    public static ZKitBitmapRenderer* CreateBitmapRenderer(ZKitBitmapRenderer* pThis, dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2) { return (ZKitBitmapRenderer*)Heap.Put(pThis, new NativeObject()); }
    public static void DisposeBitmapRenderer(ZKitBitmapRenderer* p0) { Heap.Release(p0); }

    /// <summary>A blank w x h image; it must be released with ras_destroy.</summary>
    public static bool RenderBitmapToImage(ZKitBitmapRenderer* p0, dz_vector_t* p1, dz_vector_t* p2, dz_vector_t* p3, double p4, int p5, int p6, ras_image_s** p7)
    {
        *p7 = (ras_image_s*)Heap.Put(Heap.New(8), new RasterImage { Width = p5, Height = p6 });
        return true;
    }

    public static bool RenderBitmapPreview(ZKitBitmapRenderer* p0, dz_vector_t* p1, dz_vector_t* p2, dz_vector_t* p3, double p4, int p5, int p6, ras_image_s** p7) { return RenderBitmapToImage(p0, p1, p2, p3, p4, p5, p6, p7); }
    public static int ras_getwidth(ras_image_s* p0) { return Heap.Get<RasterImage>(p0).Width; }
    public static int ras_getheight(ras_image_s* p0) { return Heap.Get<RasterImage>(p0).Height; }

    /// <summary>Every pixel is the white background, 0xRRGGBB.</summary>
    public static int ras_getpixel(ras_image_s* p0, int p1, int p2) { return 0xFFFFFF; }

    public static void ras_destroy(ras_image_s* p0) { Heap.Delete(p0); }

    #endregion

    #region Viewport window, view and interactor

    public const bool ZKIT_AVAILABLE = false;

    private sealed class WindowState
    {
        public IntPtr Handle;
        public void* Cursor;
    }

    public static ZKitWindowWin32* AttachWindowHandle(ZKitWindowWin32* pThis, void* p0, bool p1)
    {
        IntPtr handle = IntPtr.Zero;
        try
        {
            handle = CreateWindowEx(0, "STATIC", string.Empty, 0x40000000 | 0x10000000, 0, 0, 1, 1, (IntPtr)p0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }
        catch (DllNotFoundException)
        {
        }
        catch (EntryPointNotFoundException)
        {
        }
        return (ZKitWindowWin32*)Heap.Put(pThis, new WindowState { Handle = handle });
    }

    public static IntPtr GetWindowHandle(ZKitWindowWin32* window) { return Heap.Get<WindowState>(window).Handle; }

    public static void DisposeWindowWin32(ZKitWindowWin32* pThis)
    {
        WindowState state = Heap.Get<WindowState>(pThis);
        if (state != null && state.Handle != IntPtr.Zero)
            DestroyWindow(state.Handle);
        Heap.Release(pThis);
    }

    /// <summary>Sets the window's cursor.</summary>
    public static void SetWindowIcon(ZKitWindowWin32* pThis, void* p0) { Heap.Get<WindowState>(pThis).Cursor = p0; }

    /// <summary>Cursors are handles the renderer hands out and keeps what they were made from.</summary>
    public static void* CreateCursor(int bitmapCursor) { int id = NextId(); Keep("cursor " + id, bitmapCursor); return (void*)id; }
    public static void* CreateCursorFromBitmap(int hotSpotX, int hotSpotY, int width, int height, int* argb, int colorKey) { int id = NextId(); Keep("cursor " + id, new[] { hotSpotX, hotSpotY, width, height, colorKey }); return (void*)id; }
    public static void* CreateCursorFromFile(char* fileName) { int id = NextId(); Keep("cursor " + id, new string(fileName)); return (void*)id; }

    public static int RegisterTouchWindow(ZKitWindowWin32* window, uint flags)
    {
        WindowState state = Heap.Get<WindowState>(window);
        return state != null && state.Handle != IntPtr.Zero && RegisterTouchWindow(state.Handle, flags) ? 1 : 0;
    }

    public static void UnregisterTouchWindow(ZKitWindowWin32* window)
    {
        WindowState state = Heap.Get<WindowState>(window);
        if (state != null && state.Handle != IntPtr.Zero)
            UnregisterTouchWindow(state.Handle);
    }

    /// <summary>
    /// Reads the points of a WM_TOUCH message: id, x, y, contact width and height, source, flags and
    /// mask per point.
    /// </summary>
    public static bool GetTouchInputs(IntPtr touchInput, int count, long* data)
    {
        var inputs = new TOUCHINPUT[count];
        if (count <= 0 || !GetTouchInputInfo(touchInput, count, inputs, Marshal.SizeOf(typeof(TOUCHINPUT))))
            return false;
        CloseTouchInputHandle(touchInput);
        for (int i = 0; i < count; i++)
        {
            long* d = data + i * 8;
            d[0] = inputs[i].dwID; d[1] = inputs[i].x; d[2] = inputs[i].y; d[3] = inputs[i].cxContact; d[4] = inputs[i].cyContact;
            d[5] = (long)inputs[i].hSource; d[6] = inputs[i].dwFlags; d[7] = inputs[i].dwMask;
        }
        return true;
    }

    /// <summary>
    /// This gives the current tick count at the time of the call, unlike Win32's GetMessageTime,
    /// which gives the time at which the last message retrieved by GetMessage was created; both
    /// count milliseconds since the system started.
    /// </summary>
    public static int GetMessageTime() { return Environment.TickCount; }
    /// <summary>
    /// This always gives 0, unlike Win32's GetMessageExtraInfo, which gives the extra information
    /// attached to the calling thread's last message.
    /// </summary>
    public static int GetMessageExtraInfo() { return 0; }
    public static void RefreshWindow(dz_world_t p0, dz_window_t p1) { }

    public static dz_error_t dzg_windowsetprojectiontype(dz_world_t p0, dz_window_t p1, dz_projectiontype_e p2) { return Keep("window projection " + (int)p1, p2); }
    public static dz_error_t dzg_windowsetscalefactor(dz_world_t p0, dz_window_t p1, double p2) { return Keep("window scale " + (int)p1, p2); }
    public static dz_error_t dzg_windowsetviewangle(dz_world_t p0, dz_window_t p1, double p2) { return Keep("window angle " + (int)p1, p2); }

    public static dz_error_t dzg_windowsetorientation(dz_world_t p0, dz_window_t p1, double p2, double p3, double p4, double p5, double p6, double p7, double p8, double p9, double p10)
    {
        return Keep("window orientation " + (int)p1, new[] { p2, p3, p4, p5, p6, p7, p8, p9, p10 });
    }

    public static dz_error_t dzg_windowattachscenecontext(dz_world_t p0, dz_window_t p1, dz_scenecontext_t p2) { return Keep("window scenecontext " + (int)p1, (int)p2); }
    public static dz_error_t dzg_windowdetachscenecontext(dz_world_t p0, dz_window_t p1, dz_scenecontext_t p2) { return Keep("window scenecontext " + (int)p1, null); }

    public static dz_error_t dzg_librarycreateinteractor_debug(dz_world_t p0, dz_interactortype_e p1, dz_interactor_t* p2, sbyte* p3, uint p4)
    {
        *p2 = new dz_interactor_t(NextId());
        return dz_error_t.DZ_OK;
    }

    public static dz_error_t dzg_librarydeleteinteractor(dz_world_t p0, dz_interactor_t p1) { return Keep("interactor deleted " + (int)p1, true); }
    public static dz_error_t dzg_windowattachinteractor(dz_world_t p0, dz_window_t p1, dz_interactor_t p2) { return Keep("window interactor " + (int)p1, (int)p2); }
    public static dz_error_t dzg_windowdetachinteractor(dz_world_t p0, dz_window_t p1, dz_interactor_t p2) { return Keep("window interactor " + (int)p1, null); }

    public static dz_error_t dzg_interactorsetcustomcursorlines(dz_world_t p0, dz_interactor_t p1, int p2, dzg_cursorcustomline_t* p3)
    {
        return Keep("interactor lines " + (int)p1, Enumerable.Range(0, p2).Select(i => p3[i]).ToArray());
    }

    public static dz_error_t dzg_renderingdeviceopenglsetpartialscreenupdate(dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2, int p3) { return Keep("device partial " + (int)p2, p3); }
    public static dz_error_t dzg_renderingdeviceopenglsethardwareacceleration(dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2, int p3) { return Keep("device hardware " + (int)p2, p3); }
    public static dz_error_t dzg_renderingdeviceopenglsetpreemptivescreenupdate(dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2, int p3) { return Keep("device preemptive " + (int)p2, p3); }

    public static dz_error_t dzg_renderingdeviceopenglsetbackgroundcolortable(dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2, uint p3, uint p4, dz_color_t* p5)
    {
        return Keep("device background " + (int)p2, Enumerable.Range(0, (int)(p3 * p4)).Select(i => p5[i]).ToArray());
    }

    #endregion

    #region Win32

    [StructLayout(LayoutKind.Sequential)]
    private struct TOUCHINPUT
    {
        public int x, y;
        public IntPtr hSource;
        public int dwID, dwFlags, dwMask, dwTime;
        public IntPtr dwExtraInfo;
        public int cxContact, cyContact;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

    [DllImport("user32.dll")]
    private static extern bool DestroyWindow(IntPtr window);

    [DllImport("user32.dll")]
    private static extern bool RegisterTouchWindow(IntPtr window, uint flags);

    [DllImport("user32.dll")]
    private static extern bool UnregisterTouchWindow(IntPtr window);

    [DllImport("user32.dll")]
    private static extern bool GetTouchInputInfo(IntPtr touchInput, int count, [Out] TOUCHINPUT[] inputs, int size);

    [DllImport("user32.dll")]
    private static extern bool CloseTouchInputHandle(IntPtr touchInput);

    #endregion
}
