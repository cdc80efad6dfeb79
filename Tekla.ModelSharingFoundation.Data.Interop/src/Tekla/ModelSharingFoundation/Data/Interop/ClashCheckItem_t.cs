/*
 * Reserves an opaque 152-byte block that stands for a native C++ type, so managed code can hold
 * one by value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    [MiscellaneousBits(0x41)]
    [DebugInfoInPDB]
    [StructLayout(LayoutKind.Sequential, Size = 152)]
    [NativeCppClass]
    internal struct ClashCheckItem_t
    {
        /// <summary>
        /// The long only sets 8-byte alignment; Size keeps the total at 152 bytes.
        /// </summary>
        private long storage;
    }
}
