/*
 * Walks the hierarchy relationships of a ReferenceFile through a native cursor and yields each one
 * as a ReferenceObjectHierarchyRelationship. The constructor and Reset build the cursor from the
 * file. MoveNext reads the cursor's current node, converts its native relation type, and looks up
 * the parent and child objects by ID in the same file. Current returns whatever MoveNext last
 * built. This object owns the native cursor, and Dispose releases it and drops the file reference,
 * after which MoveNext returns false.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Collections;
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class HierarchyEnumerator : IEnumerator<ReferenceObjectHierarchyRelationship>
    {
        /// <summary>
        /// Supplies the cursor and the object lookups. Dispose(true) sets it to null, and from then
        /// on MoveNext returns false.
        /// </summary>
        private ReferenceFile _referenceFile;
        /// <summary>
        /// Holds the relationship built by the last MoveNext. A read that reaches an invalid node
        /// leaves it null.
        /// </summary>
        private ReferenceObjectHierarchyRelationship _hierarchyRelationship;
        /// <summary>
        /// The owned native cursor. It is null when allocation returned no block, and again after
        /// release.
        /// </summary>
        private unsafe ImportSDK.HierarchyCursor* m_pHierarchyCursor;

        public unsafe HierarchyEnumerator(ReferenceFile referenceFile)
        {
            _referenceFile = referenceFile;
            // createHierarchyCursor builds the cursor inside this raw block from Module1.@new. If
            // that call throws, created stays false, the finally block deletes the block so it
            // does not leak, and the exception still leaves the constructor.
            ImportSDK.HierarchyCursor* pNewCursor = (ImportSDK.HierarchyCursor*)Module1.@new(8ul);
            bool created = false;
            ImportSDK.HierarchyCursor* ptr;
            try
            {
                if (pNewCursor != null)
                {
                    ptr = referenceFile.createHierarchyCursor(pNewCursor);
                }
                else
                {
                    // With no block the cursor stays null, so every MoveNext returns false.
                    ptr = null;
                }
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Module1.delete(pNewCursor);
                }
            }
            m_pHierarchyCursor = ptr;
        }

        private void ReleaseResources()
        {
            _referenceFile = null;
            _hierarchyRelationship = null;
            ReleaseNativeObjects();
        }

        private unsafe void ReleaseNativeObjects()
        {
            ImportSDK.HierarchyCursor* pHierarchyCursor = m_pHierarchyCursor;
            if (pHierarchyCursor != null)
            {
                ImportSDK.HierarchyCursor* ptr = pHierarchyCursor;
                // AdvanceHierarchy is called on the cursor before its block is deleted. The field
                // is then nulled, so a second release does nothing.
                Module1.AdvanceHierarchy(ptr);
                Module1.delete(ptr);
                m_pHierarchyCursor = null;
            }
        }

        public unsafe virtual bool MoveNext()
        {
            if (_referenceFile != null)
            {
                ImportSDK.HierarchyCursor* pHierarchyCursor = m_pHierarchyCursor;
                if (pHierarchyCursor != null)
                {
                    bool result = false;
                    _hierarchyRelationship = null;
                    // A relationship is built only while the cursor reports a valid node.
                    // Otherwise the method returns false and Current is null.
                    if (Module1.IsHierarchyNodeValid(pHierarchyCursor))
                    {
                        ImportCommon.HierarchyRelationType_e type = Module1.GetHierarchyRelationType(m_pHierarchyCursor);
                        ImportSDK.ForeignObjectID_e fromRefID = Module1.GetHierarchyParentId(m_pHierarchyCursor);
                        ImportSDK.ForeignObjectID_e toRefID = Module1.GetHierarchyObjectId(m_pHierarchyCursor);
                        HierarchyRelationshipType type2 = HierarchyRelationshipTypeConverter.FromNative(type);
                        // Both ends are looked up by ID in the same file, with each native ID cast
                        // to ReferenceObjectId.
                        ReferenceObject parentObject = _referenceFile.TryGetReferenceObjectById((ReferenceObjectId)fromRefID);
                        ReferenceObject childObject = _referenceFile.TryGetReferenceObjectById((ReferenceObjectId)toRefID);
                        _hierarchyRelationship = new ReferenceObjectHierarchyRelationship(parentObject, childObject, type2);
                        result = true;
                    }
                    return result;
                }
            }
            return false;
        }

        /// <summary>
        /// Both Current properties return the same field. It is null before the first successful
        /// MoveNext.
        /// </summary>
        ReferenceObjectHierarchyRelationship IEnumerator<ReferenceObjectHierarchyRelationship>.Current
        {
            get
            {
                return _hierarchyRelationship;
            }
        }

        public object Current
        {
            get
            {
                return _hierarchyRelationship;
            }
        }

        /// <summary>
        /// Drops the current cursor and builds a fresh one from _referenceFile, using the same
        /// allocate-and-clean-up steps as the constructor. Dispose(true) clears _referenceFile, so
        /// this needs an enumerator that has not been disposed.
        /// </summary>
        public unsafe virtual void Reset()
        {
            ImportSDK.HierarchyCursor* ptr;
            ImportSDK.HierarchyCursor* pHierarchyCursor = m_pHierarchyCursor;
            if (pHierarchyCursor != null)
            {
                ImportSDK.HierarchyCursor* ptr2 = pHierarchyCursor;
                Module1.AdvanceHierarchy(ptr2);
                Module1.delete(ptr2);
                m_pHierarchyCursor = null;
            }
            ImportSDK.HierarchyCursor* pNewCursor = (ImportSDK.HierarchyCursor*)Module1.@new(8ul);
            bool created = false;
            try
            {
                if (pNewCursor != null)
                {
                    ptr = _referenceFile.createHierarchyCursor(pNewCursor);
                }
                else
                {
                    ptr = null;
                }
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Module1.delete(pNewCursor);
                }
            }
            m_pHierarchyCursor = ptr;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
                return;
            }
            ReleaseNativeObjects();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
