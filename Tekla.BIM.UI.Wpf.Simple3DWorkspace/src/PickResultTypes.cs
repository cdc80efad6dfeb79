/*
 * Flags naming the result kinds a pick produced. Each member is a distinct bit, so members can be
 * combined.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    [Flags]
    public enum PickResultTypes
    {
        None = 0,
        Point = 1,
        Line = 2,
        LineSegment = 4,
        Plane = 8,
        ReferenceObject = 16,
        Arc = 32
    }
}
