/*
 * Keeps a process-wide stack of cleanup callbacks that run when the application domain unloads or
 * the process exits. It also holds a progress-state enum, an exception type and a long run of
 * opaque fixed-size value types. Callers register through
 * ModuleUninitializer._ModuleUninitializer.AddHandler. Creating that singleton subscribes one
 * method to both shutdown events, and that method replays the stack under the same lock AddHandler
 * uses. The opaque structs expose no members; each StructLayout Size gives the byte count reserved
 * for a value of that type.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Derives from the non-generic Stack, so the registered EventHandler delegates are held in
    /// push order and enumerated from the most recent back. All mutation and replay go through the
    /// static lock.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so a registration cannot interleave with
        /// a replay of the stack.
        /// </summary>
        private static Object @lock = new Object();

        /// <summary>
        /// Created by the type's static initialization, which runs the private constructor and
        /// hooks the shutdown events before any handler can be added through this instance.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        [SecuritySafeCritical]
        private ModuleUninitializer() : base()
        {
            // One delegate serves both events. Handlers stay on the stack after they run, so if
            // both DomainUnload and ProcessExit are raised, each registered handler is invoked
            // once per event.
            EventHandler singletonDomainUnload = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += singletonDomainUnload;
            AppDomain.CurrentDomain.ProcessExit += singletonDomainUnload;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            // Monitor.Enter with a ref flag sets lockTaken only once the lock is held, so the
            // outer finally releases it only if it was actually acquired.
            bool lockTaken = false;
            try
            {
                // Marks the following try block as a constrained execution region, so its finally
                // clauses are prepared before the block starts.
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // The Stack enumerator yields from the top, so handlers run in reverse
                // registration order: after AddHandler(A) then AddHandler(B), B runs first and A
                // second.
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    // Each handler receives the event's own source and arguments. An exception
                    // from one handler ends the loop and skips those below it, while both finally
                    // blocks still dispose the enumerator and release the lock.
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // Disposes the enumerator only if it implements IDisposable, as a foreach loop
                    // would.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        /// <summary>
        /// Registers a shutdown callback with no check for duplicates, so adding the same delegate
        /// twice makes it run twice.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler's target method now, under the lock, so it is ready when
                // SingletonDomainUnload calls it inside its constrained region.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }
    }

    /// <summary>
    /// Progress states the module's pinned progress statics hold.
    /// </summary>
    internal static class Progress
    {
        /// <summary>
        /// Uninitialized, Initializing and Initialized take the default values 0, 1 and 2 in
        /// declaration order.
        /// </summary>
        internal enum State
        {
            Uninitialized, Initializing, Initialized
        }
    }

    /// <summary>
    /// Because it is marked Serializable, the runtime needs the protected serialization constructor
    /// below to rebuild the exception from SerializationInfo.
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}

/// <summary>
/// Each block declares its byte count through StructLayout Size. The single private field is never
/// read, so NativeBlock130 is declared at 130 bytes even though its field takes only 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 130)]
[NativeCppClass]
internal struct NativeBlock130
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 134)]
[NativeCppClass]
internal struct NativeBlock134
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
internal struct NativeBlock35
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36A
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
internal struct NativeBlock37
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
internal struct NativeBlock38
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 39)]
[NativeCppClass]
internal struct NativeBlock39
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct NativeBlock40
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 41)]
[NativeCppClass]
internal struct NativeBlock41
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
internal struct NativeBlock42
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
internal struct NativeBlock43
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44A
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
internal struct NativeBlock47
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct NativeBlock48
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 49)]
[NativeCppClass]
internal struct NativeBlock49
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 50)]
[NativeCppClass]
internal struct NativeBlock50
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 51)]
[NativeCppClass]
internal struct NativeBlock51
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
internal struct NativeBlock52
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct NativeBlock56
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 62)]
[NativeCppClass]
internal struct NativeBlock62
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 63)]
[NativeCppClass]
internal struct NativeBlock63
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 66)]
[NativeCppClass]
internal struct NativeBlock66
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 68)]
[NativeCppClass]
internal struct NativeBlock68
{
    private long data;
}
/// <summary>
/// From here the filler field is an int rather than a long, so the field itself takes 4 bytes while
/// the declared Size still sets the total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20A
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44B
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20B
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36B
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44C
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct BitmapFontColor_t
{
    private double data;
}
[StructLayout(LayoutKind.Sequential, Size = 360)]
[NativeCppClass]
internal struct CRedline
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct Camera_s
{
    private long data;
}
/// <summary>
/// The largest block here, at 2296 bytes. Its nested enum adds nothing to that size, because a
/// nested type declaration is not a field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2296)]
[NativeCppClass]
internal struct ClashCheckEntity
{
    private long data;

    /// <summary>
    /// None is 0 and the other eight kinds take 1 through 8 in declaration order, so reordering
    /// these names changes their numeric values.
    /// </summary>
    internal enum Type_t
    {
        None, Clash, ComplexClash, CutThrough, ExactMatch, FailedSolid, FailedTest, IsInside, MinimumDistance
    }
}
[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct ClashCheckEntityClash_s
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct ClashCheckEntityComplexClash_s
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct ClashCheckEntityCutThrough_s
{
    private long data;
}
/// <summary>
/// ClashCheckEntityExactMatch_s and ClashCheckEntityIsInside_s are the 8-byte entries in this group
/// and use an int filler rather than a long.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ClashCheckEntityExactMatch_s
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 1040)]
[NativeCppClass]
internal struct ClashCheckEntityFailedSolid_s
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 1048)]
[NativeCppClass]
internal struct ClashCheckEntityFailedTest_s
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ClashCheckEntityIsInside_s
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct ClashCheckEntityMinDistance_s
{
    private long data;
}
/// <summary>
/// Only 8 bytes, because the two nested box structs below are type declarations rather than fields,
/// so their 48 and 96 bytes are not counted here.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ClashCheckInput
{
    private long data;

    /// <summary>
    /// Declared public with CLSCompliant(false), but nested in an internal struct, so the outer
    /// struct's internal access still limits who can use it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 48)]
    [NativeCppClass]
    [CLSCompliant(false)]
    public struct BoundingBox_s
    {
        private double data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 96)]
    [NativeCppClass]
    [CLSCompliant(false)]
    public struct OrientedBoundingBox_s
    {
        private double data;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
internal struct ClashCheckItem_t
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct ClashCheckProgress
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct ClashCheckResultContainer
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 156)]
[NativeCppClass]
internal struct ColorEntitySettings_s
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct ColorPresentationAdjustSettings_s
{
    private float data;
}
[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
internal struct ColorPresentationSettings_s
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct Corner_s
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct DynamicClippingPlanes
{
    private int data;
}
/// <summary>
/// As with ClashCheckInput, the nested 32-byte EHParameters struct is not counted in this struct's
/// 64 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    private long data;

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    [CLSCompliant(false)]
    public struct EHParameters
    {
        private long data;
    }
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct Edge_s
{
    private double data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct ForeignObjectSolid
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct GeometryInfo_s
{
    private long data;
}
/// <summary>
/// Each of these handle-named types declares 4 bytes, matching its single int field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HBITMAP__
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HDC__
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HICON__
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HTOUCHINPUT__
{
    private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
    private int data;
}
/// <summary>
/// Each of the following I-prefixed types declares 8 bytes, matching its single long field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IClashCheckProgressCB
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IClashCheckResultConsumer
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICompositeCurveDeserializer
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICompositeCurveSerializer
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IZKitWindowWin32
{
    private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct RebarGeometry_s
{
    /// <summary>
    /// Declared at 56 bytes with a long filler. Equal declared sizes elsewhere, such as Edge_s, do
    /// not make these types interchangeable in C# code.
    /// </summary>
    private long data;
}
