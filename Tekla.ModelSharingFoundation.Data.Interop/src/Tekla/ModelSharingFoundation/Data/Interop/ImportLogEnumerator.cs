/*
 * Reads the import log of a ReferenceFile through a native log cursor and yields each entry as an
 * ImportLogEntry. The constructor and Reset create the cursor from the file. While the cursor
 * reports a valid entry, MoveNext reads the object ID, source, message, type and level. It
 * resolves the object in the same file and converts the other values through StringConverter and
 * the two log converters. Dispose releases the cursor and drops the file, after which MoveNext
 * returns false.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Collections;
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class ImportLogEnumerator : IEnumerator<ImportLogEntry>
    {
        private ReferenceFile _referenceFile;
        /// <summary>
        /// The owned native cursor. It is null if allocation returned no block, and again after
        /// release.
        /// </summary>
        private unsafe ImportSDK.LogCursor2* m_pLogCursor;
        /// <summary>
        /// Holds the entry built by the last MoveNext. It is reset to null at the start of every
        /// call, so a false return leaves Current null.
        /// </summary>
        private ImportLogEntry _currentLogEntry;

        public unsafe ImportLogEnumerator(ReferenceFile referenceFile)
        {
            _referenceFile = referenceFile;
            // If createLogCursor throws, created stays false, and the finally block deletes the
            // raw block before the exception leaves the constructor.
            ImportSDK.LogCursor2* pNewCursor = (ImportSDK.LogCursor2*)Module1.@new(8ul);
            bool created = false;
            ImportSDK.LogCursor2* ptr;
            try
            {
                if (pNewCursor != null)
                {
                    ptr = referenceFile.createLogCursor(pNewCursor);
                }
                else
                {
                    // With no block there is no cursor, and every MoveNext returns false.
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
            m_pLogCursor = ptr;
        }

        private void ReleaseResources()
        {
            _referenceFile = null;
            _currentLogEntry = null;
            ReleaseNativeObjects();
        }

        private unsafe void ReleaseNativeObjects()
        {
            ImportSDK.LogCursor2* pLogCursor = m_pLogCursor;
            if (pLogCursor != null)
            {
                ImportSDK.LogCursor2* ptr = pLogCursor;
                // AdvanceLog is called on the cursor before its block is deleted. Nulling the
                // field makes a repeated release a no-op.
                Module1.AdvanceLog(ptr);
                Module1.delete(ptr);
                m_pLogCursor = null;
            }
        }

        public unsafe virtual bool MoveNext()
        {
            _currentLogEntry = null;
            if (_referenceFile != null && m_pLogCursor != null)
            {
                if (Module1.IsLogEntryValid(m_pLogCursor))
                {
                    ImportSDK.ForeignObjectID_e objectId = Module1.GetLogObjectId(m_pLogCursor);
                    // The object the entry refers to is resolved with GetReferenceObjectById.
                    // HierarchyEnumerator uses TryGetReferenceObjectById instead.
                    ReferenceObject objectWithIssue = _referenceFile.GetReferenceObjectById((ReferenceObjectId)objectId);
                    // StringConverter.FromNative turns the native source and message into managed
                    // strings before the entry is built.
                    string pErrorInfo = StringConverter.FromNative(Module1.GetLogSource(m_pLogCursor));
                    string pErrorMessage = StringConverter.FromNative(Module1.GetLogMessage(m_pLogCursor));
                    ImportLogEntryType type = ImportLogEntryTypeConverter.FromNative(Module1.GetLogType(m_pLogCursor));
                    ImportLogEntryLevel level = ImportLogEntryLevelConverter.FromNative(Module1.GetLogLevel(m_pLogCursor));
                    _currentLogEntry = new ImportLogEntry(objectWithIssue, pErrorInfo, level, type, pErrorMessage);
                    return true;
                }
            }
            return false;
        }

        ImportLogEntry IEnumerator<ImportLogEntry>.Current
        {
            get
            {
                return _currentLogEntry;
            }
        }

        public object Current
        {
            get
            {
                return _currentLogEntry;
            }
        }

        /// <summary>
        /// Releases the old cursor and recreates it from _referenceFile. Dispose(true) clears that
        /// field, so call this only on an enumerator that has not been disposed.
        /// </summary>
        public unsafe virtual void Reset()
        {
            ImportSDK.LogCursor2* ptr;
            ImportSDK.LogCursor2* pLogCursor = m_pLogCursor;
            if (pLogCursor != null)
            {
                ImportSDK.LogCursor2* ptr2 = pLogCursor;
                Module1.AdvanceLog(ptr2);
                Module1.delete(ptr2);
                m_pLogCursor = null;
            }
            ImportSDK.LogCursor2* pNewCursor = (ImportSDK.LogCursor2*)Module1.@new(8ul);
            bool created = false;
            try
            {
                if (pNewCursor != null)
                {
                    ptr = _referenceFile.createLogCursor(pNewCursor);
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
            m_pLogCursor = ptr;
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
