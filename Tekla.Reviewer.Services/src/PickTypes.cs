/*
 * Bit flags, backed by long, that choose which kinds of snap candidate a pick collects. The named
 * groups are unions of the single bits.
 */
using System;

namespace Tekla.Reviewer.Services
{
    [Flags]
    public enum PickTypes : long
    {
        None = 0,

        MousePoint = 1 << 0,
        CornerPoints = 1 << 1,
        EdgePoints = 1 << 2,
        EdgeMiddlePoints = 1 << 3,
        FacePoints = 1 << 4,

        Edges = 1 << 5,
        Faces = 1 << 6,
        ReferenceObjects = 1 << 7,

        GeometryPoints = CornerPoints | EdgePoints | EdgeMiddlePoints,

        GeometryWithPreviewPoints = GeometryPoints | MousePoint,

        Points = MousePoint | CornerPoints | EdgePoints | EdgeMiddlePoints | FacePoints,
        /// <summary>
        /// Lines is None, so it adds no bits to All. All therefore covers bits 0 to 7: 31 | 32 | 64
        /// | 128 = 255.
        /// </summary>
        Lines = None,
        LineSegments = Edges,
        Planes = Faces,
        Objects = ReferenceObjects,

        All = Points | Lines | LineSegments | Planes | Objects,
    }
}
