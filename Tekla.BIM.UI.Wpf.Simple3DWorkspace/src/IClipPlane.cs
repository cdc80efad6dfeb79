/*
 * Clip plane given by a location and direction and also exposed as a Plane3, with exact and
 * tolerance-based comparison.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public interface IClipPlane : IEquatable<IClipPlane>
    {
        Vector3 Location { get; }

        UnitVector3 Direction { get; }

        Plane3 Plane { get; }

        void CopyFrom(IClipPlane clipPlane);

        bool EqualsWithTolerance(IClipPlane other);
    }
}
