using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Loaded reference model.
  /// </summary>
  public sealed class ReferenceFile : IDisposable
  {
    /// <summary>
    /// Used internally for testing purpose only. To be removed.
    /// </summary>
    public Interop.ReferenceFile InteropReferenceFile { get; private set; }

    /// <summary>
    /// All seven views share the one interop file created in the constructor. They become unusable
    /// together once Dispose releases that file.
    /// </summary>
    private readonly AttributeCollection attributeCollection;
    private readonly HierarchyRelationshipCollection hierarchyRelationshipCollection;
    private readonly LayerCollection layerCollection;
    private readonly DrawableTriMeshCollection drawableTriMeshCollection;
    private readonly ReferenceObjectLayerCollection referenceObjectLayerCollection;
    private readonly ImportLogEntryCollection importLogEntryCollection;
    private readonly DrawableInformationCollection drawableInformationCollection;

    internal ReferenceFile(Interop.InteropForeignObjectManager foreignObjectManager, int referenceFileId)
    {
      // The interop file must exist before the collections are built, because each collection
      // captures this same instance.
      InteropReferenceFile                = new Interop.ReferenceFile(foreignObjectManager, referenceFileId);
      attributeCollection                 = new AttributeCollection(InteropReferenceFile);
      hierarchyRelationshipCollection     = new HierarchyRelationshipCollection(InteropReferenceFile);
      layerCollection                     = new LayerCollection(InteropReferenceFile);
      drawableTriMeshCollection           = new DrawableTriMeshCollection(InteropReferenceFile);
      referenceObjectLayerCollection      = new ReferenceObjectLayerCollection(InteropReferenceFile);
      importLogEntryCollection            = new ImportLogEntryCollection(InteropReferenceFile);
      drawableInformationCollection       = new DrawableInformationCollection(InteropReferenceFile);
    }

    /// <summary>
    /// Reference file name with complete path.
    /// </summary>
    public string FileName { 
      get
      {
        return InteropReferenceFile.FileName;
      }
    }
    
    /// <summary>
    /// Information whether the file was loaded from cache. If not true then the file is loaded from the original format.
    /// </summary>
    public bool IsFromCache { 
      get
      {
        return InteropReferenceFile.IsFromCache;
      }
    }

    /// <summary>
    /// Set when the source original fle is updated.
    /// </summary>
    public bool FileUpdatedOnDisk { 
      get
      {
        return InteropReferenceFile.FileUpdatedOnDisk;
      }
    }

    /// <summary>
    /// Processing status of the relevant file operation.
    /// </summary>
    public ProgressStatus ProgressStatus { 
      get
      {
        // Failed is the fallback. A status that has no case below is reported as Failed rather
        // than throwing.
        ProgressStatus progressStatus =  ProgressStatus.Failed;
        switch(InteropReferenceFile.ProgressStatus)
        {
          case ProgressStatus.Caching:
            progressStatus = ProgressStatus.Caching;
            break;
          case ProgressStatus.Canceled:
            progressStatus = ProgressStatus.Canceled;
            break;
          case ProgressStatus.Failed:
            progressStatus = ProgressStatus.Failed;
            break;
          case ProgressStatus.Loaded:
            progressStatus = ProgressStatus.Loaded;
            break;
          case ProgressStatus.Loading:
            progressStatus = ProgressStatus.Loading;
            break;
          case ProgressStatus.Wait:
            progressStatus = ProgressStatus.Wait;
            break;
        }
        
        return progressStatus;
      }
    }

    /// <summary>
    /// Information about the operation. Used to display the current stage of an operation, if that operation is
    /// relatively long (like building the hierarchy).
    /// </summary>
    public string ProgressTitle { 
      get
      {
        return InteropReferenceFile.ProgressTitle;
      }
    }

    /// <summary>
    /// Numeric value between 0 and 100.
    /// </summary>
    public double ProgressPercentage { 
      get
      {
        return InteropReferenceFile.ProgressPercentage;
      }
    }

    /// <summary>
    /// Custom model info. In usual cases this should be empty. However give a user a possibility to provide some
    /// custom file information if wished.
    /// </summary>
    public string ModelInfo { 
      get
      {
        return InteropReferenceFile.ModelInfo;
      }
    }

    /// <summary>
    /// The rectangular cuboid located on the center of XY axes, parallel to the coordinate axes. It is the smallest
    /// bounding box in which the model fits in.
    /// </summary>
    public AxisAlignedBox3 BoundingBox { 
      get
      {
        return InteropReferenceFile.BoundingBox;
      }
    }

    /// <summary>
    /// Collection to access all the objects streamed to the cache.
    /// </summary>
    public IEnumerable<ReferenceObject> ReferenceObjectCollection { 
      get
      {
        // Only the keys of the interop map are exposed. The mapped ids stay reachable through the
        // mapping methods below.
        return InteropReferenceFile.ReferenceObjects.Keys;
      }
    }
    
    /// <summary>
    /// Collection to access all the attributes  streamed to the cache.
    /// </summary>
    public IEnumerable<ReferenceObjectAttributeEntry> AttributeCollection { 
      get
      {
        return this.attributeCollection;
      }
    }

    /// <summary>
    /// Collection to access all the parent child relations what were streamed to the cache. 
    /// </summary>
    public IEnumerable<ReferenceObjectHierarchyRelationship> HierarchyRelationshipCollection {
      get
      {
        return this.hierarchyRelationshipCollection;
      }
    }

    /// <summary>
    /// Collection to access all the drawable triangle meshes streamed to the cache.
    /// </summary>
    [Obsolete("Use internally for testing purpose only. To be removed.")]
    public IEnumerable<Interop.DrawableTriMesh> DrawableTriMeshCollection
    {
      get
      {
        return this.drawableTriMeshCollection;
      }
    }

    /// <summary>
    /// Collection to access all the layer names streamed to the cache.
    /// </summary>
    public IEnumerable<KeyValuePair<ReferenceObject, string>> ReferenceObjectLayerCollection { 
      get
      {
        return this.referenceObjectLayerCollection;
      }
    }

    /// <summary>
    /// Collection to access all the drawable information streamed to the cache.
    /// </summary>
    public IEnumerable<DrawableInformation> DrawableInformationCollection { 
      get
      {
        return this.drawableInformationCollection;
      }
    }

    /// <summary>
    /// Collection to store layers names.
    /// </summary>
    public IEnumerable<string> LayerCollection { 
      get
      {
        return this.layerCollection;
      }
    }

    /// <summary>
    /// Collection of ImportLogEntry.
    /// </summary>
    public IEnumerable<ImportLogEntry> ImportLogEntryCollection {
      get {
        return importLogEntryCollection;
      }
    }

    /// <summary>
    /// Cancel the loading of the reference model in case it is still in process, else does nothing.
    /// </summary>
    /// <returns>If file is successfully canceled then true else false. However it is not guaranteed that processing
    /// stops immediately but when it is possible and feasible.
    ///</returns>
    public bool CancelLoading()
    {
      // A true result does not mean work has stopped. Poll ProgressStatus for Canceled.
      return InteropReferenceFile.CancelLoading();
    }

    /// <summary>
    /// Releases the underlying reference file.
    /// </summary>
    public void Dispose() 
    {
      // Releases only the interop file. The manager still tracks this object until
      // UnloadReferenceFile or its own Dispose removes it.
      InteropReferenceFile.Dispose();
      // There is no finalizer here, so this call only keeps the standard dispose pattern.
      GC.SuppressFinalize(this);
    }


    /*
     * ----------------------------
     * Mapping methods
     * ----------------------------
     */

    /// <summary>
    /// Provides mappings between managed ReferenceObject and unmanaged Interopt.ReferenceObjectId. Calls internally
    /// GetReferenceObjects(1). Throws exception if id is not found.
    /// </summary>
    /// <param name="referenceObjectId">Class ReferenceObjectId</param>
    /// <returns>Class ReferenceObject</returns>
    public ReferenceObject GetReferenceObjectById(ReferenceObjectId referenceObjectId)
    {
      // Delegates to the interop lookup. An unknown id throws, so use the Try form when the id may
      // be absent.
      return InteropReferenceFile.GetReferenceObjectById(referenceObjectId);
    }

    /// <summary>
    /// Provides mappings between managed ReferenceObejct and unmanaged Interopt.ReferenceObjectId. Calls
    /// GetReferenceObjectIds(1). If reference object does not 'know' its id, returns empty reference object id. 
    /// </summary>
    /// <param name="referenceObject">Class ReferenceObject</param>
    /// <returns>ReferenceObjectId</returns>
    public ReferenceObjectId GetReferenceObjectId(ReferenceObject referenceObject)
    {
      // An object without a known id gives ReferenceObjectId.Invalid, not an exception.
      return InteropReferenceFile.GetReferenceObjectId(referenceObject);
    }

    /// <summary>
    /// Provides mappings between managed ReferenceObjects and unmanaged Interopt.ReferenceObjectIds. Calls
    /// GetReferenceObjectById(n) on each element.
    /// </summary>
    /// <param name="referenceObjects">Collection of Class ReferenceObject</param>
    /// <returns>collection of Class ReferenceObject</returns>
    public IEnumerable<ReferenceObjectId> GetReferenceObjectIds(IEnumerable<ReferenceObject> referenceObjects)
    {
      return InteropReferenceFile.GetReferenceObjectIds(referenceObjects);
    }

    /// <summary>
    /// Provides mappings between managed ReferenceObjects and unmanaged Interopt.ReferenceObjectIds. Calls
    /// GetReferenceObjectId(n) on each element.
    /// </summary>
    /// <param name="referenceObjectIds">Collection of Class oReferenceObjectId</param>
    /// <returns>collection of Class ReferenceObject</returns>
    public IEnumerable<ReferenceObject> GetReferenceObjects(IEnumerable<ReferenceObjectId> referenceObjectIds)
    {
      return InteropReferenceFile.GetReferenceObjects(referenceObjectIds);
    }

    /// <summary>
    /// Provides mappings between managed ReferenceObejct and unmanaged Interopt.ReferenceObjectId. Calls
    /// GetReferenceObjectIds(1).
    /// </summary>
    /// <param name="referenceObject">Class ReferenceObject</param>
    /// <param name="referenceObjectId">Out parameter. Class ReferenceObjectId</param>
    /// <returns>Bool</returns>
    public bool TryGetReferenceObjectId(ReferenceObject referenceObject, out ReferenceObjectId referenceObjectId)
    {
      // Invalid is the sentinel for "not found"; no object of a file has the Invalid id.
      referenceObjectId = InteropReferenceFile.TryGetReferenceObjectId(referenceObject);
      // The out parameter is assigned even on failure, where it holds Invalid.
      return (referenceObjectId == ReferenceObjectId.Invalid ? false : true);
    }
  }
}
