/*
 * Reserves an opaque 80-byte block for a native C++ type; its contents stay hidden from managed
 * code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[MiscellaneousBits(0x41)]
[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct OrthogonalCamera_s
{
	/// <summary>
	/// This double only sets 8-byte alignment.
	/// </summary>
	private double storage;
}
