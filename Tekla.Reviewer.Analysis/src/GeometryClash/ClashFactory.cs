namespace Tekla.Reviewer.Analysis.GeometryClash
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using NativeAnalysis = Tekla.ModelSharingFoundation.Data.Analysis;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// A factory that is used to create reviewer's clashes.
    /// </summary>
    internal class ClashFactory
    {
        /// <summary>
        /// Creates the clash of the native analysis result.
        /// </summary>
        /// <param name="result">A native analysis result.</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash or null, if this analysis result represents not supported clash type.</returns>
        public static Clash Create(object result, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            // The resolver is checked up front, so a null resolver fails even for result types
            // that produce no clash.
            if (referenceObjectToModelResolver == null)
            {
                throw new ArgumentNullException("referenceObjectToModelResolver");
            }
         
            // Stays null for any result type not listed below, including a null result, so callers
            // must handle a null clash.
            Clash clash = null;
            if (result is NativeAnalysis.Clash)
            {
                // Each branch calls the private overload for the exact native type; the order
                // matters only if one native type derives from another.
                clash = Create(result as NativeAnalysis.Clash, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.ComplexClash)
            {
                clash = Create(result as NativeAnalysis.ComplexClash, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.CutThrough)
            {
                clash = Create(result as NativeAnalysis.CutThrough, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.ExactMatch)
            {
                clash = Create(result as NativeAnalysis.ExactMatch, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.FailedSolid)
            {
                clash = Create(result as NativeAnalysis.FailedSolid, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.FailedTest)
            {
                clash = Create(result as NativeAnalysis.FailedTest, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.IsInside)
            {
                clash = Create(result as NativeAnalysis.IsInside, referenceObjectToModelResolver);
            }
            else if (result is NativeAnalysis.MinimumDistance)
            {
                clash = Create(result as NativeAnalysis.MinimumDistance, referenceObjectToModelResolver);
            }

            return clash;   
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.Clash" />
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.Clash nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.FirstEntity as ReferenceObject;
            var secondEntity = nativeClash.SecondEntity as ReferenceObject;

            // The marker sits halfway between the two penetration points, e.g. (0,0,0) and (2,4,0)
            // give (1,2,0).
            var clash = new Clash
            {
                ClashType = ClashType.ClashWithTolerance,
                Segments = nativeClash.Segments.ToArray(),
                Distance = nativeClash.PenetrationDepth,
                FirstPoint = nativeClash.FirstPoint,
                SecondPoint = nativeClash.SecondPoint,
                MarkupPosition = ((Vector3)nativeClash.FirstPoint + nativeClash.SecondPoint) / 2,
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };
            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.ComplexClash" />
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.ComplexClash nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.FirstEntity as ReferenceObject;
            var secondEntity = nativeClash.SecondEntity as ReferenceObject;

            // With no segments the marker falls back to the midpoint of the entities' bounding-box
            // centres.
            var clash = new Clash
            {
                ClashType = ClashType.ClashWithSplitting,
                Segments = nativeClash.Segments.ToArray(),
                MarkupPosition =
                      nativeClash.Segments.Any()
                          ? nativeClash.Segments.FirstOrDefault().Origin
                          : MiddlePoint(ConvertNotNullToEnumerable(firstEntity, secondEntity)),
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };
            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.CutThrough" />
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.CutThrough nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.EntityThatCuts as ReferenceObject;
            var secondEntity = nativeClash.EntityThatIsIsCut as ReferenceObject;

            // The cutting entity is listed first and the cut entity second, so Entities keeps that
            // order.
            var clash = new Clash
            {
                ClashType = ClashType.CutClash,
                Segments = nativeClash.Segments.ToArray(),
            MarkupPosition =
                      nativeClash.Segments.Any()
                          ? nativeClash.Segments.FirstOrDefault().Origin
                          : MiddlePoint(ConvertNotNullToEnumerable(firstEntity, secondEntity)),
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };
            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.MinimumDistance" />
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.MinimumDistance nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.FirstEntity as ReferenceObject;
            var secondEntity = nativeClash.SecondEntity as ReferenceObject;

            // The single minimum segment supplies the segment list, the marker and the distance.
            var clash = new Clash
            {
                ClashType = ClashType.MinimumDistance,
                Segments = new Segment3[]
                {
                    nativeClash.MinimumSegmentBetweenObject
                },
                MarkupPosition = nativeClash.MinimumSegmentBetweenObject.Origin,
                Distance = nativeClash.MinimumSegmentBetweenObject.Extent * 2,
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };
            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.ExactMatch" />.
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.ExactMatch nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.FirstEntity as ReferenceObject;
            var secondEntity = nativeClash.SecondEntity as ReferenceObject;

            // Only the first entity's bounding-box centre marks the position; the second is used
            // only when the first is null, and Vector3.Zero when both are null.
            var clash = new Clash
            {
                ClashType = ClashType.ExactMatch,
                MarkupPosition = firstEntity != null
                ? firstEntity.BoundingBox.Center
                : (secondEntity != null ? secondEntity.BoundingBox.Center : Vector3.Zero),
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };
            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.FailedSolid" />.
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.FailedSolid nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var objectHavingTheSolid = nativeClash.ObjectHavingTheSolid as ReferenceObject;

            // Segments and Distance are not set here; Reason carries the failure text.
            var clash = new Clash
            {
                ClashType = ClashType.SolidFailure,
                Reason = nativeClash.Reason,
                MarkupPosition = objectHavingTheSolid != null ? objectHavingTheSolid.BoundingBox.Center : Vector3.Zero,
            };

            // Without a solid owner, Entities is not assigned, unlike the other overloads, which
            // return an empty array.
            if (objectHavingTheSolid != null)
            {
                clash.Entities = new string[] 
                { 
                     referenceObjectToModelResolver(objectHavingTheSolid)
                };
            }

            return clash;
        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.FailedTest" />.
        /// </summary>
        /// <param name="nativeClash">A native failed test.</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.FailedTest nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.FirstEntity as ReferenceObject;
            var secondEntity = nativeClash.SecondEntity as ReferenceObject;

            // Reason is kept alongside the segments so the failure text travels with the issue.
            var clash = new Clash
            {
                ClashType = ClashType.CheckFailure,
                Segments = nativeClash.Segments.ToArray(),
                Reason = nativeClash.Reason,
             MarkupPosition =
                      nativeClash.Segments.Any()
                          ? nativeClash.Segments.FirstOrDefault().Origin
                          : MiddlePoint(ConvertNotNullToEnumerable(firstEntity, secondEntity)),
             Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
             .ToArray()
            };
            return clash;

        }

        /// <summary>
        /// Create the clash when the native clash type is <see cref="NativeAnalysis.IsInside" />
        /// </summary>
        /// <param name="nativeClash">A native clash,</param>
        /// <param name="referenceObjectToModelResolver">Converts a reference object to a model name to which it belongs.</param>
        /// <returns>A new clash</returns>
        private static Clash Create(NativeAnalysis.IsInside nativeClash, Func<ReferenceObject, string> referenceObjectToModelResolver)
        {
            var firstEntity = nativeClash.ContainedEntity as ReferenceObject;
            var secondEntity = nativeClash.ContainingEntity as ReferenceObject;

            // The contained entity is listed first and is the one whose centre is preferred for
            // the marker.
            var clash = new Clash
            {
                ClashType = ClashType.Containment,
                MarkupPosition = firstEntity != null
                    ? firstEntity.BoundingBox.Center
                    : (secondEntity != null ? secondEntity.BoundingBox.Center : Vector3.Zero),
                Entities = ConvertNotNullToEnumerable(firstEntity, secondEntity)
                    .Select(referenceObjectToModelResolver)
                    .ToArray()
            };

            return clash;
        }

        /// <summary>
        /// Vector3.MaxValue marks "no point yet"; with no objects it is returned as is, so callers
        /// can get MaxValue for an empty input.
        /// </summary>
        private static Vector3 MiddlePoint(IEnumerable<ReferenceObject> referenceObjects)
        {
            Vector3 point = Vector3.MaxValue;

            foreach (var referenceObject in referenceObjects)
            {
                // A real centre equal to MaxValue would be taken as unset and replaced by the next
                // centre.
                if (point.Equals(Vector3.MaxValue))
                {
                    point = referenceObject.BoundingBox.Center;
                }
                else
                {
                    // This is a running halving, not an average: for centres A, B, C it yields
                    // ((A+B)/2+C)/2, weighting later objects more. For two objects it is the exact
                    // midpoint.
                    point = (point + referenceObject.BoundingBox.Center) / 2;
                }
            }
            return point;
        }

        /// <summary>
        /// Nulls are dropped so the resolver never receives a null entity; the result is lazy and
        /// re-filters on each enumeration.
        /// </summary>
        private static IEnumerable<ReferenceObject> ConvertNotNullToEnumerable(params ReferenceObject[] referenceObjects)
        {
            return referenceObjects.Where(obj => obj != null);
        }
    }
}
