/*
 * Converts an untyped analysis result from the model-sharing library into the program's own Clash
 * record. Create checks the runtime type against eight analysis result types and hands the cast
 * value to the matching CreateClash overload. Each overload sets the ClashType, copies whatever
 * geometry or reason that result carries, and picks a MarkupPosition. Entity references are turned
 * into strings by the caller's resolver delegate, mostly through SetEntities. Unrecognised or null
 * results give null, and no state is kept between calls.
 */
namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{   
    using System;
    using System.Linq;
    using Contracts;    

    /// <summary>
    /// Handles the creation of <see cref="Clash"/> instances.
    /// </summary>
    internal class ClashFactory
    {
        /// <summary>
        /// <para>Converts the result to a <see cref="Clash"/> type, if not possible retruns null</para>
        /// <para>An analysis result would look similar to this</para>
        /// <para>-- Clash (Cut-through/Complex/Simple/Exact/Minimum distance/Failed solid/Failed test/Is inside)</para>
        /// <para>--- Firstentity reference object</para>
        /// <para>--- Second entity reference point (Optional)</para>
        /// </summary>
        public static Clash Create(object result, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // The resolver is checked before the type dispatch, so a null delegate throws here
            // even when the result would have been unrecognised and returned null.
            if (referenceObjectToModelResolver == null)
            {
                throw new ArgumentNullException("referenceObjectToModelResolver");
            }

            // Stays null when the result matches none of the eight types, including a null result,
            // because 'is' is false for null.
            Clash convertedClash = null;

            // Each branch passes the 'as' cast to CreateClash, and the compiler picks the overload
            // from the cast's static type. If one tested type derived from another, the earlier
            // test would claim it, so the order of the branches matters.
            if (result is Tekla.ModelSharingFoundation.Data.Analysis.Clash)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.Clash, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.ComplexClash)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.ComplexClash, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.CutThrough)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.CutThrough, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.ExactMatch)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.ExactMatch, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.FailedSolid)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.FailedSolid, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.FailedTest)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.FailedTest, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.IsInside)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.IsInside, referenceObjectToModelResolver);
            }
            else if (result is Tekla.ModelSharingFoundation.Data.Analysis.MinimumDistance)
            {
                convertedClash = CreateClash(result as Tekla.ModelSharingFoundation.Data.Analysis.MinimumDistance, referenceObjectToModelResolver);
            }
           
            // Callers must handle null, which here means the result type is not supported.
            return convertedClash;
        }
        
        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.Clash nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // Only this variant fills FirstPoint, SecondPoint and a PenetrationDepth-based
            // Distance. The markup sits midway between the two points: FirstPoint (0,0,0) and
            // SecondPoint (4,2,0) give (2,1,0).
            Clash retVal = new Clash()
            {
                ClashType = ClashType.Clash,
                Segments = nativeClash.Segments.ToArray(),
                Distance = nativeClash.PenetrationDepth,
                FirstPoint = nativeClash.FirstPoint,
                SecondPoint = nativeClash.SecondPoint,
                MarkupPosition = (nativeClash.FirstPoint + nativeClash.SecondPoint) / 2.0
            };

            // 'as' yields null when an entity is not a ReferenceObject, and SetEntities then
            // leaves that side of the clash unset rather than failing.
            var firstObj = nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.SecondEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver);
            return retVal;
        }
        
        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.ComplexClash nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // Complex clashes carry no single pair of points, so the markup is placed at the
            // origin of the first segment and Distance keeps the Clash default.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.Complex,
                Segments = nativeClash.Segments.ToArray(),
                MarkupPosition = nativeClash.Segments.FirstOrDefault().Origin
            };

            var firstObj = nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.SecondEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver);
            return retVal;
        }

        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.CutThrough nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // The markup is placed at the origin of the first segment, as for complex clashes.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.CutThrough,
                Segments = nativeClash.Segments.ToArray(),
                MarkupPosition = nativeClash.Segments.FirstOrDefault().Origin
            };

            // The cutting entity becomes FirstEntity and the entity being cut becomes
            // SecondEntity, so consumers can tell the two roles apart by position.
            var firstObj = nativeClash.EntityThatCuts as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.EntityThatIsIsCut as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver);
            return retVal;
        }

        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.MinimumDistance nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // The single minimum segment becomes the only entry in Segments. Distance is twice its
            // Extent: an Extent of 5 gives a Distance of 10.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.MinimumDistance,
                Segments = new[] { nativeClash.MinimumSegmentBetweenObject },
                MarkupPosition = nativeClash.MinimumSegmentBetweenObject.Origin,
                Distance = nativeClash.MinimumSegmentBetweenObject.Extent * 2.0
            };

            // The two 'as' casts are inlined here, but the handling is the same as in the other
            // overloads: a side that is not a ReferenceObject stays unset.
            SetEntities(nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject, nativeClash.SecondEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject, retVal, referenceObjectToModelResolver);
            return retVal;
        }

        /// <summary>
        /// Sets the entities.
        /// </summary>
        private static void SetEntities(Tekla.ModelSharingFoundation.Data.ReferenceObject obj1, Tekla.ModelSharingFoundation.Data.ReferenceObject obj2, Clash clash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // FirstEntity takes whatever the resolver returns, null included, whenever a reference
            // object is present.
            if (obj1 != null)
            {
                clash.FirstEntity = referenceObjectToModelResolver.Invoke(obj1);
            }

            // The second entity is resolved twice: once to test for null and once to assign. So a
            // resolver with side effects runs twice for it, and it must return the same value both
            // times. A null result leaves SecondEntity at its existing value.
            if (null != obj2 && referenceObjectToModelResolver.Invoke(obj2) != null)
            {
                clash.SecondEntity = referenceObjectToModelResolver.Invoke(obj2);
            }
        }

        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.ExactMatch nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // Exact matches carry no segments. The markup goes to the centre of the first entity's
            // bounding box, or to Vector3.Zero when that entity is not a ReferenceObject.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.ExactMatch,
                MarkupPosition = nativeClash.FirstEntity is Tekla.ModelSharingFoundation.Data.ReferenceObject ? (nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject).BoundingBox.Center : Tekla.Common.Geometry.Vector3.Zero
            };

            // Both entities go through SetEntities, so either side may end up unset when it is not
            // a ReferenceObject.
            var firstObj = nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.SecondEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver);
            return retVal;
        }
        
        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.FailedSolid nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // A failed solid concerns one object only, so the Reason is copied and the markup
            // falls back to Vector3.Zero when there is no ReferenceObject to take a bounding box
            // from.
            Clash retval = new Clash()
            {
                ClashType = ClashType.FailedSolid,
                Reason = nativeClash.Reason,
                MarkupPosition = nativeClash.ObjectHavingTheSolid is Tekla.ModelSharingFoundation.Data.ReferenceObject ? (nativeClash.ObjectHavingTheSolid as Tekla.ModelSharingFoundation.Data.ReferenceObject).BoundingBox.Center : Tekla.Common.Geometry.Vector3.Zero
            };

            // SetEntities is not used because there is no second entity. FirstEntity is resolved
            // only for a reference object, and SecondEntity keeps the Clash default.
            var firstObj = nativeClash.ObjectHavingTheSolid as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            if (firstObj != null)
            {
                retval.FirstEntity = referenceObjectToModelResolver.Invoke(firstObj);
            }
            
            return retval;
        }
        
        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.FailedTest nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver) 
        {
            // Failed tests keep both their segments and the failure Reason, with the markup at the
            // first segment's origin as for complex and cut-through results.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.FailedTest,
                Segments = nativeClash.Segments.ToArray(),
                Reason = nativeClash.Reason,
                MarkupPosition = nativeClash.Segments.FirstOrDefault().Origin
            }; 

            // The entities are mapped with the same null rules as a plain clash.
            var firstObj = nativeClash.FirstEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.SecondEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver); 
            return retVal;
        }

        /// <summary>
        /// Creates the clash.
        /// </summary>
        private static Clash CreateClash(Tekla.ModelSharingFoundation.Data.Analysis.IsInside nativeClash, Func<Tekla.ModelSharingFoundation.Data.ReferenceObject, string> referenceObjectToModelResolver)
        {
            // The markup uses the bounding box centre of the contained entity, falling back to
            // Vector3.Zero when it is not a ReferenceObject.
            Clash retVal = new Clash()
            {
                ClashType = ClashType.IsInside,
                MarkupPosition = nativeClash.ContainedEntity is Tekla.ModelSharingFoundation.Data.ReferenceObject ? (nativeClash.ContainedEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject).BoundingBox.Center : Tekla.Common.Geometry.Vector3.Zero
            };

            // The contained entity is mapped to FirstEntity and the containing one to
            // SecondEntity, keeping a fixed role order like the cut-through mapping.
            var firstObj = nativeClash.ContainedEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            var secondObj = nativeClash.ContainingEntity as Tekla.ModelSharingFoundation.Data.ReferenceObject;
            SetEntities(firstObj, secondObj, retVal, referenceObjectToModelResolver);

            // The record is returned with Segments and Distance left at their Clash defaults.
            return retVal;
        }

    }
}
