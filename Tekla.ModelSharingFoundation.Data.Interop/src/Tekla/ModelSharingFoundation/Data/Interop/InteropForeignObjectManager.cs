/*
 * Wraps one native foreign object manager that it allocates, sets up and frees, passing cache
 * directory, caching, handler, reference file and listing requests on to native calls. Each public
 * member other than the constructor and Dispose first reads m_pForeignObjectManager and throws
 * ObjectDisposedException when it is null. ReleaseForeignObjectManager makes it null during
 * Dispose or finalisation. The plug-in and cached-file listings copy native container entries into
 * managed lists and free the container before returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Topology;
using Tekla.Common.Geometry.Primitives;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class InteropForeignObjectManager : IDisposable
    {
        /// <summary>
        /// Native manager owned by this instance. Null after release, which the member checks treat
        /// as disposed.
        /// </summary>
        unsafe internal ImportSDK.ForeignObjectManager* m_pForeignObjectManager;
        unsafe public InteropForeignObjectManager()
        {
            // 8 bytes of native memory are passed to CloneForeignObjectManager, whose result
            // becomes the manager.
            ImportSDK.ForeignObjectManager* memory = (ImportSDK.ForeignObjectManager*)Module1.@new(8ul);
            ImportSDK.ForeignObjectManager* pForeignObjectManager;
            // constructed turns true only after the native call returns. If that call throws, the
            // finally block frees the raw memory.
            bool constructed = false;
            try
            {
                if (memory != null)
                    pForeignObjectManager = Module1.CloneForeignObjectManager(memory);
                else
                    pForeignObjectManager = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(memory);
            }
            // If allocation gave null, the field is null from the start and every guarded member
            // throws ObjectDisposedException.
            m_pForeignObjectManager = pForeignObjectManager;
        }
        /// <summary>
        /// Frees the native manager when Dispose was not called.
        /// </summary>
        ~InteropForeignObjectManager()
        {
            Dispose(false);
        }
        unsafe void ReleaseForeignObjectManager()
        {
            // Closes the manager before freeing its memory, then nulls the field so that a second
            // release does nothing.
            ImportSDK.ForeignObjectManager* pForeignObjectManager = m_pForeignObjectManager;
            if (pForeignObjectManager != null)
            {
                ImportSDK.ForeignObjectManager* ptr = pForeignObjectManager;
                Module1.CloseForeignObjectManager(ptr);
                Module1.delete(ptr);
                m_pForeignObjectManager = null;
            }
        }

        public unsafe string CacheDirectory
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                else
                    return StringConverter.FromNative(Module1.GetForeignObjectManagerName(foreignObjectManager));
            }
            set
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                // The value is pinned as UTF-16 characters only for the call. A null value gives a
                // null pointer, since fixed yields null for a null string.
                fixed (char* pName = value)
                    Module1.SetForeignObjectManagerName(foreignObjectManager, (NativeRuntime.ControlBlock*)pName);
            }
        }

        public unsafe bool Caching
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                return Module1.IsForeignObjectManagerOpen(foreignObjectManager);
            }
            set
            {
                ImportSDK.ForeignObjectManager* pMgr = m_pForeignObjectManager;
                if (pMgr == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                // Both native settings get the same value, so one property drives both.
                Module1.SetForeignObjectManagerEnabled(pMgr, value);
                Module1.SetForeignObjectManagerFlag(m_pForeignObjectManager, value);
            }
        }

        public unsafe void AddHandlersFromRegistry()
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            else
                Module1.FlushReferenceManager(foreignObjectManager);
        }
        public unsafe void ClearHandlers()
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            else
                Module1.ResetReferenceManager(foreignObjectManager);
        }

        public unsafe void UnloadReferenceFile(int referenceFileID)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            Module1.HasReferenceFileId(foreignObjectManager, (ImportSDK.ReferenceFileID_e)referenceFileID);
        }

        unsafe internal bool CancelLoading(ImportSDK.ReferenceFileID_e referenceFileID)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            // An id of 0 returns false without a native call.
            if (referenceFileID == 0)
                return false;
            return Module1.HasReferenceFile(foreignObjectManager, referenceFileID);
        }

        /// <summary>
        /// Starts loading the file and returns the id the manager gives it. Whether the load
        /// succeeds is told by the reference file's progress status and import log.
        /// </summary>
        public unsafe int LoadReferenceFile(string fileName)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            // The name stays pinned only during the call. The native id is returned cast to int.
            fixed (char* pFileName = fileName)
                return (int)Module1.GetReferenceFileIdForName(foreignObjectManager, (NativeRuntime.ControlBlock*)pFileName);
        }

        public unsafe void AddHandlerLocation(string handlerLocation)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            fixed (char* pLocation = handlerLocation)
                Module1.RemoveReferenceFile(foreignObjectManager, (NativeRuntime.ControlBlock*)pLocation);
        }

        public unsafe bool DeleteReferenceFileCache(string sourceFileName, int plugInVersion)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            fixed (char* pFileName = sourceFileName)
                return Module1.SetReferenceFileFlag(foreignObjectManager, (NativeRuntime.ControlBlock*)pFileName, (uint)plugInVersion);
        }

        /// <summary>
        /// A snapshot of the import plug-ins the manager has found.
        /// </summary>
        public unsafe IEnumerable<PlugInInformation> PlugIns
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                var plugIns = new List<PlugInInformation>();
                // 24 bytes of native memory for the container. AddPluginInfoContainer's returned
                // pointer replaces it, and the finally block clears and frees whichever pointer
                // container then holds, even if a copy throws.
                ImportSDK.PluginInfoContainer* container = (ImportSDK.PluginInfoContainer*)Module1.@new(24ul);
                try
                {
                    container = Module1.AddPluginInfoContainer(foreignObjectManager, container);
                    // The count is read again on each pass. Each entry's name, version and path
                    // are copied into managed strings while the container is alive, so the
                    // returned list doesn't depend on native memory.
                    for (uint index = 0; index < Module1.GetPluginInfoCount(container); index++)
                    {
                        ImportSDK.PluginInfo* plugIn = Module1.GetPluginInfoAt(container, index);
                        plugIns.Add(new PlugInInformation(StringConverter.FromNative(Module1.GetPluginName(plugIn)),
                            StringConverter.FromNative(Module1.GetPluginVersion(plugIn)), StringConverter.FromNative(Module1.GetPluginPath(plugIn))));
                    }
                }
                finally
                {
                    Module1.ClearPluginInfoContainer(container);
                    Module1.delete(container);
                }
                return plugIns;
            }
        }

        /// <summary>
        /// A snapshot of the files in the cache directory.
        /// </summary>
        public unsafe IEnumerable<CachedFileInformation> CachedFileInformations
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                var cachedFiles = new List<CachedFileInformation>();
                // Same allocate, fill, copy and free sequence as PlugIns, using a cache info
                // container.
                ImportSDK.CacheInfoContainer* container = (ImportSDK.CacheInfoContainer*)Module1.@new(24ul);
                try
                {
                    container = Module1.AddCacheInfoContainer(foreignObjectManager, container);
                    for (uint index = 0; index < Module1.GetCacheInfoContainerCount(container); index++)
                    {
                        ImportSDK.CacheInfo* cacheInfo = Module1.GetCacheInfoAt(container, index);
                        // Modification and creation times are converted by FromNative. The entry
                        // count and size are narrowed to int by a cast.
                        cachedFiles.Add(new CachedFileInformation(StringConverter.FromNative(Module1.GetCacheInfoName(cacheInfo)),
                            FromNative(Module1.GetCacheInfoModified(cacheInfo)), FromNative(Module1.GetCacheInfoCreated(cacheInfo)),
                            (int)Module1.GetCacheInfoCount(cacheInfo), (int)Module1.GetCacheInfoSize(cacheInfo)));
                    }
                }
                finally
                {
                    Module1.ClearCacheInfoContainer(container);
                    Module1.delete(container);
                }
                return cachedFiles;
            }
        }

        private static unsafe DateTime FromNative(ImportCommon.SystemTime_s* time)
        {
            // Builds a DateTime of unspecified kind from the year-to-millisecond fields. Fields
            // out of range make the DateTime constructor throw ArgumentOutOfRangeException.
            return new DateTime(time->wYear, time->wMonth, time->wDay, time->wHour, time->wMinute, time->wSecond, time->wMilliseconds);
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Both branches release the native manager, so finalisation frees it just as Dispose
            // does.
            if (disposing)
            {
                ReleaseForeignObjectManager();
            }
            else
            {
                ReleaseForeignObjectManager();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Once the manager is released, the finalizer is suppressed so it won't run for this
            // object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
