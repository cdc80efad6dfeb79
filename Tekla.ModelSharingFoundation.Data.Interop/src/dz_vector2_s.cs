/*
 * Reserves an opaque 16-byte, double-aligned block that stands for a native C++ type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(0x41)]
internal struct dz_vector2_s
{
    /// <summary>
    /// One double fills half of the 16 bytes, and Size pads the rest.
    /// </summary>
    private double storage;
}
