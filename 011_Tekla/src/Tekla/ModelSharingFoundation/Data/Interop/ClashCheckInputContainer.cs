using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Container to use for initiating a clash check.
    /// </summary>
    public partial class ClashCheckInputContainer : IDisposable
    {
        #region Constructor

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
                // Frees the raw allocation only if the native call threw; after success the
                // pointer is kept in the field.
                if (!constructed)
                    Module1.delete( clashCheckInput );
            }

            m_pClashCheckInput = createdInput;
            m_pClashCheckResultConsumer = null;
            m_pClashCheckProgress = null;
            m_objectMappingIdCounter = 0;
            m_clashCheckClassificationCounter = 0;

            // Both counters start at 0, so the first classification is 1.
            m_objectMapping = new Dictionary<uint, object>();
        }
        #endregion

        #region Private methods

        void pFreeNativeResources()
        {
            // The managed mapping is dropped only on an explicit Dispose; finalization frees
            // native resources alone.
            m_objectMapping = null;
            FreeNativeResources();
        }
        #endregion

        #region Public methods

        public ClashCheckClassification CreateClashCheckClassification()
        {
            // Classifications start at 1 and rise by one per call, so 0 never identifies a created
            // classification.
            var classificationIndex = m_clashCheckClassificationCounter + 1;
            var classification = classificationIndex;
            // Without this write-back every call would return the same classification.
            m_clashCheckClassificationCounter = classificationIndex; // write back to class
            return (ClashCheckClassification)classification;
        }

        public unsafe void IgnoreCheckByClass( ClashCheckClassification classificationA, ClashCheckClassification classificationB )
        {
            // The two classifications are passed as raw unsigned values, so only values from
            // CreateClashCheckClassification are meaningful here.
            Module1.SetClashInputRange( m_pClashCheckInput, (uint)classificationA, (uint)classificationB );
        }

        /// <summary>
        /// Cancels an ongoing clash check.
        /// </summary>
        /// <returns>True if cancelling succeeded, otherwise false.</returns>
        [return: MarshalAs( UnmanagedType.U1 )]
        public unsafe bool CancelClashCheck()
        {
            // With no result consumer set, no check is taken to be running, so nothing is reset
            // and false is returned.
            if (m_pClashCheckResultConsumer == null)
                return false;

            // Cancelling works by resetting the progress object, not by stopping the consumer.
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
            if (disposing)
                pFreeNativeResources();
            else
                FreeNativeResources();
        }
        #endregion

        #region Attributes
        unsafe ClashCheckInput*        m_pClashCheckInput;

        unsafe IClashCheckResultConsumer* m_pClashCheckResultConsumer;
        unsafe ClashCheckProgress*        m_pClashCheckProgress;

        uint                             m_objectMappingIdCounter;
        uint                             m_clashCheckClassificationCounter;

        Dictionary<uint, object>         m_objectMapping;
        #endregion
    }
}
