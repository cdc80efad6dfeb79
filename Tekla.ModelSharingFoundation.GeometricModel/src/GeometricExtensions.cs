/*
 * Adds extension helpers for axis-aligned boxes: an inclusive containment test, and merges of
 * boxes, optional boxes and points into the smallest box covering both.
 */
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  internal static class GeometricExtensions
  {
    /// <summary>
    /// Both bounds are inclusive, so a box equal to the world box counts as inside.
    /// </summary>
    internal static bool IsInsideOf(this AxisAlignedBox3 objectBoundingBox, AxisAlignedBox3 worldBoundingBox)
    {
      return
        objectBoundingBox.MinX >= worldBoundingBox.MinX &&
        objectBoundingBox.MinY >= worldBoundingBox.MinY &&
        objectBoundingBox.MinZ >= worldBoundingBox.MinZ &&
        objectBoundingBox.MaxX <= worldBoundingBox.MaxX &&
        objectBoundingBox.MaxY <= worldBoundingBox.MaxY &&
        objectBoundingBox.MaxZ <= worldBoundingBox.MaxZ;
    }

    /// <summary>
    /// A null side is ignored, and when both sides are null the result stays null.
    /// </summary>
    internal static AxisAlignedBox3? MergeWith(this AxisAlignedBox3? boxA, AxisAlignedBox3? boxB)
    {
      if (boxA.HasValue)
      {
        return boxA.Value.MergeWith(boxB);
      }

      return boxB;
    }

    internal static AxisAlignedBox3 MergeWith(this AxisAlignedBox3 boxA, AxisAlignedBox3? boxB)
    {
      if (boxB.HasValue)
      {
        return boxA.MergeWith(boxB.Value);
      }

      return boxA;
    }

    /// <summary>
    /// If Vector3.Min and Vector3.Max work component-wise, merging (0,0,0)-(1,1,1) with
    /// (2,-1,0)-(3,0,0) gives (0,-1,0)-(3,1,1).
    /// </summary>
    internal static AxisAlignedBox3 MergeWith(this AxisAlignedBox3 boxA, AxisAlignedBox3 boxB)
    {
      var minA = boxA.Min;
      var maxA = boxA.Max;
      var minB = boxB.Min;
      var maxB = boxB.Max;

      var newMin = Vector3.Min(minA, minB);
      var newMax = Vector3.Max(maxA, maxB);

      var mergedBox = new AxisAlignedBox3(newMin, newMax);

      return mergedBox;
    }

    /// <summary>
    /// A point already inside the box returns an equal box, and a point outside extends only the
    /// sides it lies past.
    /// </summary>
    internal static AxisAlignedBox3 MergeWith(this AxisAlignedBox3 box, Vector3 vector)
    {
      var minA = box.Min;
      var maxA = box.Max;

      var newMin = Vector3.Min(minA, vector);
      var newMax = Vector3.Max(maxA, vector);

      var mergedBox = new AxisAlignedBox3(newMin, newMax);

      return mergedBox;
    }
  }
}
