/*
 * Gathers the native entry points and pinned native state of a mixed managed and unmanaged module
 * into one internal partial class of static members. Most members are either extern methods marked
 * MethodImplOptions.Unmanaged, whose bodies are native, or expression-bodied wrappers that pass
 * raw pointers unchanged to ImportSDK.ImportEngine, ZKit, ClashEngine or NativeRuntime.Heap.
 * Callers hold native objects by pointer: an import database fills cursors that are read and
 * stepped, a model exposes its world, scene and clipping planes and takes pickers, and a filled
 * clash input goes to StartClashCheck together with a progress object. The static fields carry
 * FixedAddressValueType so native code can keep their addresses.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps this value-type static at one address for its whole lifetime, so
    /// a pointer to it taken by native code stays valid; an ordinary static of a value type gives
    /// no such guarantee.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State ProgressState;

    /// <summary>
    /// A managed bool takes one byte in memory, so native code that reads or writes this flag
    /// through a pointer must treat it as a single byte, not as a four-byte BOOL.
    /// </summary>
    [FixedAddressValueType]
    internal static bool IsProgressActive;

    /// <summary>
    /// Same fixed-address rule as the other progress states. It shares the
    /// CrtImplementationDetails.Progress.State layout with ProgressState, FinalProgressState and
    /// LastProgressState, so changing that type changes all four.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State PendingProgressState;

    /// <summary>
    /// A separate slot of the same State type; the State fields are distinct storage, so assigning
    /// one leaves the others as they were.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State FinalProgressState;

    /// <summary>
    /// Signed 32-bit counter; under default unchecked C# arithmetic, adding 1 to 2147483647 wraps
    /// it to -2147483648 rather than throwing.
    /// </summary>
    [FixedAddressValueType]
    internal static int ProgressStepCount;

    /// <summary>
    /// Like every static int, it holds 0 until some code assigns it, so 0 cannot be told apart from
    /// never having been set.
    /// </summary>
    [FixedAddressValueType]
    internal static int ProgressIndex;

    /// <summary>
    /// Until assigned, every member of this State value is zeroed, the default for a static
    /// value-type field.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State LastProgressState;

    /// <summary>
    /// Unsigned 64-bit size kept beside the begin and end pointers below; as a ulong it cannot go
    /// negative, and subtracting 1 from 0 wraps to 18446744073709551615.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Points at a run of parameterless unmanaged function pointers; with __onexitend_app_domain,
    /// end minus begin is the element count, so begin at slot 0 and end at slot 3 span three
    /// entries, and equal pointers mean an empty run.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// If entries in this run were stored after EncodePointer, each must pass through DecodePointer
    /// before it is invoked, because an encoded value is not a callable address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Held as a signed int, so a value with bit 31 set reads as negative; test single bits with
    /// masks such as (ProgressFlags &amp; 1) != 0 rather than with &lt; or &gt;.
    /// </summary>
    [FixedAddressValueType]
    internal static int ProgressFlags;

    /// <summary>
    /// Untyped native pointer that starts as null; its length and owner are not stored alongside
    /// it, so any code reading through it must learn the buffer size from another source.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* ProgressBuffer;

    /// <summary>
    /// kernel32 export that reverses EncodePointer within the same process, so
    /// DecodePointer(EncodePointer(p)) gives back p. The ReliabilityContract lets it be called
    /// inside a constrained execution region, and SuppressUnmanagedCodeSecurity skips the security
    /// stack walk on every call. It and EncodePointer are the two DllImport declarations here; the
    /// other externs use MethodImplOptions.Unmanaged.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DllImport("KERNEL32.dll")]
    public static extern unsafe void* DecodePointer(void* Ptr);

    /// <summary>
    /// Mixes a pointer with a per-process secret, so the stored value cannot be called directly; it
    /// becomes usable again only through DecodePointer in the same process.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [DllImport("KERNEL32.dll")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// Native body; the count arrives as a ulong, so a negative int cast to ulong reaches the
    /// native side as a huge size.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe NativeRuntime.locale.id* ResizeLocaleId(NativeRuntime.locale.id* p0, ulong p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void NativeFatalExit();

    /// <summary>
    /// sbyte* is the managed view of a native char*; after this call the pointer must not be read
    /// again from managed code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void FreeNativeString(sbyte* p0);

    /// <summary>
    /// The AttributeCursor getters from here to GetCustomProfile each return a differently typed
    /// pointer from the same cursor, and nothing in their signatures checks the attribute's kind;
    /// GetAttributeType reports that kind, so matching the getter to it is the caller's job.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.CalculatedGeometryValues_s* GetCalculatedGeometryValues(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Forwards the cursor to ImportSDK.ImportEngine.GetGridAxis and returns its pointer unchanged;
    /// this wrapper adds no null check, so a null from the engine reaches the caller as is.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3_GridAxis_s* GetGridAxis(
        ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.GetGridAxis(p0);

    /// <summary>
    /// Same pass-through shape as GetGridAxis, returning an IFC2X3_Product_s pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3_Product_s* GetProduct(
        ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.GetProduct(p0);

    /// <summary>
    /// Native body; returns a pointer into native memory for the cursor's current attribute, read
    /// as IFC2X3_MaterialLayerSetUsage_s.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_MaterialLayerSetUsage_s* GetMaterialLayerSetUsage(
        ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_Material_s* GetMaterial(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Returns a WebViewerXML_s pointer; its fields are read through the pointer, so the struct
    /// layout on both sides must agree.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.WebViewerXML_s* GetWebViewerXml(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Pass-through to ImportSDK.ImportEngine.GetCustomPropertySet with the cursor unchanged.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3_PSet_Custom_s* GetCustomPropertySet(
        ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.GetCustomPropertySet(p0);

    /// <summary>
    /// The profile getters from GetTrapeziumProfile to GetCShapeProfile differ only in the struct
    /// type they point at; calling the wrong one still compiles and reinterprets the same native
    /// memory under another layout.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_TrapeziumProfile_s*
        GetTrapeziumProfile(ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_RoundedRectangleProfile_s*
        GetRoundedRectangleProfile(ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_AsymmetricIShapeProfile_s*
        GetAsymmetricIShapeProfile(ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_ZShapeProfile_s* GetZShapeProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_UShapeProfile_s* GetUShapeProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_TShapeProfile_s* GetTShapeProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_RectangleProfile_s* GetRectangleProfile
    (ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Same shape as the other profile getters, returning a RectangleHollowProfile pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_RectangleHollowProfile_s
        * GetRectangleHollowProfile(ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_LShapeProfile_s* GetLShapeProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_IShapeProfile_s* GetIShapeProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_EllipseProfile_s* GetEllipseProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_CircleProfile_s* GetCircleProfile(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Distinct from GetCircleProfile only by the pointee type it returns; both take the same
    /// cursor.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_CircleHollowProfile_s* GetCircleHollowProfile
    (ImportSDK.AttributeCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.IFC2X3_ParametricObject_CShapeProfile_s* GetCShapeProfile(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Unlike the profile getters above it, the returned struct is ParametricObject_CustomProfile_s
    /// without the IFC2X3 prefix.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.ParametricObject_CustomProfile_s* GetCustomProfile(
        ImportSDK.AttributeCursor* p0);

    /// <summary>
    /// Returns AttributeType_t by value, so unlike the typed getters it hands back no pointer into
    /// native memory.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.AttributeType_t GetAttributeType(
        ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.GetAttributeType(p0);

    /// <summary>
    /// The same ForeignObjectID_e type comes back from GetSolidId, GetDrawableId,
    /// GetHierarchyObjectId, GetLogObjectId, GetForeignObjectCursorId and PickForeignObjectAt,
    /// which is what lets results from different cursors and picks be matched by id.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetForeignObjectId(
        ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.GetForeignObjectId(p0);

    /// <summary>
    /// The U1 return marshalling describes the result as a one-byte bool, the size of a native C++
    /// bool; the interop default for bool is a four-byte Win32 BOOL.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasAttributeValue(ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.HasAttributeValue(p0);

    /// <summary>
    /// Moves the cursor in place and returns nothing, so the caller must query the cursor again to
    /// learn what it now points at.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AdvanceAttribute(ImportSDK.AttributeCursor* p0) => ImportSDK.ImportEngine.AdvanceAttribute(p0);

    /// <summary>
    /// Takes back a narrow native string; managed code must not read through the pointer after this
    /// call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void FreeAttributeString(sbyte* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* AllocateString(int p0);

    /// <summary>
    /// Same int size parameter and sbyte* result as AllocateString; the two signatures differ only
    /// in name.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* AllocateNarrowBuffer(int p0);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as a method name. It forwards a 64-bit byte count
    /// to NativeRuntime.Heap.New, while delete and DestroyExceptionObject both hand pointers to
    /// NativeRuntime.Heap.Delete; malloc, realloc and free below are a separate C runtime route.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void* @new(ulong p0) => NativeRuntime.Heap.New(p0);

    /// <summary>
    /// One of the C++ exception runtime helpers declared here together with
    /// __CxxQueryExceptionSize, __CxxDetectRethrow, __CxxRegisterExceptionObject and
    /// __CxxExceptionFilter; their void* arguments are opaque native records whose layout this
    /// class does not describe.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __CxxQueryExceptionSize();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// Takes two opaque records and returns an int; the same void* record type is later given to
    /// __CxxUnregisterExceptionObject along with an int.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe NativeRuntime.exception* AssignException(NativeRuntime.exception* p0, NativeRuntime.exception* p1);

    /// <summary>
    /// Raises a native C++ exception from the object at p0, described by the _s__ThrowInfo at p1;
    /// it does not return normally, so code after the call runs only if the exception is handled
    /// and execution resumes there.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// Forwards to NativeRuntime.Heap.Delete, the same target as delete, so for a given pointer the
    /// two calls do the same thing.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DestroyExceptionObject(void* p0) => NativeRuntime.Heap.Delete(p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ReleaseException(NativeRuntime.exception* p0);

    /// <summary>
    /// C runtime hypotenuse: returns the square root of p0 squared plus p1 squared without
    /// overflowing on the squares, so _hypot(3, 4) is 5 and _hypot(1e200, 1e200) is about 1.414e200
    /// where the naive formula gives infinity.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern double _hypot(double p0, double p1);

    /// <summary>
    /// C runtime copy of p2 bytes from p1 to p0 that stays correct when the ranges overlap, unlike
    /// memcpy, and returns p0; because the count is a ulong, -1 cast to it requests
    /// 18446744073709551615 bytes.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    /// <summary>
    /// delete is not a C# keyword, so it needs no @ prefix; it forwards to
    /// NativeRuntime.Heap.Delete.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void delete(void* p0) => NativeRuntime.Heap.Delete(p0);

    /// <summary>
    /// Forwards the image and two int coordinates to ZKit.ras_getpixel; this wrapper does not
    /// compare them with ras_getwidth or ras_getheight.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int ras_getpixel(ras_image_s* p0, int p1, int p2) => ZKit.ras_getpixel(p0, p1, p2);

    /// <summary>
    /// Height and width come back as signed ints; a full scan covers 0 to width-1 and 0 to
    /// height-1, so a 4 by 3 image holds 12 pixels.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int ras_getheight(ras_image_s* p0) => ZKit.ras_getheight(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int ras_getwidth(ras_image_s* p0) => ZKit.ras_getwidth(p0);

    /// <summary>
    /// p7 is a pointer to an image pointer, so the callee can write a new ras_image_s* into the
    /// caller's variable, the pointer type ras_destroy takes; the bool result is marshalled as one
    /// byte.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RenderBitmapToImage(ZKitBitmapRenderer* p0,
        dz_vector_t* p1, dz_vector_t* p2, dz_vector_t* p3, double p4, int p5,
        int p6, ras_image_s** p7) => ZKit.RenderBitmapToImage(p0, p1, p2, p3, p4, p5, p6, p7);

    /// <summary>
    /// Takes the image pointer by value, so the caller's variable still holds the old address
    /// afterwards and must not be used again.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ras_destroy(ras_image_s* p0) => ZKit.ras_destroy(p0);

    /// <summary>
    /// Has exactly the same parameter list as RenderBitmapToImage, so swapping the two compiles;
    /// only the forwarded ZKit target differs.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RenderBitmapPreview(ZKitBitmapRenderer* p0,
        dz_vector_t* p1, dz_vector_t* p2, dz_vector_t* p3, double p4, int p5,
        int p6, ras_image_s** p7) => ZKit.RenderBitmapPreview(p0, p1, p2, p3, p4, p5, p6, p7);

    /// <summary>
    /// Ends the renderer; its pointer is the one returned by CreateBitmapRenderer and given to the
    /// render calls.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DisposeBitmapRenderer(ZKitBitmapRenderer* p0) => ZKit.DisposeBitmapRenderer(p0);

    /// <summary>
    /// Follows the pThis convention used across this class, where the first pointer is the native
    /// object being worked on; here the renderer is set up with a world, a scene and a scene
    /// context, and ZKit's returned pointer is passed back.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ZKitBitmapRenderer* CreateBitmapRenderer(
        ZKitBitmapRenderer* pThis, dz_world_t p0, dz_scene_t p1,
        dz_scenecontext_t p2) => ZKit.CreateBitmapRenderer(pThis, p0, p1, p2);

    /// <summary>
    /// PreserveSig keeps the native signature as declared. These extern result getters and the
    /// forwarding ones after them, GetMinDistanceResult to GetIsInsideResult, all take the same
    /// ClashCheckEntity and return differently typed views; GetClashEntityType gives the Type_t a
    /// caller can use to pick one.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntityFailedTest_s* GetFailedTestResult(ClashCheckEntity* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntityComplexClash_s* GetComplexClashResult(ClashCheckEntity* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntityCutThrough_s* GetCutThroughResult(ClashCheckEntity* pThis);

    /// <summary>
    /// Same ClashCheckEntity argument as the other result getters, viewed as
    /// ClashCheckEntityFailedSolid_s.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntityFailedSolid_s* GetFailedSolidResult(ClashCheckEntity* pThis);

    /// <summary>
    /// The explicit cast re-types whatever pointer ClashEngine.GetMinDistanceResult returns; C#
    /// pointer casts never check the pointee, so a layout mismatch shows up only as wrong field
    /// values.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckEntityMinDistance_s* GetMinDistanceResult(ClashCheckEntity* pThis) => (ClashCheckEntityMinDistance_s*)ClashEngine.GetMinDistanceResult(pThis);

    /// <summary>
    /// Same unchecked pointer cast as GetMinDistanceResult, to ClashCheckEntityClash_s.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckEntityClash_s* GetClashResult(ClashCheckEntity* pThis) => (ClashCheckEntityClash_s*)ClashEngine.GetClashResult(pThis);

    /// <summary>
    /// Same unchecked pointer cast, to ClashCheckEntityExactMatch_s.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckEntityExactMatch_s* GetExactMatchResult(ClashCheckEntity* pThis) => (ClashCheckEntityExactMatch_s*)ClashEngine.GetExactMatchResult(pThis);

    /// <summary>
    /// Same unchecked pointer cast, to ClashCheckEntityIsInside_s.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckEntityIsInside_s* GetIsInsideResult(ClashCheckEntity* pThis) => (ClashCheckEntityIsInside_s*)ClashEngine.GetIsInsideResult(pThis);

    /// <summary>
    /// An enum cast accepts any underlying value, so a number with no named Type_t member passes
    /// through unchanged and falls to a switch's default branch.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckEntity.Type_t GetClashEntityType(ClashCheckEntity* pThis) => (ClashCheckEntity.Type_t)ClashEngine.GetClashEntityType(pThis);

    /// <summary>
    /// Forwards the entity to ClashEngine.ResetClashEntity; returns nothing, so its effect is seen
    /// only through the entity afterwards.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ResetClashEntity(ClashCheckEntity* pThis) => ClashEngine.ResetClashEntity(pThis);

    /// <summary>
    /// Returns another ClashCheckEntity pointer from the one given, which lets results be walked as
    /// a chain by feeding each result back in.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntity* GetClashEntityNext(
        ClashCheckEntity* pThis);

    /// <summary>
    /// Forwards the progress object to ClashEngine.ResetClashProgress unchanged.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ResetClashProgress(ClashCheckProgress* pThis) => ClashEngine.ResetClashProgress(pThis);

    /// <summary>
    /// The ClashCheckInput handed over here is the same object type that SetClashInputRange and
    /// AddClashInputBox fill; the one-byte bool result is the only status this declaration returns.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool StartClashCheck(ClashCheckProgress* pThis,
        ClashCheckInput* p0);

    /// <summary>
    /// The bool p0 is marshalled as one byte; the engine's result is cast back to
    /// ClashCheckProgress*, so the call hands the caller a progress pointer it can keep using.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckProgress* SetClashProgressCallback(
        ClashCheckProgress* pThis, [MarshalAs(UnmanagedType.U1)] bool p0, IClashCheckProgressCB* p1) => (ClashCheckProgress*)ClashEngine.SetClashProgressCallback(pThis, p0, p1);

    /// <summary>
    /// Both bounds are uint, from 0 to 4294967295, so a negative value cannot be expressed; a
    /// negative int cast to uint arrives as a large number.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetClashInputRange(ClashCheckInput* pThis,
        uint p0, uint p1) => ClashEngine.SetClashInputRange(pThis, p0, p1);

    /// <summary>
    /// Returns the ForeignObjectSolid for the solid cursor's current position, the same type
    /// AddClashInputBox accepts as p4, which is how imported solids enter a clash input.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ForeignObjectSolid* GetForeignSolid(ImportSDK.SolidCursor* p0);

    /// <summary>
    /// Adds one entry to the input from two uint values, a BoundingBox_s, an OrientedBoundingBox_s,
    /// a ForeignObjectSolid and a ClashCheckResultSink pointer, all forwarded unchanged to
    /// ClashEngine.AddClashInputBox.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AddClashInputBox(ClashCheckInput* pThis,
        uint p0, uint p1, ClashCheckInput.BoundingBox_s* p2,
        ClashCheckInput.OrientedBoundingBox_s* p3, ForeignObjectSolid* p4,
        a.ClashCheckResultSink* p5) => ClashEngine.AddClashInputBox(pThis, p0, p1, p2, p3, p4, p5);

    /// <summary>
    /// Returns the id of the solid under the cursor by value; it matches ids from the other
    /// cursors.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.ForeignObjectID_e GetSolidId(
        ImportSDK.SolidCursor* p0);

    /// <summary>
    /// Solid cursor set: IsSolidValid tests the current position, GetSolidId and GetForeignSolid
    /// read it and AdvanceSolid moves on; these declarations do not stop a read after IsSolidValid
    /// has returned false.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsSolidValid(ImportSDK.SolidCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void AdvanceSolid(ImportSDK.SolidCursor* p0);

    /// <summary>
    /// Forwards the input to ClashEngine.ResetClashInput unchanged.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ResetClashInput(ClashCheckInput* pThis) => ClashEngine.ResetClashInput(pThis);

    /// <summary>
    /// Same chaining shape as GetClashEntityNext, with the engine's result cast to
    /// ClashCheckInput*.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ClashCheckInput* GetClashInputNext(ClashCheckInput* pThis) => (ClashCheckInput*)ClashEngine.GetClashInputNext(pThis);

    /// <summary>
    /// _Container_base12 set-up, clearing and disposal are three separate native calls;
    /// DisposeContainerBase0 further down takes the different _Container_base0 type, so the two
    /// disposals cannot be swapped.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe NativeRuntime._Container_base12* CreateContainerBase(
        NativeRuntime._Container_base12* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void DisposeContainerBase(NativeRuntime._Container_base12* p0);

    /// <summary>
    /// Clearing is separate from disposal, so a cleared container still needs DisposeContainerBase.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ClearContainerBase(NativeRuntime._Container_base12* p0);

    /// <summary>
    /// Takes the entity being extended and another entity, and returns a ClashCheckEntity pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntity* AppendClashEntity(
        ClashCheckEntity* pThis, ClashCheckEntity* p0);

    /// <summary>
    /// Same parameter and return types as AppendClashEntity; only the native bodies tell the two
    /// apart.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe ClashCheckEntity* MergeClashEntities(
        ClashCheckEntity* pThis, ClashCheckEntity* p0);

    /// <summary>
    /// Returns GeoType_t by value for the drawable under the cursor, alongside GetDrawableGeometry,
    /// which returns the ZKitGeometry pointer for the same position.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.GeoType_t GetDrawableGeoType(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.GetDrawableGeoType(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetDrawableId(
        ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.GetDrawableId(p0);

    /// <summary>
    /// Flags arrive as a uint bit field; single bits are tested with masks, for example (flags
    /// &amp; 2) != 0 for the second lowest bit.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetDrawableFlags(ImportSDK.DrawableCursor* p0);

    /// <summary>
    /// Unsigned count, so a loop such as for (uint i = 0; i &lt; n; i++) runs zero times for 0,
    /// whereas n - 1 would wrap to 4294967295.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetDrawableCount(ImportSDK.DrawableCursor* p0);

    /// <summary>
    /// One-byte bool result, like the other visibility and validity checks in this class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDrawableVisible(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.IsDrawableVisible(p0);

    /// <summary>
    /// Moves the drawable cursor in place; nothing is returned.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AdvanceDrawable(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.AdvanceDrawable(p0);

    /// <summary>
    /// Layer flags use the same uint bit-field form as GetDrawableFlags.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetLayerFlags(ImportSDK.LayerCursor* p0);

    /// <summary>
    /// Returns a UTF-16 char* owned by native code; new string(ptr) copies it up to the first null
    /// character, and that managed copy stays usable after the cursor moves.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe char* GetLayerName(ImportSDK.LayerCursor* p0) => ImportSDK.ImportEngine.GetLayerName(p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLayerVisible(ImportSDK.LayerCursor* p0) => ImportSDK.ImportEngine.IsLayerVisible(p0);

    /// <summary>
    /// Moves the layer cursor in place; the layer name pointer read before this call belongs to the
    /// previous position.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AdvanceLayer(ImportSDK.LayerCursor* p0) => ImportSDK.ImportEngine.AdvanceLayer(p0);

    /// <summary>
    /// Returns a MaterialID_e by value for the material under the cursor.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.MaterialID_e GetMaterialId(ImportSDK.MaterialCursor* p0);

    /// <summary>
    /// FaceSideBinding_s comes back by value, so the caller gets its own copy of the struct.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.FaceSideBinding_s GetMaterialFaceSide(
        ImportSDK.MaterialCursor* p0);

    /// <summary>
    /// Writes through four byte pointers, so each must point at writable memory such as a byte
    /// local taken with &amp;; the result is a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ReadMaterialColors(ImportSDK.MaterialCursor* p0,
        byte* p1, byte* p2, byte* p3, byte* p4);

    /// <summary>
    /// Material cursor set: IsMaterialValid, GetMaterialId, GetMaterialFaceSide, ReadMaterialColors
    /// and AdvanceMaterial work on the same MaterialCursor from CreateMaterialCursor.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsMaterialValid(ImportSDK.MaterialCursor* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void AdvanceMaterial(ImportSDK.MaterialCursor* p0);

    /// <summary>
    /// Native body; returns the ZKitGeometry pointer for the drawable under the cursor.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.ZKitGeometry* GetDrawableGeometry(
        ImportSDK.DrawableCursor* p0);

    /// <summary>
    /// Forwards the database pointer to ImportSDK.ImportEngine.CloseImportDb; the pointer itself is
    /// not cleared in the caller.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void CloseImportDb(ImportSDK.ForeignObjectImportDB* p0) => ImportSDK.ImportEngine.CloseImportDb(p0);

    /// <summary>
    /// Forwards a manager, a database pointer and a ReferenceFileID_e, and returns a
    /// ForeignObjectImportDB pointer from the engine.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectImportDB* AttachReferenceFile(
        ImportSDK.ForeignObjectManager* p0, ImportSDK.ForeignObjectImportDB* p1,
        ImportSDK.ReferenceFileID_e p2) => ImportSDK.ImportEngine.AttachReferenceFile(p0, p1, p2);

    /// <summary>
    /// Same parameter list as HasReferenceFileId below, yet each forwards to a different
    /// ImportEngine method.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasReferenceFile(ImportSDK.ForeignObjectManager* p0,
        ImportSDK.ReferenceFileID_e p1) => ImportSDK.ImportEngine.HasReferenceFile(p0, p1);

    /// <summary>
    /// Writes six doubles through caller-supplied pointers, so all six must be valid writable
    /// addresses, for example &amp;v0 through &amp;v5 of local doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void GetReferenceFileTransform(ImportSDK.ReferenceFile* pThis,
        double* p0, double* p1, double* p2, double* p3, double* p4, double* p5) => ImportSDK.ImportEngine.GetReferenceFileTransform(pThis, p0, p1, p2, p3, p4, p5);

    /// <summary>
    /// The path comes back as a NativeRuntime.NativeBlock pointer, the same type
    /// GetReferenceFileDescription returns.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.NativeBlock* GetReferenceFilePath(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.GetReferenceFilePath(p0);

    /// <summary>
    /// Returns the scale by value as a double.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe double GetReferenceFileScale(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.GetReferenceFileScale(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.NativeBlock* GetReferenceFileDescription(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.GetReferenceFileDescription(p0);

    /// <summary>
    /// Returns a ProgressStatus_e by value; IsReferenceFileLoaded, an extern just below, gives a
    /// one-byte bool instead.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.ProgressStatus_e GetReferenceFileStatus(
        ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.GetReferenceFileStatus(p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsReferenceFileLoaded(ImportSDK.ReferenceFile* p0);

    /// <summary>
    /// Takes the whole manager rather than one ReferenceFile.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ReleaseReferenceFiles(ImportSDK.ForeignObjectManager* p0);

    /// <summary>
    /// One-byte bool result forwarded from ImportSDK.ImportEngine.IsReferenceFileReadOnly.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsReferenceFileReadOnly(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.IsReferenceFileReadOnly(p0);

    /// <summary>
    /// Returns a NativeRuntime.ControlBlock pointer, the type that names travel as in this part of
    /// the API.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetReferenceFileOwner(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.GetReferenceFileOwner(p0);

    /// <summary>
    /// Forwards the ReferenceFile to ImportSDK.ImportEngine.CloseReferenceFile.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void CloseReferenceFile(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.CloseReferenceFile(p0);

    /// <summary>
    /// Takes a manager, a ReferenceFile pointer and an id, and returns a ReferenceFile pointer, the
    /// same input-and-return shape as the Create*Cursor methods.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ReferenceFile* OpenReferenceFileById(
        ImportSDK.ForeignObjectManager* p0, ImportSDK.ReferenceFile* p1,
        ImportSDK.ReferenceFileID_e p2) => ImportSDK.ImportEngine.OpenReferenceFileById(p0, p1, p2);

    /// <summary>
    /// Same signature as HasReferenceFile above.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasReferenceFileId(ImportSDK.ForeignObjectManager* p0,
        ImportSDK.ReferenceFileID_e p1) => ImportSDK.ImportEngine.HasReferenceFileId(p0, p1);

    /// <summary>
    /// Names arrive as NativeRuntime.ControlBlock pointers, the type that GetPluginName,
    /// GetCacheInfoName and GetForeignObjectManagerName also return, so a name read from one call
    /// can be passed straight into another.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ReferenceFileID_e GetReferenceFileIdForName(
        ImportSDK.ForeignObjectManager* p0, NativeRuntime.ControlBlock* p1) => ImportSDK.ImportEngine.GetReferenceFileIdForName(p0, p1);

    /// <summary>
    /// Sets a uint flag on the file named by the ControlBlock; the one-byte bool result is
    /// forwarded from the engine.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetReferenceFileFlag(ImportSDK.ForeignObjectManager* p0,
        NativeRuntime.ControlBlock* p1, uint p2) => ImportSDK.ImportEngine.SetReferenceFileFlag(p0, p1, p2);

    /// <summary>
    /// Reset and FlushReferenceManager both take only the manager and return nothing.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ResetReferenceManager(ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.ResetReferenceManager(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void FlushReferenceManager(ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.FlushReferenceManager(p0);

    /// <summary>
    /// Removes by name rather than by ReferenceFileID_e.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void RemoveReferenceFile(ImportSDK.ForeignObjectManager* p0,
        NativeRuntime.ControlBlock* p1) => ImportSDK.ImportEngine.RemoveReferenceFile(p0, p1);

    /// <summary>
    /// The CacheInfo getters read name, size, count and creation and modification times from one
    /// CacheInfo pointer obtained through GetCacheInfoAt.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetCacheInfoName(ImportSDK.CacheInfo* p0) => ImportSDK.ImportEngine.GetCacheInfoName(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe uint GetCacheInfoSize(ImportSDK.CacheInfo* p0) => ImportSDK.ImportEngine.GetCacheInfoSize(p0);

    /// <summary>
    /// Unsigned count; 0 is a representable result and makes counting loops run zero times.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe uint GetCacheInfoCount(ImportSDK.CacheInfo* p0) => ImportSDK.ImportEngine.GetCacheInfoCount(p0);

    /// <summary>
    /// Returns a pointer to a SystemTime_s, so the time is read in place from native memory rather
    /// than copied.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.SystemTime_s* GetCacheInfoCreated(ImportSDK.CacheInfo* p0) => ImportSDK.ImportEngine.GetCacheInfoCreated(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.SystemTime_s* GetCacheInfoModified(ImportSDK.CacheInfo* p0) => ImportSDK.ImportEngine.GetCacheInfoModified(p0);

    /// <summary>
    /// Takes a uint index paired with GetCacheInfoContainerCount; with unsigned types, for (uint i
    /// = 0; i &lt; count; i++) is safe for count 0, while count - 1 wraps to 4294967295.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.CacheInfo* GetCacheInfoAt(
        ImportSDK.CacheInfoContainer* p0, uint p1) => ImportSDK.ImportEngine.GetCacheInfoAt(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe uint GetCacheInfoContainerCount(ImportSDK.CacheInfoContainer* p0) => ImportSDK.ImportEngine.GetCacheInfoContainerCount(p0);

    /// <summary>
    /// Clears the container's entries; the container pointer itself stays the caller's.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ClearCacheInfoContainer(ImportSDK.CacheInfoContainer* p0) => ImportSDK.ImportEngine.ClearCacheInfoContainer(p0);

    /// <summary>
    /// Takes the manager and a container pointer and returns a container pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.CacheInfoContainer* AddCacheInfoContainer(
        ImportSDK.ForeignObjectManager* p0, ImportSDK.CacheInfoContainer* p1) => ImportSDK.ImportEngine.AddCacheInfoContainer(p0, p1);

    /// <summary>
    /// Plugin name, path and version each come back as NativeRuntime.ControlBlock pointers.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetPluginName(ImportSDK.PluginInfo* p0) => ImportSDK.ImportEngine.GetPluginName(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetPluginPath(ImportSDK.PluginInfo* p0) => ImportSDK.ImportEngine.GetPluginPath(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetPluginVersion(ImportSDK.PluginInfo* p0) => ImportSDK.ImportEngine.GetPluginVersion(p0);

    /// <summary>
    /// Same index and count shape as GetCacheInfoAt, using GetPluginInfoCount for the bound.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.PluginInfo* GetPluginInfoAt(
        ImportSDK.PluginInfoContainer* p0, uint p1) => ImportSDK.ImportEngine.GetPluginInfoAt(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe uint GetPluginInfoCount(ImportSDK.PluginInfoContainer* p0) => ImportSDK.ImportEngine.GetPluginInfoCount(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ClearPluginInfoContainer(ImportSDK.PluginInfoContainer* p0) => ImportSDK.ImportEngine.ClearPluginInfoContainer(p0);

    /// <summary>
    /// Same shape as AddCacheInfoContainer, for plugin information.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.PluginInfoContainer* AddPluginInfoContainer(
        ImportSDK.ForeignObjectManager* p0, ImportSDK.PluginInfoContainer* p1) => ImportSDK.ImportEngine.AddPluginInfoContainer(p0, p1);

    /// <summary>
    /// One-byte bool result forwarded from the engine.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsForeignObjectManagerOpen(ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.IsForeignObjectManagerOpen(p0);

    /// <summary>
    /// SetForeignObjectManagerFlag and SetForeignObjectManagerEnabled have identical signatures, a
    /// manager and a one-byte bool, so swapping them compiles silently.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetForeignObjectManagerFlag(ImportSDK.ForeignObjectManager* p0, [MarshalAs(UnmanagedType.U1)] bool p1) => ImportSDK.ImportEngine.SetForeignObjectManagerFlag(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetForeignObjectManagerEnabled(ImportSDK.ForeignObjectManager* p0, [MarshalAs(UnmanagedType.U1)] bool p1) => ImportSDK.ImportEngine.SetForeignObjectManagerEnabled(p0, p1);

    /// <summary>
    /// Getter and setter both use NativeRuntime.ControlBlock pointers for the name.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe NativeRuntime.ControlBlock* GetForeignObjectManagerName(ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.GetForeignObjectManagerName(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetForeignObjectManagerName(ImportSDK.ForeignObjectManager* p0,
        NativeRuntime.ControlBlock* p1) => ImportSDK.ImportEngine.SetForeignObjectManagerName(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void CloseForeignObjectManager(ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.CloseForeignObjectManager(p0);

    /// <summary>
    /// Returns a separate ForeignObjectManager pointer from the engine; the one passed in is left
    /// to the caller.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectManager* CloneForeignObjectManager(
        ImportSDK.ForeignObjectManager* p0) => ImportSDK.ImportEngine.CloneForeignObjectManager(p0);

    /// <summary>
    /// Takes _Container_base0, not the _Container_base12 handled by DisposeContainerBase.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void DisposeContainerBase0(NativeRuntime._Container_base0* p0);

    /// <summary>
    /// The four trailing bools each marshal as one byte; because they are positional and unnamed,
    /// passing them in a different order compiles silently and changes the material.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ReferenceObjectCustomMaterial_e CreateCustomMaterial(ZKitModel* pThis,
        dz_color_t* p0, dz_color_t* p1, dz_materialshininess_t p2, [MarshalAs(UnmanagedType.U1)] bool p3,
        [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6) => ZKit.CreateCustomMaterial(pThis, p0, p1, p2, p3, p4, p5, p6);

    /// <summary>
    /// gll_ calls take their container, line and state handles by value and report through
    /// gll_result_t.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static gll_result_t gll_setgridlinestate(
        gll_gridlinecontainer_t p0, gll_gridline_t p1, gll_gridlinestate_t p2) => ZKit.gll_setgridlinestate(p0, p1, p2);

    /// <summary>
    /// The eleven arguments after the container are two identical groups, p1 to p5 and p6 to p10,
    /// each a vector, a wide string, two doubles and a uint; fixed (char* s = text) gives the
    /// null-terminated UTF-16 pointer native code expects.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe gll_gridline_t gll_addgridlineW(
        gll_gridlinecontainer_t p0, dz_vector_t* p1, char* p2, double p3,
        double p4, uint p5, dz_vector_t* p6, char* p7, double p8, double p9,
        uint p10) => ZKit.gll_addgridlineW(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10);

    /// <summary>
    /// PreserveSig keeps the native signature; state presentation takes a line width and a color
    /// for one gridline state.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern gll_result_t gll_setscenecontextstatepresentation(
        gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2,
        gll_gridlinestate_t p3, dz_materiallinewidth_t p4, dz_color_t p5);

    /// <summary>
    /// The label text here is a narrow sbyte* string with a uint beside it, unlike the wide char*
    /// strings in gll_addgridlineW.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe gll_result_t gll_setscenecontextpresentation(
        gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2,
        sbyte* p3, uint p4, BitmapFontColor_t p5, BitmapFontColor_t p6);

    /// <summary>
    /// gll_attachscenecontext and gll_detachscenecontext take the same container, scene and context
    /// triple.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static gll_result_t gll_attachscenecontext(
        gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2) => ZKit.gll_attachscenecontext(p0, p1, p2);

    /// <summary>
    /// Takes an int as the front-buffer setting for the whole container.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern gll_result_t gll_gridlinecontainersetfrontbuffer(
        gll_gridlinecontainer_t p0, int p1);

    /// <summary>
    /// Container creation takes a world and a charset; gll_deletegridlinecontainer takes the same
    /// container handle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static gll_gridlinecontainer_t gll_creategridlinecontainer(
        dz_world_t p0, BitmapFontCharset_t p1) => ZKit.gll_creategridlinecontainer(p0, p1);

    /// <summary>
    /// Clipping planes are addressed by an int index, also used by SetClippingPlaneEdge and
    /// RemoveClippingPlane.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetClippingPlaneState(DynamicClippingPlanes* pThis, int p0,
        DynamiClippingPlaneState_e p1) => ZKit.SetClippingPlaneState(pThis, p0, p1);

    /// <summary>
    /// Results are written into the DoubleBuffer and IntBuffer passed by pointer; the bool is
    /// marshalled as one byte.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void PickInCamera(ZKitPicker* pThis, Camera_s* p0,
        [MarshalAs(UnmanagedType.U1)] bool p1, NativeRuntime.DoubleBuffer* p2, NativeRuntime.IntBuffer* p3) => ZKit.PickInCamera(pThis, p0, p1, p2, p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void PickWithCamera(ZKitPicker* pThis, Camera_s* p0,
        NativeRuntime.DoubleBuffer* p1, NativeRuntime.ht* p2);

    /// <summary>
    /// Takes two vertices by pointer for one plane object.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SetClippingPlaneNormal(DynamicClippingPlanes* pThis,
        GeometryObjectLib.Vertex* p0, GeometryObjectLib.Vertex* p1);

    /// <summary>
    /// Edge setting takes an index and two vertices by pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetClippingPlaneEdge(DynamicClippingPlanes* pThis,
        int p0, GeometryObjectLib.Vertex* p1, GeometryObjectLib.Vertex* p2) => ZKit.SetClippingPlaneEdge(pThis, p0, p1, p2);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void RemoveClippingPlane(DynamicClippingPlanes* pThis, int p0) => ZKit.RemoveClippingPlane(pThis, p0);

    /// <summary>
    /// The cast re-types ZKit's result as DynamicClippingPlanes*, the pThis type of the
    /// clipping-plane calls above.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe DynamicClippingPlanes* GetClippingPlanes(ZKitModel* pThis) => (DynamicClippingPlanes*)ZKit.GetClippingPlanes(pThis);

    /// <summary>
    /// Compares two vertices against the planes and returns an int from ZKit.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int ComparePlanePoints(DynamicClippingPlanes* pThis,
        GeometryObjectLib.Vertex* p0, GeometryObjectLib.Vertex* p1) => ZKit.ComparePlanePoints(pThis, p0, p1);

    /// <summary>
    /// The Vertex helpers take pThis and return a Vertex*, so whether they change pThis in place or
    /// point elsewhere is decided by the native bodies.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* ScaleVertex(
        GeometryObjectLib.Vertex* pThis, double p0);

    /// <summary>
    /// Returns a double by value; for a vertex at (3, 4, 0) the Euclidean length is 5.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetVertexLength(GeometryObjectLib.Vertex* pThis);

    /// <summary>
    /// Takes a camera, two 2D screen vertices and a bool, and writes through two 3D vertex
    /// pointers; the one-byte bool result is returned by the native body.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool PickVertexRange(ZKitPicker* pThis, Camera_s* p0,
        GeometryObjectLib.Vertex2D* p1, GeometryObjectLib.Vertex2D* p2,
        [MarshalAs(UnmanagedType.U1)] bool p3, GeometryObjectLib.Vertex* p4, GeometryObjectLib.Vertex* p5);

    /// <summary>
    /// Returns the picked object's ForeignObjectID_e by value; the eight arguments are forwarded
    /// unchanged to ZKit.PickForeignObjectAt.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e PickForeignObjectAt(ZKitPicker* pThis,
        Camera_s* p0, GeometryObjectLib.Vertex2D* p1,
        GeometryObjectLib.Vertex2D* p2, double p3,
        GeometryObjectLib.Vertex* p4, NativeRuntime.iu* p5, NativeRuntime.VectorBase* p6) => ZKit.PickForeignObjectAt(pThis, p0, p1, p2, p3, p4, p5, p6);

    /// <summary>
    /// Settings are given per ForeignObjectState_e value through a ColorEntitySettings_s pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SetColorEntitySettings(ZKitModel* pThis,
        ForeignObjectState_e p0, ColorEntitySettings_s* p1);

    /// <summary>
    /// SetForeignObjectState and ResetForeignObjectState take the same model and MapNode pointers;
    /// only the setter also takes a state.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SetForeignObjectState(ZKitModel* pThis, NativeRuntime.MapNode* p0,
        ForeignObjectState_e p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void ResetForeignObjectState(ZKitModel* pThis, NativeRuntime.MapNode* p0);

    /// <summary>
    /// Releases the curve given; AppendCompositeCurve below joins one curve onto another and
    /// returns the first curve's type.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void ReleaseCompositeCurve(GeometryObjectLib.CompositeCurve3D* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.CompositeCurve3D* AppendCompositeCurve(
        GeometryObjectLib.CompositeCurve3D* pThis,
        GeometryObjectLib.CompositeCurve3D* p0);

    /// <summary>
    /// Passes a model, an import database, a transform and several native map structures straight
    /// into the native import body.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void ImportForeignObjectGeometry(ZKitModel* pThis,
        ImportSDK.ForeignObjectImportDB* p0, NativeRuntime.io* p1,
        GeometryObjectLib.Transform* p2, NativeRuntime.ip* p3, NativeRuntime.MapContext* p4,
        NativeRuntime.MapNode* p5, NativeRuntime.MapTreeHead* p6);

    /// <summary>
    /// Builds a Transform from four vertices and a double, writing into pThis and returning a
    /// Transform pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Transform* ComposeTransform(
        GeometryObjectLib.Transform* pThis, GeometryObjectLib.Vertex* p0,
        GeometryObjectLib.Vertex* p1, GeometryObjectLib.Vertex* p2,
        GeometryObjectLib.Vertex* p3, double p4);

    /// <summary>
    /// Translates by three separate doubles rather than by another vertex.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* TranslateVertex(
        GeometryObjectLib.Vertex* pThis, double p0, double p1, double p2);

    /// <summary>
    /// Takes two vertices by pointer and returns a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsVertexInModel(ZKitModel* pThis,
        GeometryObjectLib.Vertex* p0, GeometryObjectLib.Vertex* p1);

    /// <summary>
    /// Normalising in the usual sense divides by the length, so (3, 4, 0) becomes (0.6, 0.8, 0); a
    /// zero-length vertex has no direction, and this declaration does not say how that case is
    /// handled.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* NormalizeVertex(
        GeometryObjectLib.Vertex* pThis);

    /// <summary>
    /// World, window, scene and scene context are read from a model by value as handles; these
    /// handles are the ones the dzg_ and gll_ calls take.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe dz_world_t GetModelWorld(ZKitModel* pThis) => ZKit.GetModelWorld(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe dz_window_t GetModelWindow(ZKitModel* pThis) => ZKit.GetModelWindow(pThis);

    /// <summary>
    /// Forwards the model to ZKit.DisposeModel; the caller's pointer is left as it was.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DisposeModel(ZKitModel* pThis) => ZKit.DisposeModel(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DisposePicker(ZKitPicker* pThis) => ZKit.DisposePicker(pThis);

    /// <summary>
    /// Takes only the container handle from gll_creategridlinecontainer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static gll_result_t gll_deletegridlinecontainer(
        gll_gridlinecontainer_t p0) => ZKit.gll_deletegridlinecontainer(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe dz_scene_t GetModelScene(ZKitModel* pThis) => ZKit.GetModelScene(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe dz_scenecontext_t GetModelSceneContext(ZKitModel* pThis) => ZKit.GetModelSceneContext(pThis);

    /// <summary>
    /// Takes the same triple that gll_attachscenecontext was given.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static gll_result_t gll_detachscenecontext(
        gll_gridlinecontainer_t p0, dz_scene_t p1, dz_scenecontext_t p2) => ZKit.gll_detachscenecontext(p0, p1, p2);

    /// <summary>
    /// Attaches the picker to a model and returns a ZKitPicker pointer from ZKit.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ZKitPicker* AttachPickerToModel(ZKitPicker* pThis,
        ZKitModel* p0) => ZKit.AttachPickerToModel(pThis, p0);

    /// <summary>
    /// Returns a ZKitModel pointer from ZKit.CloneModel; the source model is not changed by this
    /// wrapper.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ZKitModel* CloneModel(ZKitModel* pThis) => ZKit.CloneModel(pThis);

    /// <summary>
    /// 2D counterpart of TranslateVertex, taking two doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex2D* OffsetVertex2D(
        GeometryObjectLib.Vertex2D* pThis, double p0, double p1);

    /// <summary>
    /// Hierarchy cursor set: object id, parent id and relation type are read from the current node,
    /// IsHierarchyNodeValid tests it and AdvanceHierarchy moves on.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetHierarchyObjectId(
        ImportSDK.HierarchyCursor* p0) => ImportSDK.ImportEngine.GetHierarchyObjectId(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetHierarchyParentId(
        ImportSDK.HierarchyCursor* p0) => ImportSDK.ImportEngine.GetHierarchyParentId(p0);

    /// <summary>
    /// Returns HierarchyRelationType_e by value for the current node.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.HierarchyRelationType_e GetHierarchyRelationType(
        ImportSDK.HierarchyCursor* p0) => ImportSDK.ImportEngine.GetHierarchyRelationType(p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsHierarchyNodeValid(ImportSDK.HierarchyCursor* p0) => ImportSDK.ImportEngine.IsHierarchyNodeValid(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AdvanceHierarchy(ImportSDK.HierarchyCursor* p0) => ImportSDK.ImportEngine.AdvanceHierarchy(p0);

    /// <summary>
    /// Log cursor set: level, type, message, source and object id are read from the current entry,
    /// IsLogEntryValid tests it and AdvanceLog moves on.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.LogCursor2.Level_t GetLogLevel(
        ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.GetLogLevel(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.LogCursor2.Type_t GetLogType(
        ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.GetLogType(p0);

    /// <summary>
    /// Message and source come back as narrow sbyte* strings; Marshal.PtrToStringAnsi copies one up
    /// to its first zero byte into a managed string.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe sbyte* GetLogMessage(ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.GetLogMessage(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe sbyte* GetLogSource(ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.GetLogSource(p0);

    /// <summary>
    /// The object id lets a log entry be matched against ids from the other cursors.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetLogObjectId(
        ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.GetLogObjectId(p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLogEntryValid(ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.IsLogEntryValid(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void AdvanceLog(ImportSDK.LogCursor2* p0) => ImportSDK.ImportEngine.AdvanceLog(p0);

    /// <summary>
    /// 2D counterpart of NormalizeVertex, with the same zero-length case.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex2D* NormalizeVertex2D(
        GeometryObjectLib.Vertex2D* pThis);

    /// <summary>
    /// Takes a uint index paired with GetContourCount; GetOuterContour below reads the outer
    /// contour without an index.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Contour* GetContourAt(
        GeometryObjectLib.ContourWithHoles* pThis, uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe uint GetContourCount(GeometryObjectLib.ContourWithHoles* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Contour* GetOuterContour(
        GeometryObjectLib.ContourWithHoles* pThis);

    /// <summary>
    /// One-byte bool result from the native body.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool HasHoles(GeometryObjectLib.ContourWithHoles* pThis);

    /// <summary>
    /// GetPropertyType reports which of GetComplexProperty and GetSingleValueProperty applies to a
    /// property; the two return differently typed pointers for the same input.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3PropertyComplex* GetComplexProperty(
        ImportCommon.IFC2X3Property* p0) => ImportSDK.ImportEngine.GetComplexProperty(p0);

    /// <summary>
    /// Name and description come back as UTF-16 char* strings owned by native code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe char* GetPropertyName(ImportCommon.IFC2X3Property* p0) => ImportSDK.ImportEngine.GetPropertyName(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe char* GetPropertyDescription(ImportCommon.IFC2X3Property* p0) => ImportSDK.ImportEngine.GetPropertyDescription(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3PropertySingleValue* GetSingleValueProperty(
        ImportCommon.IFC2X3Property* p0) => ImportSDK.ImportEngine.GetSingleValueProperty(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3Property.Type_t GetPropertyType(
        ImportCommon.IFC2X3Property* p0) => ImportSDK.ImportEngine.GetPropertyType(p0);

    /// <summary>
    /// A complex property has its own name and a nested IFC2X3PropertySet from
    /// GetComplexPropertySet, so nested properties are read with the same GetPropertyCount and
    /// GetPropertyAt loop on that set.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe char* GetComplexPropertyName(ImportCommon.IFC2X3PropertyComplex* p0) => ImportSDK.ImportEngine.GetComplexPropertyName(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3PropertySet* GetComplexPropertySet(
        ImportCommon.IFC2X3PropertyComplex* p0) => ImportSDK.ImportEngine.GetComplexPropertySet(p0);

    /// <summary>
    /// GetSingleValueType reports which of GetLogicalValue, GetIntegerValue, GetStringValue and
    /// GetRealValue matches a single value; IsSingleValueNull can be checked first.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3PropertySingleValue.Logical_s GetLogicalValue(
        ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.GetLogicalValue(p0);

    /// <summary>
    /// Returns a 64-bit long; GetSingleValueInt below returns an int, which cannot hold values
    /// outside -2147483648 to 2147483647.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe long GetIntegerValue(ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.GetIntegerValue(p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int GetSingleValueInt(ImportCommon.IFC2X3PropertySingleValue* p0);

    /// <summary>
    /// One-byte bool result forwarded from the engine.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSingleValueNull(ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.IsSingleValueNull(p0);

    /// <summary>
    /// UTF-16 char* owned by native code; new string(ptr) copies it up to the first null character.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe char* GetStringValue(ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.GetStringValue(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe double GetRealValue(
        ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.GetRealValue(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3PropertySingleValue.ValueType_t
       GetSingleValueType(ImportCommon.IFC2X3PropertySingleValue* p0) => ImportSDK.ImportEngine.GetSingleValueType(p0);

    /// <summary>
    /// Takes a uint index paired with GetPropertyCount; with unsigned types a count of 0 makes for
    /// (uint i = 0; i &lt; count; i++) run zero times.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.IFC2X3Property* GetPropertyAt(
        ImportCommon.IFC2X3PropertySet* p0, uint p1) => ImportSDK.ImportEngine.GetPropertyAt(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe uint GetPropertyCount(ImportCommon.IFC2X3PropertySet* p0) => ImportSDK.ImportEngine.GetPropertyCount(p0);

    /// <summary>
    /// Returns a RedlineZkitID by value; that id is what IsRedlineVisible, ApplyRedlineStyle and
    /// the window calls take.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe RedlineZkitID AddRedline(RedliningZkit* p0, CRedline* p1) => ZKit.AddRedline(p0, p1);

    /// <summary>
    /// Takes a 3D point, a wide text pointer and a 2D point, and returns a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineText(CRedline* p0, red_point3d_t p1, char* p2,
        red_point2d_t p3) => ZKit.SetRedlineText(p0, p1, p2, p3);

    /// <summary>
    /// C runtime free; free(null) does nothing, and freeing the same block twice is undefined.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void free(void* p0);

    /// <summary>
    /// p3 is a raw red_line2d_t pointer, so the declaration carries no length; the caller's buffer
    /// and p2 must agree with what the native side writes.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GetRedlineLines(CRedline* p0, red_point3d_t p1, uint p2,
        red_line2d_t* p3);

    /// <summary>
    /// C runtime malloc; it returns null when it cannot allocate, and malloc(0) may return null or
    /// a unique pointer, both of which free accepts.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* malloc(ulong p0);

    /// <summary>
    /// 3D and 2D line adds take their line struct by value and return a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AddRedlineLine3D(CRedline* p0, red_line3d_t p1) => ZKit.AddRedlineLine3D(p0, p1);

    /// <summary>
    /// Text is placed at a 2D point from a wide char* string.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AddRedlineText(CRedline* p0, red_point2d_t p1,
        char* p2);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AddRedlineLine2D(CRedline* p0, red_line2d_t p1) => ZKit.AddRedlineLine2D(p0, p1);

    /// <summary>
    /// The six output pointers mirror the six value parameters of SetRedlineProjection, so a
    /// projection read here can be passed straight back.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GetRedlineProjection(CRedline* p0,
        red_projection_e* p1, double* p2, double* p3, red_point3d_t* p4,
        red_point3d_t* p5, red_point3d_t* p6);

    /// <summary>
    /// Forwards the projection enum, two doubles and three points by value to
    /// ZKit.SetRedlineProjection.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineProjection(CRedline* p0, red_projection_e p1,
        double p2, double p3, red_point3d_t p4, red_point3d_t p5,
        red_point3d_t p6) => ZKit.SetRedlineProjection(p0, p1, p2, p3, p4, p5, p6);

    /// <summary>
    /// Tests a 3D point against the redline and returns a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ContainsRedlinePoint(CRedline* p0, red_point3d_t p1);

    /// <summary>
    /// Forwards the redline to ZKit.ClearRedline.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ClearRedline(CRedline* p0) => ZKit.ClearRedline(p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRedlineVisible(RedliningZkit* p0, RedlineZkitID p1) => ZKit.IsRedlineVisible(p0, p1);

    /// <summary>
    /// Merge and clone cast ZKit's results back to CRedline*, an unchecked pointer cast.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe CRedline* MergeRedlines(CRedline* pThis, CRedline* p0) => (CRedline*)ZKit.MergeRedlines(pThis, p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe CRedline* CloneRedline(CRedline* pThis) => (CRedline*)ZKit.CloneRedline(pThis);

    /// <summary>
    /// SetRedlineStyle and SetRedlineStyleForZone have identical signatures, a style, two colors, a
    /// uint and a narrow string, so swapping them compiles silently.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineStyle(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_color_t p2, uint p3,
        sbyte* p4) => ZKit.SetRedlineStyle(pThis, p0, p1, p2, p3, p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool SetRedlineStyleForZone(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, dz_color_t p1, dz_color_t p2, uint p3,
        sbyte* p4);

    /// <summary>
    /// Returns the system's active ANSI code page, for example 1252 on many Western European
    /// Windows setups; passing it as WideCharToMultiByte's first argument converts to that page.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern uint GetACP();

    /// <summary>
    /// With p3 = -1 the source is read up to its null and the terminator is counted; with p5 = 0
    /// nothing is written and the needed byte count is returned. Converting "abc" that way first
    /// yields 4, then a 4-byte buffer receives the text plus its zero; a return of 0 means failure.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1,
        char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// SetRedlineColor, SetRedlineLineWidth and SetRedlineTextColor share one parameter list, a
    /// style, a color and a line width, so swapping them compiles silently.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineColor(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, dz_color_t p1,
        dz_materiallinewidth_t p2) => ZKit.SetRedlineColor(pThis, p0, p1, p2);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineLineWidth(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, dz_color_t p1,
        dz_materiallinewidth_t p2) => ZKit.SetRedlineLineWidth(pThis, p0, p1, p2);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetRedlineTextColor(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, dz_color_t p1,
        dz_materiallinewidth_t p2) => ZKit.SetRedlineTextColor(pThis, p0, p1, p2);

    /// <summary>
    /// Reads a color for a style and two int values into the dz_color_t the caller points at.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GetRedlineColorAt(RedliningZkit* pThis,
        RedliningZkit.VisualStyle_e p0, int p1, int p2, dz_color_t* p3);

    /// <summary>
    /// ApplyRedlineStyle and ResetRedlineStyle share a signature of redline id and style.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ApplyRedlineStyle(RedliningZkit* pThis,
        RedlineZkitID p0, RedliningZkit.VisualStyle_e p1) => ZKit.ApplyRedlineStyle(pThis, p0, p1);

    /// <summary>
    /// Show, Hide and RemoveRedlineFromWindow share one signature: a window, a redline id and a
    /// style.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ShowRedlineInWindow(RedliningZkit* pThis,
        dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) => ZKit.ShowRedlineInWindow(pThis, p0, p1, p2);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ResetRedlineStyle(RedliningZkit* pThis,
        RedlineZkitID p0, RedliningZkit.VisualStyle_e p1) => ZKit.ResetRedlineStyle(pThis, p0, p1);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HideRedlineInWindow(RedliningZkit* pThis,
        dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) => ZKit.HideRedlineInWindow(pThis, p0, p1, p2);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RemoveRedlineFromWindow(RedliningZkit* pThis,
        dz_window_t p0, RedlineZkitID p1, RedliningZkit.VisualStyle_e p2) => ZKit.RemoveRedlineFromWindow(pThis, p0, p1, p2);

    /// <summary>
    /// Scene and world checks return one-byte bools from ZKit.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRedliningInScene(RedliningZkit* pThis,
        dz_scene_t p0, dz_scenecontext_t p1) => ZKit.IsRedliningInScene(pThis, p0, p1);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRedliningInWorld(RedliningZkit* pThis,
        dz_world_t p0) => ZKit.IsRedliningInWorld(pThis, p0);

    /// <summary>
    /// Clone returns a RedliningZkit pointer from ZKit; DisposeRedlining takes one.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe RedliningZkit* CloneRedlining(RedliningZkit* pThis) => ZKit.CloneRedlining(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DisposeRedlining(RedliningZkit* pThis) => ZKit.DisposeRedlining(pThis);

    /// <summary>
    /// Foreign object cursor set: IsForeignObjectCursorValid and HasForeignObjectCursorNext test
    /// the cursor, the getters below read it and AdvanceForeignObjectCursor moves it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsForeignObjectCursorValid(ImportSDK.ForeignObjectCursor* p0);

    /// <summary>
    /// Writes six doubles through caller-supplied pointers, so all six must point at writable
    /// doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void GetForeignObjectBounds(ImportSDK.ForeignObjectCursor* p0,
        double* p1, double* p2, double* p3, double* p4, double* p5, double* p6) => ImportSDK.ImportEngine.GetForeignObjectBounds(p0, p1, p2, p3, p4, p5, p6);

    /// <summary>
    /// Returns a ReferenceObjectClass pointer into native memory for the current object.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.ReferenceObjectClass* GetForeignObjectReferenceClass(
        ImportSDK.ForeignObjectCursor* p0) => ImportSDK.ImportEngine.GetForeignObjectReferenceClass(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectID_e GetForeignObjectCursorId(
        ImportSDK.ForeignObjectCursor* p0) => ImportSDK.ImportEngine.GetForeignObjectCursorId(p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasForeignObjectCursorNext(ImportSDK.ForeignObjectCursor* p0) => ImportSDK.ImportEngine.HasForeignObjectCursorNext(p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void AdvanceForeignObjectCursor(ImportSDK.ForeignObjectCursor* p0);

    /// <summary>
    /// Takes the database and a cursor pointer and returns a cursor pointer, the shape shared by
    /// every Create*Cursor method here.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.ForeignObjectCursor* CreateForeignObjectCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.ForeignObjectCursor* p1) => ImportSDK.ImportEngine.CreateForeignObjectCursor(p0, p1);

    /// <summary>
    /// ExternalVersion values are read and written through double pointers, never by value.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void GetExternalVersionValues(ImportCommon.ExternalVersion* p0,
        double* p1, double* p2, double* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe double GetExternalVersionMajor(ImportCommon.ExternalVersion* p0);

    /// <summary>
    /// Unlike GetExternalVersionMajor, which returns a double, the setter takes the new value by
    /// pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void SetExternalVersionMajor(ImportCommon.ExternalVersion* p0, double* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void SetExternalVersionValues(ImportCommon.ExternalVersion* p0,
        double* p1, double* p2, double* p3);

    /// <summary>
    /// Returns ExternalVersion.Type_t by value.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.ExternalVersion.Type_t GetExternalVersionType(
        ImportCommon.ExternalVersion* p0);

    /// <summary>
    /// Returns the ExternalVersion for the cursor's current object, the pointer the version getters
    /// and setters above take.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportCommon.ExternalVersion* GetExternalVersion(
        ImportSDK.ForeignObjectCursor* p0);

    /// <summary>
    /// ExternalGUID can be read as a double pointer, a TSGUID_t pointer or a narrow string;
    /// GetExternalGuidType reports its kind.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe double* GetExternalGuidData(ImportCommon.ExternalGUID* p0) => ImportSDK.ImportEngine.GetExternalGuidData(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.ExternalGUID.TSGUID_t* GetExternalGuidTs(
        ImportCommon.ExternalGUID* p0) => ImportSDK.ImportEngine.GetExternalGuidTs(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe sbyte* GetExternalGuidString(ImportCommon.ExternalGUID* p0) => ImportSDK.ImportEngine.GetExternalGuidString(p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.ExternalGUID.Type_t GetExternalGuidType(
        ImportCommon.ExternalGUID* p0) => ImportSDK.ImportEngine.GetExternalGuidType(p0);

    /// <summary>
    /// Returns the ExternalGUID pointer for the cursor's current object, the input of the GUID
    /// readers above.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportCommon.ExternalGUID* GetExternalGuid(
        ImportSDK.ForeignObjectCursor* p0) => ImportSDK.ImportEngine.GetExternalGuid(p0);

    /// <summary>
    /// Takes pThis, another vertex and a double, and returns a Vertex pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* InterpolateVertex(
        GeometryObjectLib.Vertex* pThis, GeometryObjectLib.Vertex* p0, double p1);

    /// <summary>
    /// Unlike AddVertex, which returns a Vertex pointer, SubtractVertex below returns nothing, so
    /// its result comes back only through the pointers given.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* AddVertex(
        GeometryObjectLib.Vertex* pThis, GeometryObjectLib.Vertex* p0,
        GeometryObjectLib.Vertex* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SubtractVertex(GeometryObjectLib.Vertex* pThis,
        GeometryObjectLib.Vertex* p0, GeometryObjectLib.Vertex* p1);

    /// <summary>
    /// Writes three vertices and six doubles through caller-supplied pointers, all of which must be
    /// writable.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void GetForeignObjectTransform(ImportSDK.ForeignObjectCursor* p0,
        GeometryObjectLib.Vertex* p1, GeometryObjectLib.Vertex* p2,
        GeometryObjectLib.Vertex* p3, double* p4, double* p5, double* p6,
        double* p7, double* p8, double* p9);

    /// <summary>
    /// Takes two database pointers and returns one.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.ForeignObjectImportDB* CopyImportDb(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.ForeignObjectImportDB* p1);

    /// <summary>
    /// CreateSolidCursor and CreateMaterialCursor are native externs while the other Create*Cursor
    /// methods forward to ImportSDK.ImportEngine, yet all take the database first and a cursor
    /// second.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.SolidCursor* CreateSolidCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.SolidCursor* p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.LogCursor2* CreateLogCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.LogCursor2* p1) => ImportSDK.ImportEngine.CreateLogCursor(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.LayerCursor* CreateLayerCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.LayerCursor* p1) => ImportSDK.ImportEngine.CreateLayerCursor(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe ImportSDK.MaterialCursor* CreateMaterialCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.MaterialCursor* p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.HierarchyCursor* CreateHierarchyCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.HierarchyCursor* p1) => ImportSDK.ImportEngine.CreateHierarchyCursor(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.DrawableCursor* CreateDrawableCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.DrawableCursor* p1) => ImportSDK.ImportEngine.CreateDrawableCursor(p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ImportSDK.AttributeCursor* CreateAttributeCursor(
        ImportSDK.ForeignObjectImportDB* p0, ImportSDK.AttributeCursor* p1) => ImportSDK.ImportEngine.CreateAttributeCursor(p0, p1);

    /// <summary>
    /// Size is a ulong, so -1 cast to it requests 18446744073709551615 bytes.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* AllocateForeignBuffer(ulong p0);

    /// <summary>
    /// Symbol entries are addressed by an int index, the same index SelectSymbolEntry,
    /// SetSymbolOrigin, GetSymbolFlags and SetSymbolBounds take.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ClearSymbolEntry(ZKitSymbolLibrary2D* pThis, int p0) => ZKit.ClearSymbolEntry(pThis, p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SelectSymbolEntry(ZKitSymbolLibrary2D* pThis, int p0) => ZKit.SelectSymbolEntry(pThis, p0);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetSymbolOrigin(ZKitSymbolLibrary2D* pThis, int p0,
        dz_vector_t* p1) => ZKit.SetSymbolOrigin(pThis, p0, p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int GetSymbolFlags(ZKitSymbolLibrary2D* pThis, int p0) => ZKit.GetSymbolFlags(pThis, p0);

    /// <summary>
    /// Returns an int, the same type the other symbol calls take as their index; the glyph bytes
    /// arrive through a raw byte pointer with two uint values beside them.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int AddSymbolGlyph(ZKitSymbolLibrary2D* pThis, double p0,
        double p1, uint p2, uint p3, byte* p4) => ZKit.AddSymbolGlyph(pThis, p0, p1, p2, p3, p4);

    /// <summary>
    /// Bounds are four doubles for one symbol index.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetSymbolBounds(ZKitSymbolLibrary2D* pThis,
        int p0, double p1, double p2, double p3, double p4) => ZKit.SetSymbolBounds(pThis, p0, p1, p2, p3, p4);

    /// <summary>
    /// GetSymbolCount and GetSymbolEntryCount both return int counts from the same library through
    /// separate ZKit calls.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int GetSymbolCount(ZKitSymbolLibrary2D* pThis) => ZKit.GetSymbolCount(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int GetSymbolEntryCount(ZKitSymbolLibrary2D* pThis) => ZKit.GetSymbolEntryCount(pThis);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void ClearSymbolLibrary(ZKitSymbolLibrary2D* pThis) => ZKit.ClearSymbolLibrary(pThis);

    /// <summary>
    /// Attaches the library to a world, scene and scene context and returns a ZKitSymbolLibrary2D
    /// pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ZKitSymbolLibrary2D* AttachSymbolLibrary(
        ZKitSymbolLibrary2D* pThis, dz_world_t p0, dz_scene_t p1,
        dz_scenecontext_t p2) => ZKit.AttachSymbolLibrary(pThis, p0, p1, p2);

    /// <summary>
    /// Arc radius, start, end, sweep and center are each read by a separate native call on the same
    /// Arc3D.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetArcRadius(GeometryObjectLib.Arc3D* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* GetArcStart(
        GeometryObjectLib.Arc3D* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* GetArcEnd(
        GeometryObjectLib.Arc3D* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetArcSweep(GeometryObjectLib.Arc3D* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* GetArcCenter(
        GeometryObjectLib.Arc3D* pThis);

    /// <summary>
    /// Takes a uint index paired with GetPolylinePointCount; the same unsigned count rule applies.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* GetPolylinePoint(
        GeometryObjectLib.Polyline3D* pThis, uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe uint GetPolylinePointCount(GeometryObjectLib.Polyline3D* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex* InterpolatePoint(
        GeometryObjectLib.Vertex* pThis, GeometryObjectLib.Vertex* p0,
        GeometryObjectLib.Vertex* p1);

    /// <summary>
    /// Segments come back as Curve3D pointers indexed by a uint, paired with
    /// GetCompositeCurveSegmentCount.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Curve3D* GetCompositeCurveSegment(
        GeometryObjectLib.CompositeCurve3D* pThis, uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe uint GetCompositeCurveSegmentCount(GeometryObjectLib.CompositeCurve3D* pThis);

    /// <summary>
    /// Contour arc radius, start and end angles and center are read from one ContourEdgeArc.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetContourArcRadius(GeometryObjectLib.ContourEdgeArc* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetContourArcStartAngle(GeometryObjectLib.ContourEdgeArc* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe double GetContourArcEndAngle(GeometryObjectLib.ContourEdgeArc* pThis);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex2D* GetContourArcCenter(
        GeometryObjectLib.ContourEdgeArc* pThis);

    /// <summary>
    /// Index and count pair over 2D polyline points of a contour edge.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.Vertex2D* GetContourPolylinePoint(
        GeometryObjectLib.ContourEdgePolyline* pThis, uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe uint GetContourPolylinePointCount(GeometryObjectLib.ContourEdgePolyline* pThis);

    /// <summary>
    /// Takes a uint index paired with GetContourEdgeCount and returns a ContourEdge pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe GeometryObjectLib.ContourEdge* GetContourEdgeAt(
        GeometryObjectLib.Contour* pThis, uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe uint GetContourEdgeCount(GeometryObjectLib.Contour* pThis);

    /// <summary>
    /// Win32 rule: a DC from GetDC goes back through ReleaseDC with the same window handle, while a
    /// DC from CreateCompatibleDC is ended with DeleteDC instead.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DeleteDC(HDC__* p0);

    /// <summary>
    /// Colors are COLORREF values laid out as 0x00BBGGRR, so pure red is 0x000000FF; the call
    /// returns the color actually set.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint SetPixel(HDC__* p0, int p1, int p2, uint p3);

    /// <summary>
    /// GetPixel returns CLR_INVALID, 0xFFFFFFFF, when the point is outside the DC's clipping
    /// region.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe uint GetPixel(HDC__* p0, int p1, int p2);

    /// <summary>
    /// Returns the object previously selected into the DC; selecting it back before deleting the
    /// new one keeps GDI objects from being deleted while still selected.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* SelectObject(HDC__* p0, void* p1);

    /// <summary>
    /// The bitmap matches the device behind the DC; given a fresh memory DC from CreateCompatibleDC
    /// it comes out monochrome.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HBITMAP__* CreateCompatibleBitmap(HDC__* p0, int p1, int p2);

    /// <summary>
    /// With a null buffer it returns the byte count needed, so a caller can size the buffer before
    /// a second call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int GetObjectW(void* p0, int p1, void* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HDC__* CreateCompatibleDC(HDC__* p0);

    /// <summary>
    /// GetDC(null) returns the DC for the whole screen.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HDC__* GetDC(HWND__* p0);

    /// <summary>
    /// tagRECT is passed by value, so the window receives a copy of the rectangle.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SetWindowRect(ZKitWindowWin32* pThis, tagRECT p0);

    /// <summary>
    /// The dzg_ externs report through dz_error_t; PreserveSig keeps that native return value as
    /// declared.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_renderingdeviceopenglsetclippedmaterial(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        dz_color_t* p3, dz_materiallinewidth_t p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_renderingdeviceopenglsetbackgroundcolortable(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        uint p3, uint p4, dz_color_t* p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_renderingdeviceopenglsetdoublebuffering(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowattachrenderingdevicecontext(
        dz_world_t p0, dz_window_t p1, dz_renderingdevice_t p2,
        dz_renderingdevicecontext_t p3);

    /// <summary>
    /// Every *_debug creator here takes an out pointer for the new handle followed by an sbyte* and
    /// a uint.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreaterenderingdevicecontext_debug(
        dz_world_t p0, dz_renderingdevice_t p1,
        dz_renderingdevicecontext_t* p2, sbyte* p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreaterenderingdevice_debug(
        dz_world_t p0, dz_renderingdevicetype_e p1,
        dz_renderingdevice_t* p2, sbyte* p3, uint p4);

    /// <summary>
    /// Takes an int count and a pointer to dzg_cursorcustomline_t entries.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_interactorsetcustomcursorlines(
        dz_world_t p0, dz_interactor_t p1, int p2,
        dzg_cursorcustomline_t* p3);

    /// <summary>
    /// C runtime realloc may move the block, so the old pointer is invalid after success; on
    /// failure it returns null and the old block stays allocated, so assigning the result to the
    /// only copy of the pointer loses it. realloc(null, n) behaves like malloc(n).
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* realloc(void* p0, ulong p1);

    /// <summary>
    /// Arguments are instance, hotspot x and y, width, height, and the AND and XOR bit planes.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* CreateCursor(HINSTANCE__* p0, int p1,
        int p2, int p3, int p4, void* p5, void* p6);

    /// <summary>
    /// With a null instance and a predefined cursor id this loads a system cursor.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* LoadCursorW(HINSTANCE__* p0, char* p1);

    /// <summary>
    /// Takes a null-terminated UTF-16 path.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* LoadCursorFromFileW(char* p0);

    /// <summary>
    /// With ICONINFO.fIcon false the result is a cursor whose hotspot comes from the struct.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HICON__* CreateIconIndirect(_ICONINFO* p0);

    /// <summary>
    /// Returns nonzero on success; an object still selected into a DC cannot be deleted.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int DeleteObject(void* p0);

    /// <summary>
    /// Milliseconds since system start for the last message retrieved; it wraps about every 49.7
    /// days, so compare two times by subtracting them.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int GetMessageTime();

    /// <summary>
    /// Declared as long, the 64-bit width of LPARAM.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern long GetMessageExtraInfo();

    /// <summary>
    /// Returns 0 when the index is not recognised; SM_CXSCREEN, index 0, gives the primary screen
    /// width.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int GetSystemMetrics(int p0);

    /// <summary>
    /// GetModuleHandleA(null) returns the executable's handle and does not add a reference.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe HINSTANCE__* GetModuleHandleA(sbyte* p0);

    /// <summary>
    /// Forwards the window object to ZKit.DisposeWindowWin32.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void DisposeWindowWin32(ZKitWindowWin32* pThis) => ZKit.DisposeWindowWin32(pThis);

    /// <summary>
    /// Scene, scene context, layer, view, rendering device and interactor each have a delete call
    /// here matching their create call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeletescene(dz_world_t p0,
        dz_scene_t p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeletescenecontext(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeletelayer(dz_world_t p0,
        dz_layer_t p1);

    /// <summary>
    /// Removes one presentation, given by int, from a layer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectdeletepresentation(
        dz_world_t p0, dz_layer_t p1, int p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdeletedetailview(dz_world_t p0,
        dz_window_t p1, dz_windowdetailview_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeleteview(dz_world_t p0,
        dz_view_t p1);

    /// <summary>
    /// dzg_windowdetachview takes the same world, window and view handles as dzg_windowattachview.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetachview(dz_world_t p0,
        dz_window_t p1, dz_view_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeleterenderingdevice(
        dz_world_t p0, dz_renderingdevice_t p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeleterenderingdevicecontext(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2);

    /// <summary>
    /// Takes the same four handles as dzg_windowattachrenderingdevicecontext.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetachrenderingdevicecontext(
        dz_world_t p0, dz_window_t p1, dz_renderingdevice_t p2,
        dz_renderingdevicecontext_t p3);

    /// <summary>
    /// Detail view setters take world, window and detail view handles, then their values.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetscalefactor(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, double p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetscenecontext(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2,
        dz_scene_t p3, dz_scenecontext_t p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetfogendvalue(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, double p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetfogstartvalue(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, double p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetposition(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, int p3,
        int p4, uint p5, uint p6);

    /// <summary>
    /// Writes the new detail view handle through p2.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_windowcreatedetailview(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t* p2);

    /// <summary>
    /// Layer presentation takes an int for the chosen layer in a scene context.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextsetlayerpresentation(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2, dz_layer_t p3,
        int p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_sceneattachlayer(dz_world_t p0,
        dz_scene_t p1, dz_layer_t p2);

    /// <summary>
    /// Light colors take three floats; direction uses three doubles below.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextsetlightcolor(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2, dz_light_t p3,
        float p4, float p5, float p6);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextsetlightdirection(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2, dz_light_t p3,
        double p4, double p5, double p6);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextsetlighttype(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2, dz_light_t p3,
        dz_lighttype_t p4);

    /// <summary>
    /// Writes the new light handle through p3.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_scenecontextcreatelight(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2,
        dz_light_t* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextsetambientlight(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2, float p3,
        float p4, float p5);

    /// <summary>
    /// Deletes all lights of a scene context in one call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_scenecontextdeletelights(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreatescenecontext_debug(
        dz_world_t p0, dz_scene_t p1, dz_scenecontext_t* p2, sbyte* p3,
        uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreatescene_debug(dz_world_t p0,
        dz_scenetype_e p1, dz_scene_t* p2, sbyte* p3, uint p4);

    /// <summary>
    /// Symbol location is set by world, layer, int symbol and three doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolsetsymbollocation(
        dz_world_t p0, dz_layer_t p1, int p2, double p3, double p4, double p5);

    /// <summary>
    /// Writes the new symbol id through p3.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layersymbolcreatesymbol(
        dz_world_t p0, dz_layer_t p1, int p2, int* p3);

    /// <summary>
    /// Adds an int count of dzg_layersymbolline_t lines through a raw pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layersymboladdlines(dz_world_t p0,
        dz_layer_t p1, int p2, int p3, dzg_layersymbolline_t* p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolsetmaterial(dz_world_t p0,
        dz_layer_t p1, int p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolmaterialsetlinewidth(
        dz_world_t p0, dz_layer_t p1, int p2, dz_materiallinewidth_t p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolmaterialsetfrontbuffer(
        dz_world_t p0, dz_layer_t p1, int p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolmaterialsetfogeffect(
        dz_world_t p0, dz_layer_t p1, int p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolmaterialsetlightingeffect(
        dz_world_t p0, dz_layer_t p1, int p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolmaterialsetcolor(dz_world_t p0,
        dz_layer_t p1, int p2, float p3, float p4, float p5, float p6);

    /// <summary>
    /// Material, template and symbol layer creators write new ids through int pointers.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layersymbolcreatematerial_debug(
        dz_world_t p0, dz_layer_t p1, int* p2, sbyte* p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layersymbolcreatetemplate(
        dz_world_t p0, dz_layer_t p1, int* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layersymbolsetmaxscale(dz_world_t p0,
        dz_layer_t p1, double p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layersymbolcreate_debug(dz_world_t p0,
        dz_layer_t* p1, sbyte* p2, uint p3);

    /// <summary>
    /// Object location is set by world, layer, int object and three doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectsetobjectlocation(
        dz_world_t p0, dz_layer_t p1, int p2, double p3, double p4, double p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectcreateobject(dz_world_t p0,
        dz_layer_t p1, int p2, int* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectmaterialsetfrontbuffer(
        dz_world_t p0, dz_layer_t p1, int p2, int p3, int p4, int p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectmaterialsetfogeffect(
        dz_world_t p0, dz_layer_t p1, int p2, int p3, int p4, int p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectmaterialsetlightingeffect(
        dz_world_t p0, dz_layer_t p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// Adds an int count of dzg_layerobjecttriangle_t triangles through a raw pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectaddtriangles(
        dz_world_t p0, dz_layer_t p1, int p2, int p3,
        dzg_layerobjecttriangle_t* p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectsettemplatematerial(
        dz_world_t p0, dz_layer_t p1, int p2, int p3);

    /// <summary>
    /// Color takes four floats after three int selectors.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_layerobjectmaterialsetcolor(
        dz_world_t p0, dz_layer_t p1, int p2, int p3, int p4, float p5,
        float p6, float p7, float p8);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectcreatematerial_debug(
        dz_world_t p0, dz_layer_t p1, int* p2, sbyte* p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectcreatepresentation_debug(
        dz_world_t p0, dz_layer_t p1, int* p2, sbyte* p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectcreatetemplate(dz_world_t p0,
        dz_layer_t p1, int* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_layerobjectcreate_debug(dz_world_t p0,
        dz_layer_t* p1, sbyte* p2, uint p3);

    /// <summary>
    /// Attaches a view to a window; dzg_windowdetachview reverses it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowattachview(dz_world_t p0,
        dz_window_t p1, dz_view_t p2);

    /// <summary>
    /// Width and height arrive as two ints.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void SetWindowSize(ZKitWindowWin32* pThis, int p0, int p1);

    /// <summary>
    /// Binds an HWND to the window object; the bool is marshalled as one byte.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe ZKitWindowWin32* AttachWindowHandle(ZKitWindowWin32* pThis,
        HWND__* p0, [MarshalAs(UnmanagedType.U1)] bool p1) => ZKit.AttachWindowHandle(pThis, p0, p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreateview_debug(dz_world_t p0,
        dz_viewtype_e p1, dz_view_t* p2, sbyte* p3, uint p4);

    /// <summary>
    /// Forwards the HICON to ZKit.SetWindowIcon.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void SetWindowIcon(ZKitWindowWin32* pThis, HICON__* p0) => ZKit.SetWindowIcon(pThis, p0);

    /// <summary>
    /// View angle is one double.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowsetviewangle(dz_world_t p0,
        dz_window_t p1, double p2);

    /// <summary>
    /// Up vector, direction and location each take three doubles.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetupvector(dz_world_t p0,
        dz_window_t p1, dz_windowdetailview_t p2, double p3, double p4,
        double p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetdirection(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, double p3,
        double p4, double p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetailviewsetlocation(
        dz_world_t p0, dz_window_t p1, dz_windowdetailview_t p2, double p3,
        double p4, double p5);

    /// <summary>
    /// Takes two ints after the window handle and returns gll_result_t.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern gll_result_t gll_windowchangecb(dz_world_t p0,
        dz_window_t p1, int p2, int p3);

    /// <summary>
    /// Returns nothing, so refresh failures are not reported here.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void RefreshWindow(dz_world_t p0, dz_window_t p1);

    /// <summary>
    /// OpenGL device settings take an int value per feature.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_renderingdeviceopenglsetpreemptivescreenupdate(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_renderingdeviceopenglsethardwareacceleration(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_renderingdeviceopenglsetpartialscreenupdate(
        dz_world_t p0, dz_renderingdevice_t p1, dz_renderingdevicecontext_t p2,
        int p3);

    /// <summary>
    /// Scene and scene context are attached to a window separately.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowattachscenecontext(dz_world_t p0,
        dz_window_t p1, dz_scenecontext_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowattachscene(dz_world_t p0,
        dz_window_t p1, dz_scene_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowsetscalefactor(dz_world_t p0,
        dz_window_t p1, double p2);

    /// <summary>
    /// Orientation takes nine doubles, p2 to p10.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowsetorientation(dz_world_t p0,
        dz_window_t p1, double p2, double p3, double p4, double p5,
        double p6, double p7, double p8, double p9, double p10);

    /// <summary>
    /// Projection type is a dz_projectiontype_e value.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowsetprojectiontype(dz_world_t p0,
        dz_window_t p1, dz_projectiontype_e p2);

    /// <summary>
    /// Interactor cursor and mode setters take their enum values by value.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_interactorsetcursortype(dz_world_t p0,
        dz_interactor_t p1, dzg_cursortype_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_interactorsetmode(dz_world_t p0,
        dz_interactor_t p1, dzg_interactormode_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowattachinteractor(dz_world_t p0,
        dz_window_t p1, dz_interactor_t p2);

    /// <summary>
    /// Writes the new interactor handle through p2.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe dz_error_t dzg_librarycreateinteractor_debug(
        dz_world_t p0, dz_interactortype_e p1,
        dz_interactor_t* p2, sbyte* p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetachscenecontext(dz_world_t p0,
        dz_window_t p1, dz_scenecontext_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_librarydeleteinteractor(dz_world_t p0,
        dz_interactor_t p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern dz_error_t dzg_windowdetachinteractor(dz_world_t p0,
        dz_window_t p1, dz_interactor_t p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// C runtime fatal exit; it takes an int code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _amsg_exit(int p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Milliseconds; Sleep(0) gives the rest of the time slice to other ready threads, and
    /// 0xFFFFFFFF (INFINITE) never returns.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// C runtime _cexit runs termination routines and flushes streams without ending the process.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// std::terminate calls the installed terminate handler, which by default aborts; it does not
    /// return.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void terminate();
}
