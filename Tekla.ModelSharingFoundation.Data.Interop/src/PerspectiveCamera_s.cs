/*
 * Reserves an opaque 80-byte block that stands for a native C++ type, so managed code can pass one
 * by value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 80)]
[MiscellaneousBits(0x41)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct PerspectiveCamera_s
{
    /// <summary>
    /// This double only sets alignment, and Size sets the byte count.
    /// </summary>
    private double storage;
}
