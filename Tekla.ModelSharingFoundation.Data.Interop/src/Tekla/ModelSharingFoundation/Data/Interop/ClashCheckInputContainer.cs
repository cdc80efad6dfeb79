/*
 * Wraps a native clash-check input so that .NET code can give object bounding boxes to the clash
 * engine, run the check and read the results back as Analysis objects. AddReferenceObjects gives
 * each object a uint mapping id and stores the object in m_objectMapping. GetClashCheckResult
 * turns the ids in the native results back into those objects through the same dictionary. Boxes
 * and classification rules go in before StartClashCheck, which creates the progress block that the
 * progress properties and CancelClashCheck read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Container to use for initiating a clash check.
    /// </summary>
    public partial class ClashCheckInputContainer : IDisposable
    {
        #region Constructor

        /// <summary>
        /// Allocates eight native bytes and lets GetClashInputNext set them up. If that call
        /// throws, the finally block deletes the raw allocation so nothing leaks. If the allocation
        /// returns null, the container keeps a null input pointer.
        /// </summary>
        public unsafe ClashCheckInputContainer()
        {
            // local pointers, so that members are not left empty or separated, when an exception is thrown
            ClashCheckInput* clashCheckInput = (ClashCheckInput*)Module1.@new( 8 );
            bool constructed = false;
            ClashCheckInput* createdInput;

            try
            {
                // handle out-of-memory
                if (clashCheckInput != null)
                {
                    createdInput = Module1.GetClashInputNext( clashCheckInput );
                }
                else
                {
                    createdInput = null;
                }

                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete( clashCheckInput );
            }

            m_pClashCheckInput = createdInput;
            m_pClashCheckResultConsumer = null;
            m_pClashCheckProgress = null;
            m_objectMappingIdCounter = 0;
            m_clashCheckClassificationCounter = 0;

            m_objectMapping = new Dictionary<uint, object>();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Used for explicit disposal: besides freeing the native blocks, it drops the mapping
        /// dictionary, so results can no longer be resolved to objects afterwards.
        /// </summary>
        void pFreeNativeResources()
        {
            m_objectMapping = null;
            FreeNativeResources();
        }
        /// <summary>
        /// A running check is stopped before the input it reads is released.
        /// </summary>
        unsafe void FreeNativeResources()
        {
            if (m_pClashCheckProgress != null)
            {
                Module1.ResetClashProgress( m_pClashCheckProgress );
                Module1.delete( m_pClashCheckProgress );
                m_pClashCheckProgress = null;
            }
            if (m_pClashCheckInput != null)
            {
                Module1.ResetClashInput( m_pClashCheckInput );
                Module1.delete( m_pClashCheckInput );
                m_pClashCheckInput = null;
            }
        }
        #endregion

        #region Public methods

        public ClashCheckClassification CreateClashCheckClassification()
        {
            // The counter starts at 0, so the first call returns 1, the next 2, and so on; this
            // method never hands out the value 0.
            var classificationIndex = m_clashCheckClassificationCounter + 1;
            m_clashCheckClassificationCounter = classificationIndex; // write back to class
            return (ClashCheckClassification)classificationIndex;
        }

        public unsafe void IgnoreCheckByClass( ClashCheckClassification classificationA, ClashCheckClassification classificationB )
        {
            Module1.SetClashInputRange( m_pClashCheckInput, (uint)classificationA, (uint)classificationB );
        }

        /// <summary>
        /// Hands the objects' boxes, placed by origin, axes and scale, to the clash engine under
        /// their classification. Results name the objects given here.
        /// </summary>
        public unsafe void AddReferenceObjects( ReferenceFile referenceFile, List<KeyValuePair<ReferenceObject, ClashCheckClassification>> referenceObjects,
            PositionVector origin, UnitVector axisX, UnitVector axisY, UnitVector axisZ, double scale )
        {
            // One six-double buffer on the stack is reused for every object. Slots 0 to 2 hold the
            // minimum x, y and z, slots 3 to 5 hold the maximum, and corner 0 reseeds it for each
            // object.
            double* box = stackalloc double[6];
            foreach (var pair in referenceObjects)
            {
                // Pre-increment gives the first object id 1; adding the same object twice stores
                // it under two ids.
                uint mappingId = ++m_objectMappingIdCounter;
                m_objectMapping[mappingId] = pair.Key;
                Tekla.Common.Geometry.AxisAlignedBox3 bounds = pair.Key.BoundingBox;
                // Each corner is placed separately because, once the axes rotate the box, any
                // corner can become an extreme; the min and max over all eight give the enclosing
                // axis-aligned box.
                for (int corner = 0; corner < 8; corner++)
                {
                    // Bits 0, 1 and 2 of the corner index pick the max instead of the min for x, y
                    // and z; for example, corner 5 (binary 101) is (MaxX, MinY, MaxZ).
                    double x = (corner & 1) == 0 ? bounds.MinX : bounds.MaxX;
                    double y = (corner & 2) == 0 ? bounds.MinY : bounds.MaxY;
                    double z = (corner & 4) == 0 ? bounds.MinZ : bounds.MaxZ;
                    // Example: bounds 0..1, 0..2 and 0..3 with identity axes, origin (10, 0, 0)
                    // and scale 2 give a placed box from (10, 0, 0) to (12, 4, 6).
                    double[] placed = {
                        origin.X + (axisX.X * x + axisY.X * y + axisZ.X * z) * scale,
                        origin.Y + (axisX.Y * x + axisY.Y * y + axisZ.Y * z) * scale,
                        origin.Z + (axisX.Z * x + axisY.Z * y + axisZ.Z * z) * scale };
                    for (int i = 0; i < 3; i++)
                    {
                        box[i] = corner == 0 ? placed[i] : Math.Min( box[i], placed[i] );
                        box[i + 3] = corner == 0 ? placed[i] : Math.Max( box[i + 3], placed[i] );
                    }
                }
                Module1.AddClashInputBox( m_pClashCheckInput, mappingId, (uint)pair.Value, (ClashCheckInput.BoundingBox_s*)box, null, null, null );
            }
        }

        /// <summary>
        /// Starts the check of the objects added; with waitForCompletion it returns when done.
        /// </summary>
        public unsafe bool StartClashCheck( bool waitForCompletion )
        {
            // The progress block is made only on the first start and then kept, so later starts
            // reuse it, including starts after CancelClashCheck.
            if (m_pClashCheckProgress == null)
                m_pClashCheckProgress = Module1.SetClashProgressCallback( (ClashCheckProgress*)Module1.@new( 8 ), waitForCompletion, null );
            return ClashEngine.Start( m_pClashCheckInput, m_pClashCheckProgress, waitForCompletion );
        }

        /// <summary>
        /// Before any start there is no progress block, so InProgress reads false and TestsTotal
        /// and TestsDone read 0.
        /// </summary>
        public unsafe bool InProgress
        {
            get { return m_pClashCheckProgress != null && ClashEngine.InProgress( m_pClashCheckProgress ); }
        }

        public unsafe int TestsTotal
        {
            get { return m_pClashCheckProgress == null ? 0 : ClashEngine.TestsTotal( m_pClashCheckProgress ); }
        }

        public unsafe int TestsDone
        {
            get { return m_pClashCheckProgress == null ? 0 : ClashEngine.TestsDone( m_pClashCheckProgress ); }
        }

        /// <summary>
        /// The next result of the check as one of the Data.Analysis results, or null when there is
        /// none now.
        /// </summary>
        public unsafe object GetClashCheckResult()
        {
            // Each call takes one result from the engine. The finally block resets the entity
            // whether conversion returns or throws, so nothing read through its pointers may be
            // kept beyond this call.
            ClashCheckEntity* entity = (ClashCheckEntity*)ClashEngine.NextResult( m_pClashCheckInput );
            if (entity == null)
                return null;
            try
            {
                switch (Module1.GetClashEntityType( entity ))
                {
                    case ClashCheckEntity.Type_t.Clash:
                    {
                        // In a clash block the two 32-bit mapping ids fill the first eight bytes,
                        // so the doubles start at index 1. clash[1] is passed as the third
                        // argument, and clash[2..4] and clash[5..7] become the two points. The
                        // minimum-distance block below has the same layout, with distance[1..3]
                        // and distance[4..6] as the two ends of the segment.
                        double* clash = (double*)Module1.GetClashResult( entity );
                        return new Analysis.Clash( Entity( clash, 0 ), Entity( clash, 1 ), clash[1],
                            new PositionVector( clash[2], clash[3], clash[4] ), new PositionVector( clash[5], clash[6], clash[7] ), new Tekla.Common.Geometry.Segment3[0] );
                    }
                    case ClashCheckEntity.Type_t.ExactMatch:
                    {
                        // Exact-match and is-inside blocks are read as plain uint pairs and looked
                        // up directly in the mapping; an id missing from it throws
                        // KeyNotFoundException.
                        uint* match = (uint*)Module1.GetExactMatchResult( entity );
                        return new Analysis.ExactMatch( m_objectMapping[match[0]], m_objectMapping[match[1]] );
                    }
                    case ClashCheckEntity.Type_t.IsInside:
                    {
                        uint* inside = (uint*)Module1.GetIsInsideResult( entity );
                        return new Analysis.IsInside( m_objectMapping[inside[0]], m_objectMapping[inside[1]] );
                    }
                    case ClashCheckEntity.Type_t.MinimumDistance:
                    {
                        double* distance = (double*)Module1.GetMinDistanceResult( entity );
                        return new Analysis.MinimumDistance( Entity( distance, 0 ), Entity( distance, 1 ), new Tekla.Common.Geometry.Segment3(
                            new Tekla.Common.Geometry.Vector3( distance[1], distance[2], distance[3] ), new Tekla.Common.Geometry.Vector3( distance[4], distance[5], distance[6] ) ) );
                    }
                }
                // An entity of any other type is reset and reported as null, which looks the same
                // to the caller as having no result waiting.
                return null;
            }
            finally
            {
                Module1.ResetClashEntity( entity );
            }
        }

        /// <summary>
        /// A result block starts with the two objects' mapping ids.
        /// </summary>
        private unsafe object Entity( double* result, int index )
        {
            // Reinterprets the block as uints, so index 0 and index 1 read the two ids packed into
            // result[0].
            return m_objectMapping[((uint*)result)[index]];
        }

        /// <summary>
        /// Cancels an ongoing clash check.
        /// </summary>
        /// <returns>True if cancelling succeeded, otherwise false.</returns>
        [return: MarshalAs( UnmanagedType.U1 )]
        public unsafe bool CancelClashCheck()
        {
            // Without a progress block no check has been started, so nothing is reset and false
            // is returned.
            if (m_pClashCheckProgress == null)
                return false;

            // The progress block is reset but not deleted or nulled, so InProgress and the
            // counters keep reading it.
            Module1.ResetClashProgress( m_pClashCheckProgress );

            return true;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calling the Disposemethod to free memory
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            // Only explicit disposal also drops the managed dictionary; the other path touches
            // only the native pointers, because managed objects may already have been finalized at
            // that point.
            if (disposing)
                pFreeNativeResources();
            else
                FreeNativeResources();
        }
        #endregion

        #region Attributes
        unsafe ClashCheckInput*        m_pClashCheckInput;

        unsafe IClashCheckResultConsumer* m_pClashCheckResultConsumer;
        /// <summary>
        /// Created by the first StartClashCheck call; FreeNativeResources resets and deletes it
        /// before the input.
        /// </summary>
        unsafe ClashCheckProgress*        m_pClashCheckProgress;

        uint                             m_objectMappingIdCounter;
        uint                             m_clashCheckClassificationCounter;

        /// <summary>
        /// Maps the ids sent to the engine back to the ReferenceObject instances, for every result
        /// type.
        /// </summary>
        Dictionary<uint, object>         m_objectMapping;
        #endregion
    }
}
