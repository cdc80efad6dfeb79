/*
 * Wraps a native reference file and the import database attached to it under one integer id. File
 * status, progress and bounds are read through native calls, and the file's reference objects are
 * cached in two dictionaries keyed both ways. The constructor opens the file and then attaches the
 * database, both through the manager's native pointer. Every later native access goes through
 * NativeFile or ImportDatabase, which throw ObjectDisposedException once Dispose has nulled them.
 * The object dictionaries are built on the first lookup made while the status reads Loaded and are
 * kept from then on, and the cursor factories pass the database to callers that supply their own
 * cursor memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// A reference file opened in the native foreign object manager, and the import database read
    /// from it. The reference objects are read from the database the first time they are asked for
    /// after the file has loaded.
    /// </summary>
    public class ReferenceFile : IDisposable
    {
        /// <summary>
        /// Used only to forward CancelLoading with this file's id.
        /// </summary>
        private readonly InteropForeignObjectManager _foreignObjectManager;
        /// <summary>
        /// Null after Dispose, and also null if the raw allocation in the constructor gave null;
        /// NativeFile then throws ObjectDisposedException.
        /// </summary>
        private unsafe ImportSDK.ReferenceFile* m_pReferenceFile;
        private unsafe ImportSDK.ForeignObjectImportDB* m_pImportDB;
        /// <summary>
        /// Both dictionaries stay null until ReadReferenceObjects succeeds, are then set together,
        /// and hold the same pairs in opposite directions.
        /// </summary>
        private Dictionary<ReferenceObject, ReferenceObjectId> _referenceObjects;
        private Dictionary<ReferenceObjectId, ReferenceObject> _referenceObjectsById;

        public unsafe ReferenceFile(InteropForeignObjectManager foreignObjectManager, int referenceFileId)
        {
            _foreignObjectManager = foreignObjectManager;
            ReferenceFileId = referenceFileId;
            // A null native pointer means the manager has already been disposed, so nothing is
            // allocated.
            ImportSDK.ForeignObjectManager* pManager = foreignObjectManager.m_pForeignObjectManager;
            if (pManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            // Same allocate-then-construct pattern as the other wrappers: a raw block is freed only
            // when the native call that builds into it throws.
            ImportSDK.ReferenceFile* memory = (ImportSDK.ReferenceFile*)Module1.@new(16ul);
            bool constructed = false;
            try
            {
                // The block is passed to OpenReferenceFileById to be built in place, and its
                // returned pointer is kept; a null block leaves the field null.
                m_pReferenceFile = memory != null ? Module1.OpenReferenceFileById(pManager, memory, (ImportSDK.ReferenceFileID_e)referenceFileId) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(memory);
            }
            // The database is attached only after the file has been opened, using the same id.
            ImportSDK.ForeignObjectImportDB* dbMemory = (ImportSDK.ForeignObjectImportDB*)Module1.@new(8ul);
            constructed = false;
            try
            {
                m_pImportDB = dbMemory != null ? Module1.AttachReferenceFile(pManager, dbMemory, (ImportSDK.ReferenceFileID_e)referenceFileId) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(dbMemory);
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, and frees just the native objects.
        /// </summary>
        ~ReferenceFile()
        {
            Dispose(false);
        }

        /// <summary>
        /// The id the foreign object manager gave the file when it was loaded.
        /// </summary>
        public int ReferenceFileId { get; private set; }

        /// <summary>
        /// Used by the cursor factories below; after Dispose it throws instead of handing out a
        /// null database.
        /// </summary>
        internal unsafe ImportSDK.ForeignObjectImportDB* ImportDatabase
        {
            get
            {
                if (m_pImportDB == null)
                    throw new ObjectDisposedException("ReferenceFile disposed");
                return m_pImportDB;
            }
        }

        private unsafe ImportSDK.ReferenceFile* NativeFile
        {
            get
            {
                if (m_pReferenceFile == null)
                    throw new ObjectDisposedException("ReferenceFile disposed");
                return m_pReferenceFile;
            }
        }

        public unsafe string FileName
        {
            get { return StringConverter.FromNative(Module1.GetReferenceFilePath(NativeFile)); }
        }

        public unsafe bool IsFromCache
        {
            get { return Module1.IsReferenceFileReadOnly(NativeFile); }
        }

        public unsafe bool FileUpdatedOnDisk
        {
            get { return Module1.IsReferenceFileUpdated(NativeFile); }
        }

        public unsafe ProgressStatus ProgressStatus
        {
            get { return ProgressStatusConverter.FromNative(Module1.GetReferenceFileStatus(NativeFile)); }
        }

        public unsafe string ProgressTitle
        {
            get { return StringConverter.FromNative(Module1.GetReferenceFileDescription(NativeFile)); }
        }

        public unsafe double ProgressPercentage
        {
            get { return Module1.GetReferenceFileScale(NativeFile); }
        }

        public unsafe string ModelInfo
        {
            get { return StringConverter.FromNative(Module1.GetReferenceFileOwner(NativeFile)); }
        }

        /// <summary>
        /// The box of the whole model, in the units of the objects' boxes.
        /// </summary>
        public unsafe AxisAlignedBox3 BoundingBox
        {
            get
            {
                // The native call fills six doubles: b[0..2] form the first corner vector and
                // b[3..5] the second.
                double* b = stackalloc double[6];
                Module1.GetReferenceFileTransform(NativeFile, b, b + 1, b + 2, b + 3, b + 4, b + 5);
                return new AxisAlignedBox3(new Vector3(b[0], b[1], b[2]), new Vector3(b[3], b[4], b[5]));
            }
        }

        /// <summary>
        /// Every reference object of the file with its id. Empty until the file has loaded.
        /// </summary>
        public IDictionary<ReferenceObject, ReferenceObjectId> ReferenceObjects
        {
            get
            {
                ReadReferenceObjects();
                // While the file is not loaded, each call gets a new empty dictionary, so changes
                // to it are lost. Once loaded, the cached dictionary itself is returned, so a
                // caller that changes it changes the cache. After Dispose the guard in
                // ReadReferenceObjects reads ProgressStatus, which throws ObjectDisposedException.
                return _referenceObjects ?? new Dictionary<ReferenceObject, ReferenceObjectId>();
            }
        }

        public bool CancelLoading()
        {
            return _foreignObjectManager.CancelLoading((ImportSDK.ReferenceFileID_e)ReferenceFileId);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id the file does not hold; the Invalid id, which the
        /// native log gives for entries about the whole file, gives null.
        /// </summary>
        public ReferenceObject GetReferenceObjectById(ReferenceObjectId referenceObjectId)
        {
            // Checked before any native access, so this still gives null after Dispose.
            if (referenceObjectId == ReferenceObjectId.Invalid)
                return null;
            ReadReferenceObjects();
            // Null here means the file has not loaded yet; that is reported the same way as an
            // unknown id.
            if (_referenceObjectsById == null)
                throw new KeyNotFoundException();
            return _referenceObjectsById[referenceObjectId];
        }

        /// <summary>
        /// Unlike GetReferenceObjectById, the Invalid id gets no special case, and it gives null
        /// before loading as well as for an unknown id.
        /// </summary>
        public ReferenceObject TryGetReferenceObjectById(ReferenceObjectId referenceObjectId)
        {
            ReferenceObject referenceObject = null;
            ReadReferenceObjects();
            if (_referenceObjectsById != null)
                _referenceObjectsById.TryGetValue(referenceObjectId, out referenceObject);
            return referenceObject;
        }

        public ReferenceObjectId GetReferenceObjectId(ReferenceObject referenceObject)
        {
            // Delegates to the Try form, so an unknown or null object gives
            // ReferenceObjectId.Invalid instead of throwing.
            return TryGetReferenceObjectId(referenceObject);
        }

        public IEnumerable<ReferenceObjectId> GetReferenceObjectIds(IEnumerable<ReferenceObject> referenceObjects)
        {
            // ToList runs the lookups at once, so errors come from this call and not from later
            // enumeration.
            return referenceObjects.Select(GetReferenceObjectId).ToList();
        }

        public IEnumerable<ReferenceObject> GetReferenceObjects(IEnumerable<ReferenceObjectId> referenceObjectIds)
        {
            // Because of ToList, the first unknown id throws KeyNotFoundException here, and no
            // partial list is returned.
            return referenceObjectIds.Select(GetReferenceObjectById).ToList();
        }

        /// <summary>
        /// Gives ReferenceObjectId.Invalid for an object that is not from this file.
        /// </summary>
        public ReferenceObjectId TryGetReferenceObjectId(ReferenceObject referenceObject)
        {
            ReferenceObjectId referenceObjectId;
            if (referenceObject == null || !ReferenceObjects.TryGetValue(referenceObject, out referenceObjectId))
                return ReferenceObjectId.Invalid;
            return referenceObjectId;
        }

        internal unsafe ImportSDK.HierarchyCursor* createHierarchyCursor(ImportSDK.HierarchyCursor* memory)
        {
            // The caller owns the memory block that the cursor is built into.
            return Module1.CreateHierarchyCursor(ImportDatabase, memory);
        }

        internal unsafe ImportSDK.LayerCursor* createLayerCursor(ImportSDK.LayerCursor* memory)
        {
            return Module1.CreateLayerCursor(ImportDatabase, memory);
        }

        internal unsafe ImportSDK.LogCursor2* createLogCursor(ImportSDK.LogCursor2* memory)
        {
            return Module1.CreateLogCursor(ImportDatabase, memory);
        }

        internal unsafe ImportSDK.AttributeCursor* createAttributeCursor(ImportSDK.AttributeCursor* memory)
        {
            return Module1.CreateAttributeCursor(ImportDatabase, memory);
        }

        internal unsafe ImportSDK.DrawableCursor* createDrawableCursor(ImportSDK.DrawableCursor* memory)
        {
            return Module1.CreateDrawableCursor(ImportDatabase, memory);
        }

        /// <summary>
        /// Reads the objects once the file has loaded; before that nothing is kept, so a later call
        /// reads them.
        /// </summary>
        private unsafe void ReadReferenceObjects()
        {
            // ProgressStatus is read from the native file on every call, so the objects are read
            // as soon as a check finds the status Loaded.
            if (_referenceObjects != null || ProgressStatus != ProgressStatus.Loaded)
                return;
            // The dictionaries are filled as locals and stored only at the end, so if the loop
            // throws, the fields stay null and the next call starts over.
            var referenceObjects = new Dictionary<ReferenceObject, ReferenceObjectId>();
            var referenceObjectsById = new Dictionary<ReferenceObjectId, ReferenceObject>();
            ImportSDK.ForeignObjectCursor* cursor = (ImportSDK.ForeignObjectCursor*)Module1.@new(8ul);
            try
            {
                // The raw 8-byte block is replaced by the cursor pointer that the native call
                // returns, and that pointer is the one freed in finally.
                cursor = Module1.CreateForeignObjectCursor(ImportDatabase, cursor);
                while (Module1.HasForeignObjectCursorNext(cursor))
                {
                    ReferenceObject referenceObject = ReadReferenceObject(cursor);
                    // Add throws ArgumentException if an object or id comes twice, which abandons
                    // the whole read.
                    referenceObjects.Add(referenceObject, referenceObject.ReferenceObjectId);
                    referenceObjectsById.Add(referenceObject.ReferenceObjectId, referenceObject);
                }
            }
            finally
            {
                Module1.delete(cursor);
            }
            // The by-id map is stored before _referenceObjects, which is the field the guard
            // checks, so once the guard sees data both maps are set.
            _referenceObjectsById = referenceObjectsById;
            _referenceObjects = referenceObjects;
        }

        private static unsafe ReferenceObject ReadReferenceObject(ImportSDK.ForeignObjectCursor* cursor)
        {
            double* b = stackalloc double[6];
            Module1.GetForeignObjectBounds(cursor, b, b + 1, b + 2, b + 3, b + 4, b + 5);
            var boundingBox = new AxisAlignedBox3(new Vector3(b[0], b[1], b[2]), new Vector3(b[3], b[4], b[5]));
            // The fourth argument is always null here. The classification gets the box size, Max
            // minus Min: for example, corners (0,0,0) and (2,3,4) give (2,3,4).
            return new ReferenceObject(
                (ReferenceObjectId)Module1.GetForeignObjectCursorId(cursor),
                ReferenceObjectClassConverter.FromNative(Module1.GetForeignObjectReferenceClass(cursor)),
                boundingBox,
                null,
                FromNative(Module1.GetExternalGuid(cursor)),
                new GeometryClassification(boundingBox.Max - boundingBox.Min));
        }

        private static unsafe ReferenceObjectGuid FromNative(ImportCommon.ExternalGUID* externalGuid)
        {
            switch (Module1.GetExternalGuidType(externalGuid))
            {
                case ImportCommon.ExternalGUID.Type_t.eGUID_TS:
                    return new ReferenceObjectGuid(Module1.GetExternalGuidTs(externalGuid)->Guid);
                case ImportCommon.ExternalGUID.Type_t.eGUID_CADMATIC:
                    // The native string is parsed as an invariant-culture integer, so "42" gives
                    // 42, and any text that is not an integer throws.
                    return new ReferenceObjectGuid(int.Parse(StringConverter.FromNative(Module1.GetExternalGuidString(externalGuid)), CultureInfo.InvariantCulture));
                case ImportCommon.ExternalGUID.Type_t.eGUID_SPATIAL_HASH:
                    double* d = Module1.GetExternalGuidData(externalGuid);
                    // Exactly nine doubles are copied out of the native data into a managed array.
                    return new ReferenceObjectGuid(new ReferenceObjectSpatialHash(new[] { d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7], d[8] }));
            }
            // Any other GUID type gives the default ReferenceObjectGuid.
            return default(ReferenceObjectGuid);
        }

        /// <summary>
        /// The database is closed before the file it was read from. Both pointers are nulled, so a
        /// second Dispose, as after ReferenceFileManager.UnloadReferenceFile, does nothing.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Native objects are freed on both the dispose and the finalizer paths; only the
            // managed caches wait for disposing.
            if (m_pImportDB != null)
            {
                Module1.CloseImportDb(m_pImportDB);
                Module1.delete(m_pImportDB);
                m_pImportDB = null;
            }
            if (m_pReferenceFile != null)
            {
                Module1.CloseReferenceFile(m_pReferenceFile);
                Module1.delete(m_pReferenceFile);
                m_pReferenceFile = null;
            }
            if (disposing)
            {
                // Clearing the caches makes later lookups reach the native guard and throw,
                // instead of returning stale objects.
                _referenceObjects = null;
                _referenceObjectsById = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
