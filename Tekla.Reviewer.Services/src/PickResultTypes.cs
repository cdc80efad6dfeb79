/*
 * PickResultTypes is a flags enum because one pick result can carry several kinds at once, such as
 * a line segment together with a point. The other enums tell which source each point, line segment
 * or plane came from.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.Services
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
    }

    public enum PickResultPointType
    {
        None = 0,
        CornerPoint,
        EdgePoint,
        EdgeMiddlePoint,
        FacePoint,
        MousePoint,
    }

    public enum PickResultLineType
    {
        /// <summary>
        /// Lines have no source kind beyond None.
        /// </summary>
        None = 0,
    }

    public enum PickResultLineSegmentType
    {
        None = 0,
        Edge,
    }

    public enum PickResultPlaneType
    {
        None = 0,
        Face,
    }
}
