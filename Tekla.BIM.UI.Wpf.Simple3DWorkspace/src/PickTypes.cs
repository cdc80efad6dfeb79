/*
 * Flags for what a pick may return. The combinations build on each other: OutlinePoints is 0x000E,
 * GeometryPoints adds FacePoints for 0x001E, and Points adds MousePoint for 0x001F. All comes to
 * 0x00FF, which leaves out Arcs and PlaneIntersection.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    [Flags]
    public enum PickTypes
    {
        None = 0x0000,
        // Pick points only.
        MousePoint = 0x0001,
        CornerPoints = 0x0002,
        EdgePoints = 0x0004,
        EdgeMiddlePoints = 0x0008,
        FacePoints = 0x0010,
        Edges = 0x0020,
        Faces = 0x0040,
        ReferenceObjects = 0x0080,
        Arcs = 0x0100,
        PlaneIntersection = 0x0200,
        // Combinations.
        OutlinePoints = CornerPoints | EdgePoints | EdgeMiddlePoints,
        GeometryPoints = OutlinePoints | FacePoints,
        // Mask values.
        Points = MousePoint | GeometryPoints,
        /// <summary>
        /// Lines is None, so including it in a mask adds no bits.
        /// </summary>
        Lines = None,
        LineSegments = Edges,
        Planes = Faces,
        Objects = ReferenceObjects,
        // All types.
        All = Points | Lines | LineSegments | Planes | Objects
    }
}
