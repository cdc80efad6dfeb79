/*
 * Reserves an opaque 544-byte block that stands for a native C++ type, so managed code can hold
 * one by value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ForeignObjectAttribute
{
    [StructLayout(LayoutKind.Sequential, Size = 544)]
    [DebugInfoInPDB]
    [MiscellaneousBits(0x41)]
    [NativeCppClass]
    internal struct IFC2X3_MaterialLayer_t
    {
        /// <summary>
        /// The lone long gives 8-byte alignment, while Size sets the full byte count.
        /// </summary>
        private long storage;
    }
}
