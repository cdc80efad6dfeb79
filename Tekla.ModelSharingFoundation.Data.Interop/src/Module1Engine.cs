/*
 * Extends the partial Module1 class with a conversion to native colours and with thin forwarders
 * that pass cursor and reference-file pointers straight to ImportSDK.ImportEngine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Native entry points the interop code calls beyond those declared in Module1.cs.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Z-KIT colours are RGBA floats from 0 to 1.
    /// </summary>
    internal static dz_color_t ToNativeColor(System.Drawing.Color color)
    {
        // Each byte channel is divided by 255, so R = 255 gives 1.0 and R = 51 gives 0.2.
        return new dz_color_t { r = color.R / 255f, g = color.G / 255f, b = color.B / 255f, a = color.A / 255f };
    }

    /// <summary>
    /// U1 marshals the bool return value as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsReferenceFileUpdated(ImportSDK.ReferenceFile* p0) => ImportSDK.ImportEngine.IsReferenceFileUpdated(p0);

    internal static unsafe uint GetDrawableColor(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.GetDrawableColor(p0);

    internal static unsafe ImportCommon.FaceSideBinding_s GetDrawableFaceSide(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.GetDrawableFaceSide(p0);

    internal static unsafe char* GetDrawableLayerName(ImportSDK.DrawableCursor* p0) => ImportSDK.ImportEngine.GetDrawableLayerName(p0);

    internal static unsafe void GetDrawableMesh(ImportSDK.DrawableCursor* p0, int* p1, double** p2, int* p3, int** p4) => ImportSDK.ImportEngine.GetDrawableMesh(p0, p1, p2, p3, p4);
}
