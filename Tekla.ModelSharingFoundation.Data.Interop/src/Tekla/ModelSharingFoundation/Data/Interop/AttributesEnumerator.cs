/*
 * Enumerates the attribute entries of a reference file by driving a native attribute cursor. The
 * cursor is allocated in the constructor and again in Reset, and it is freed by Reset and by
 * Dispose. MoveNext turns the cursor's current product, custom property set or grid axis into a
 * ReferenceObjectAttributeEntry. That entry is tied to the reference object whose id the cursor
 * reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Walks the attributes of a reference file through a native attribute cursor. Attribute kinds
    /// with no conversion here are skipped. It owns the cursor and releases it on Dispose.
    /// </summary>
    public class AttributesEnumerator : IEnumerator<ReferenceObjectAttributeEntry>
    {
        private ReferenceFile _referenceFile;
        private ReferenceObjectAttributeEntry _attributeEntry;
        /// <summary>
        /// Native pointer owned by this instance. While it is null, MoveNext returns false.
        /// </summary>
        private unsafe ImportSDK.AttributeCursor* m_pAttributeCursor;

        public AttributesEnumerator(ReferenceFile referenceFile)
        {
            _referenceFile = referenceFile;
            CreateCursor();
        }

        private unsafe void CreateCursor()
        {
            // Allocates an 8-byte native block for the cursor. The finally frees that block if
            // createAttributeCursor throws. A null allocation leaves the field null.
            ImportSDK.AttributeCursor* pNewCursor = (ImportSDK.AttributeCursor*)Module1.@new(8ul);
            bool created = false;
            try
            {
                m_pAttributeCursor = pNewCursor != null ? _referenceFile.createAttributeCursor(pNewCursor) : null;
                created = true;
            }
            finally
            {
                if (!created)
                    Module1.delete(pNewCursor);
            }
        }

        private unsafe void ReleaseNativeObjects()
        {
            // Setting the pointer to null after deleting it makes later calls do nothing, so Reset
            // followed by Dispose, or a double Dispose, frees the cursor only once.
            if (m_pAttributeCursor != null)
            {
                Module1.AdvanceAttribute(m_pAttributeCursor);
                Module1.delete(m_pAttributeCursor);
                m_pAttributeCursor = null;
            }
        }

        public unsafe virtual bool MoveNext()
        {
            // Clearing the entry first means Current reads null after MoveNext returns false.
            _attributeEntry = null;
            if (_referenceFile == null || m_pAttributeCursor == null)
                return false;
            while (Module1.HasAttributeValue(m_pAttributeCursor))
            {
                ReferenceObject referenceObject = _referenceFile.TryGetReferenceObjectById((ReferenceObjectId)Module1.GetForeignObjectId(m_pAttributeCursor));
                switch (Module1.GetAttributeType(m_pAttributeCursor))
                {
                    case ImportCommon.AttributeType_t.eAT_PRODUCT:
                        _attributeEntry = new ReferenceObjectAttributeEntry(referenceObject, ReferenceObjectAttributeEntryType.Ifc2X3Product,
                            ProductConverter.FromNative(Module1.GetProduct(m_pAttributeCursor)));
                        return true;
                    case ImportCommon.AttributeType_t.eAT_PSET_CUSTOM:
                        _attributeEntry = new ReferenceObjectAttributeEntry(referenceObject, ReferenceObjectAttributeEntryType.Ifc2X3PropertySet,
                            PropertySetConverter.FromNative(Module1.GetCustomPropertySet(m_pAttributeCursor)));
                        return true;
                    case ImportCommon.AttributeType_t.eAT_GRID_AXIS:
                        _attributeEntry = new ReferenceObjectAttributeEntry(referenceObject, ReferenceObjectAttributeEntryType.Ifc2X3GridAxis,
                            GridAxisConverter.FromNative(Module1.GetGridAxis(m_pAttributeCursor)));
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both Current properties return the same entry, which is null before the first MoveNext.
        /// </summary>
        ReferenceObjectAttributeEntry IEnumerator<ReferenceObjectAttributeEntry>.Current
        {
            get { return _attributeEntry; }
        }

        public object Current
        {
            get { return _attributeEntry; }
        }

        /// <summary>
        /// Frees the old cursor and allocates a new one, so the enumeration starts over from the
        /// beginning.
        /// </summary>
        public virtual void Reset()
        {
            ReleaseNativeObjects();
            CreateCursor();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Managed references are cleared only on an explicit Dispose. The native cursor is
            // released on both paths.
            if (disposing)
            {
                _referenceFile = null;
                _attributeEntry = null;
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
