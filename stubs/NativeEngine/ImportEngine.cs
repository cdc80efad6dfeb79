// Stands in for the native ImportSDK import engine as Tekla.ModelSharingFoundation.Data.Interop calls
// it: the foreign object manager, its reference files, the import database of each file and the
// cursors over it. A file's contents are put into its ImportDatabase by Readers.Read.
// Cursors start before their first item; the call that tests a cursor (Is*/Has*) moves it to the next
// item, and Advance* releases it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImportCommon;
using NativeRuntime;

namespace ImportSDK
{
    /// <summary>
    /// What the engine read from one file. Object ids are unique among the files read; 0 is no object.
    /// Object bounds are in millimetres, mesh vertices in metres.
    /// </summary>
    public sealed class ImportDatabase
    {
        public readonly List<ImportedObject> Objects = new List<ImportedObject>();
        public readonly List<ImportedAttribute> Attributes = new List<ImportedAttribute>();
        public readonly List<ImportedRelation> Hierarchy = new List<ImportedRelation>();
        public readonly List<string> Layers = new List<string>();
        public readonly List<ImportedLogEntry> Log = new List<ImportedLogEntry>();
        public readonly List<ImportedDrawable> Drawables = new List<ImportedDrawable>();
    }

    public sealed class ImportedObject
    {
        public int Id;
        /// <summary>As Data.ReferenceObjectFormat; Class is the format's AttributeClass*_e value.</summary>
        public int Format, Class;
        public ExternalGUID.Type_t GuidType;
        public Guid Guid;
        public string CadmaticId;
        public double[] SpatialHash;
        /// <summary>Min x, y, z then max x, y, z.</summary>
        public double[] Bounds = new double[6];
    }

    /// <summary>
    /// A product, a property set or a grid axis of an object (a grid axis has its tag as Name).
    /// </summary>
    public sealed class ImportedAttribute
    {
        public int ObjectId;
        public AttributeType_t Type;
        public string Name, Description, ObjectType;
        public IFC2X3_GridAxisType_e AxisType;
        /// <summary>Of a grid axis: start x, y, z then end x, y, z in millimetres.</summary>
        public double[] Axis;
        public Guid Guid;
        public List<ImportedProperty> Properties = new List<ImportedProperty>();
        /// <summary>Of a product; null when it has none.</summary>
        public ImportedOwnerHistory OwnerHistory;
    }

    public sealed class ImportedOwnerHistory
    {
        public string PersonId, OrganizationName, Version, ApplicationFullName, ApplicationIdentifier;
        public IFC2X3_OwnerHistoryState_s State;
        public IFC2X3_OwnerHistoryChangeAction_s ChangeAction;
        public long CreationDate;
        public long? LastModifiedDate;
    }

    /// <summary>
    /// A single value (string, long, double, Logical_s or null), or a complex property when Properties is set.
    /// </summary>
    public sealed class ImportedProperty
    {
        public string Name, Description, UsageName;
        public object Value;
        public List<ImportedProperty> Properties;
    }

    public sealed class ImportedRelation
    {
        public int ParentId, ObjectId;
        public HierarchyRelationType_e Type;
    }

    public sealed class ImportedLogEntry
    {
        public int ObjectId;
        public string Source, Message;
        public LogCursor2.Level_t Level;
        public LogCursor2.Type_t Type;
    }

    public sealed class ImportedDrawable
    {
        public int ObjectId;
        public GeoType_t Type;
        public uint Color;
        public FaceSideBinding_s FaceSide;
        public string Layer;
        /// <summary>x, y, z per vertex; three vertex indices per triangle.</summary>
        public double[] Vertices = new double[0];
        public int[] Triangles = new int[0];
    }

    /// <summary>
    /// A loaded reference file.
    /// </summary>
    public sealed class ImportFile : NativeObject
    {
        public ImportFile(string path)
        {
            Path = path;
            Status = ProgressStatus_e.ePS_WAIT;
            Title = string.Empty;
            ModelInfo = string.Empty;
            WriteTime = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
        }

        public readonly string Path;
        public readonly DateTime WriteTime;
        public readonly ImportDatabase Database = new ImportDatabase();
        public volatile ProgressStatus_e Status;
        public string Title, ModelInfo;
        public double Percentage;

        /// <summary>
        /// Ends the load as failed, with the reason in the import log.
        /// </summary>
        public void Fail(LogCursor2.Level_t level, LogCursor2.Type_t type, string message)
        {
            Database.Log.Add(new ImportedLogEntry { Source = Path, Message = message, Level = level, Type = type });
            Status = ProgressStatus_e.ePS_FAILED;
        }
    }

    internal sealed class ManagerState : NativeObject
    {
        public string CacheDirectory = string.Empty;
        public bool Caching;
        public bool HandlersAdded;
        public readonly Dictionary<int, ImportFile> Files = new Dictionary<int, ImportFile>();
        public int LastId;
    }

    internal sealed class Cursor : NativeObject
    {
        private readonly IList items;
        private int index = -1;

        public Cursor(IList items)
        {
            this.items = items;
        }

        public object Current { get { return items[index]; } }

        public int Count() { return items.Count; }

        public object At(int i) { return items[i]; }

        public bool MoveNext()
        {
            return ++index < items.Count;
        }
    }

    public static unsafe class ImportEngine
    {
        private static ManagerState Manager(ForeignObjectManager* p) { return Heap.Get<ManagerState>(p); }
        private static ImportFile File(void* p) { return Heap.Get<ImportFile>(p); }
        private static Cursor Cursor(void* p) { return Heap.Get<Cursor>(p); }
        private static T Item<T>(void* cursor) where T : class { return (T)Cursor(cursor).Current; }
        private static T PartOf<T>(void* p) where T : class { return (T)Heap.Get<Part>(p).Value; }
        private static NativeObject Owner(void* p) { return Heap.Get<Part>(p).Owner; }
        private static string Text(void* p) { return p == null ? null : new string((char*)p); }

        #region Foreign object manager

        public static ForeignObjectManager* CloneForeignObjectManager(ForeignObjectManager* p0) { return (ForeignObjectManager*)Heap.Put(p0, new ManagerState()); }
        public static void CloseForeignObjectManager(ForeignObjectManager* p0) { Heap.Release(p0); }
        public static ControlBlock* GetForeignObjectManagerName(ForeignObjectManager* p0) { return (ControlBlock*)Manager(p0).Wide(Manager(p0).CacheDirectory); }
        public static void SetForeignObjectManagerName(ForeignObjectManager* p0, ControlBlock* p1) { Manager(p0).CacheDirectory = Text(p1); }
        public static bool IsForeignObjectManagerOpen(ForeignObjectManager* p0) { return Manager(p0).Caching; }
        public static void SetForeignObjectManagerEnabled(ForeignObjectManager* p0, bool p1) { Manager(p0).Caching = p1; }
        public static void SetForeignObjectManagerFlag(ForeignObjectManager* p0, bool p1) { Manager(p0).Caching = p1; }

        /// <summary>Adds the handlers registered on the machine: the engine's own reader.</summary>
        public static void FlushReferenceManager(ForeignObjectManager* p0) { Manager(p0).HandlersAdded = true; }

        /// <summary>Adds the handlers found at a location: the engine's own reader.</summary>
        public static void RemoveReferenceFile(ForeignObjectManager* p0, ControlBlock* p1) { Manager(p0).HandlersAdded = true; }

        public static void ResetReferenceManager(ForeignObjectManager* p0) { Manager(p0).HandlersAdded = false; }

        /// <summary>Deletes the cache of a file; nothing is cached, so nothing is deleted.</summary>
        public static bool SetReferenceFileFlag(ForeignObjectManager* p0, ControlBlock* p1, uint p2) { return false; }

        /// <summary>
        /// Loads the file under a new id. Without handlers, or when the reader fails, the file is
        /// failed with the reason in its import log.
        /// </summary>
        public static ReferenceFileID_e GetReferenceFileIdForName(ForeignObjectManager* p0, ControlBlock* p1)
        {
            ManagerState manager = Manager(p0);
            var file = new ImportFile(Text(p1));
            int id = ++manager.LastId;
            manager.Files[id] = file;
            if (!manager.HandlersAdded)
            {
                file.Fail(LogCursor2.Level_t.eLL_ERROR, LogCursor2.Type_t.eLT_BAD_STREAM_CLASS, "No import plug-ins are loaded");
                return (ReferenceFileID_e)id;
            }
            file.Status = ProgressStatus_e.ePS_LOADING;
            try
            {
                Readers.Read(file);
            }
            catch (Exception ex)
            {
                file.Fail(LogCursor2.Level_t.eLL_ERROR, LogCursor2.Type_t.eLT_INVALID_DATA, ex.Message);
            }
            return (ReferenceFileID_e)id;
        }

        /// <summary>Unloads the file.</summary>
        public static bool HasReferenceFileId(ForeignObjectManager* p0, ReferenceFileID_e p1) { return Manager(p0).Files.Remove((int)p1); }

        /// <summary>Cancels the loading of the file; false when it is no longer loading.</summary>
        public static bool HasReferenceFile(ForeignObjectManager* p0, ReferenceFileID_e p1)
        {
            ImportFile file;
            if (!Manager(p0).Files.TryGetValue((int)p1, out file) || (file.Status != ProgressStatus_e.ePS_LOADING && file.Status != ProgressStatus_e.ePS_WAIT))
                return false;
            file.Status = ProgressStatus_e.ePS_CANCELED;
            return true;
        }

        public static PluginInfoContainer* AddPluginInfoContainer(ForeignObjectManager* p0, PluginInfoContainer* p1)
        {
            var plugIns = new List<string[]>();
            if (Manager(p0).HandlersAdded)
                plugIns.Add(new[] { "IFC", typeof(ImportEngine).Assembly.GetName().Version.ToString(), typeof(ImportEngine).Assembly.Location });
            return (PluginInfoContainer*)Heap.Put(p1, new Cursor(plugIns));
        }

        public static uint GetPluginInfoCount(PluginInfoContainer* p0) { return (uint)Heap.Get<Cursor>(p0).Count(); }
        public static PluginInfo* GetPluginInfoAt(PluginInfoContainer* p0, uint p1) { Cursor c = Cursor(p0); return (PluginInfo*)c.Block(c.At((int)p1)); }
        public static ControlBlock* GetPluginName(PluginInfo* p0) { return (ControlBlock*)Owner(p0).Wide(PartOf<string[]>(p0)[0]); }
        public static ControlBlock* GetPluginVersion(PluginInfo* p0) { return (ControlBlock*)Owner(p0).Wide(PartOf<string[]>(p0)[1]); }
        public static ControlBlock* GetPluginPath(PluginInfo* p0) { return (ControlBlock*)Owner(p0).Wide(PartOf<string[]>(p0)[2]); }
        public static void ClearPluginInfoContainer(PluginInfoContainer* p0) { Heap.Release(p0); }

        /// <summary>Nothing is written to a cache, so the list of cached files is empty.</summary>
        public static CacheInfoContainer* AddCacheInfoContainer(ForeignObjectManager* p0, CacheInfoContainer* p1) { return (CacheInfoContainer*)Heap.Put(p1, new Cursor(new object[0])); }
        public static uint GetCacheInfoContainerCount(CacheInfoContainer* p0) { return (uint)Cursor(p0).Count(); }
        public static CacheInfo* GetCacheInfoAt(CacheInfoContainer* p0, uint p1) { Cursor c = Cursor(p0); return (CacheInfo*)c.Block(c.At((int)p1)); }
        public static ControlBlock* GetCacheInfoName(CacheInfo* p0) { throw new IndexOutOfRangeException(); }
        public static uint GetCacheInfoSize(CacheInfo* p0) { throw new IndexOutOfRangeException(); }
        public static uint GetCacheInfoCount(CacheInfo* p0) { throw new IndexOutOfRangeException(); }
        public static SystemTime_s* GetCacheInfoCreated(CacheInfo* p0) { throw new IndexOutOfRangeException(); }
        public static SystemTime_s* GetCacheInfoModified(CacheInfo* p0) { throw new IndexOutOfRangeException(); }
        public static void ClearCacheInfoContainer(CacheInfoContainer* p0) { Heap.Release(p0); }

        #endregion

        #region Reference files and import databases

        public static ReferenceFile* OpenReferenceFileById(ForeignObjectManager* p0, ReferenceFile* p1, ReferenceFileID_e p2) { return (ReferenceFile*)Heap.Put(p1, Manager(p0).Files[(int)p2]); }
        public static ForeignObjectImportDB* AttachReferenceFile(ForeignObjectManager* p0, ForeignObjectImportDB* p1, ReferenceFileID_e p2) { return (ForeignObjectImportDB*)Heap.Put(p1, Manager(p0).Files[(int)p2]); }
        public static void CloseReferenceFile(ReferenceFile* p0) { Heap.Release(p0); }
        public static void CloseImportDb(ForeignObjectImportDB* p0) { Heap.Release(p0); }
        public static NativeBlock* GetReferenceFilePath(ReferenceFile* p0) { return (NativeBlock*)File(p0).Wide(File(p0).Path); }
        public static NativeBlock* GetReferenceFileDescription(ReferenceFile* p0) { return (NativeBlock*)File(p0).Wide(File(p0).Title); }
        public static ControlBlock* GetReferenceFileOwner(ReferenceFile* p0) { return (ControlBlock*)File(p0).Wide(File(p0).ModelInfo); }
        public static double GetReferenceFileScale(ReferenceFile* p0) { return File(p0).Percentage; }
        public static ProgressStatus_e GetReferenceFileStatus(ReferenceFile* p0) { return File(p0).Status; }

        /// <summary>Loaded from a cache: never, nothing is cached.</summary>
        public static bool IsReferenceFileReadOnly(ReferenceFile* p0) { return false; }

        public static bool IsReferenceFileUpdated(ReferenceFile* p0)
        {
            ImportFile file = File(p0);
            return System.IO.File.Exists(file.Path) && System.IO.File.GetLastWriteTimeUtc(file.Path) != file.WriteTime;
        }

        /// <summary>The box around every object, zero when there is none.</summary>
        public static void GetReferenceFileTransform(ReferenceFile* pThis, double* p0, double* p1, double* p2, double* p3, double* p4, double* p5)
        {
            List<ImportedObject> objects = File(pThis).Database.Objects;
            Func<int, Func<IEnumerable<double>, double>, double> bound = (i, f) => objects.Count == 0 ? 0 : f(objects.Select(o => o.Bounds[i]));
            *p0 = bound(0, Enumerable.Min); *p1 = bound(1, Enumerable.Min); *p2 = bound(2, Enumerable.Min);
            *p3 = bound(3, Enumerable.Max); *p4 = bound(4, Enumerable.Max); *p5 = bound(5, Enumerable.Max);
        }

        public static ForeignObjectCursor* CreateForeignObjectCursor(ForeignObjectImportDB* p0, ForeignObjectCursor* p1) { return (ForeignObjectCursor*)Heap.Put(p1, new Cursor(File(p0).Database.Objects)); }
        public static HierarchyCursor* CreateHierarchyCursor(ForeignObjectImportDB* p0, HierarchyCursor* p1) { return (HierarchyCursor*)Heap.Put(p1, new Cursor(File(p0).Database.Hierarchy)); }
        public static LayerCursor* CreateLayerCursor(ForeignObjectImportDB* p0, LayerCursor* p1) { return (LayerCursor*)Heap.Put(p1, new Cursor(File(p0).Database.Layers)); }
        public static LogCursor2* CreateLogCursor(ForeignObjectImportDB* p0, LogCursor2* p1) { return (LogCursor2*)Heap.Put(p1, new Cursor(File(p0).Database.Log)); }
        public static AttributeCursor* CreateAttributeCursor(ForeignObjectImportDB* p0, AttributeCursor* p1) { return (AttributeCursor*)Heap.Put(p1, new Cursor(File(p0).Database.Attributes)); }
        public static DrawableCursor* CreateDrawableCursor(ForeignObjectImportDB* p0, DrawableCursor* p1) { return (DrawableCursor*)Heap.Put(p1, new Cursor(File(p0).Database.Drawables)); }

        #endregion

        #region Reference objects

        public static bool HasForeignObjectCursorNext(ForeignObjectCursor* p0) { return Cursor(p0).MoveNext(); }
        public static ForeignObjectID_e GetForeignObjectCursorId(ForeignObjectCursor* p0) { return (ForeignObjectID_e)Item<ImportedObject>(p0).Id; }

        public static void GetForeignObjectBounds(ForeignObjectCursor* p0, double* p1, double* p2, double* p3, double* p4, double* p5, double* p6)
        {
            double[] b = Item<ImportedObject>(p0).Bounds;
            *p1 = b[0]; *p2 = b[1]; *p3 = b[2]; *p4 = b[3]; *p5 = b[4]; *p6 = b[5];
        }

        public static ImportCommon.ReferenceObjectClass* GetForeignObjectReferenceClass(ForeignObjectCursor* p0)
        {
            ImportedObject o = Item<ImportedObject>(p0);
            return Cursor(p0).Keep(new ImportCommon.ReferenceObjectClass { Format = o.Format, Class = o.Class });
        }

        public static ExternalGUID* GetExternalGuid(ForeignObjectCursor* p0) { return (ExternalGUID*)Cursor(p0).Block(Item<ImportedObject>(p0)); }
        public static ExternalGUID.Type_t GetExternalGuidType(ExternalGUID* p0) { return PartOf<ImportedObject>(p0).GuidType; }
        public static ExternalGUID.TSGUID_t* GetExternalGuidTs(ExternalGUID* p0) { return Owner(p0).Keep(new ExternalGUID.TSGUID_t { Guid = PartOf<ImportedObject>(p0).Guid }); }
        public static sbyte* GetExternalGuidString(ExternalGUID* p0) { return Owner(p0).Narrow(PartOf<ImportedObject>(p0).CadmaticId); }
        public static double* GetExternalGuidData(ExternalGUID* p0) { return Owner(p0).Keep(PartOf<ImportedObject>(p0).SpatialHash); }

        #endregion

        #region Attributes and properties

        public static bool HasAttributeValue(AttributeCursor* p0) { return Cursor(p0).MoveNext(); }
        public static void AdvanceAttribute(AttributeCursor* p0) { Heap.Release(p0); }
        public static ForeignObjectID_e GetForeignObjectId(AttributeCursor* p0) { return (ForeignObjectID_e)Item<ImportedAttribute>(p0).ObjectId; }
        public static AttributeType_t GetAttributeType(AttributeCursor* p0) { return Item<ImportedAttribute>(p0).Type; }

        public static IFC2X3_Product_s* GetProduct(AttributeCursor* p0)
        {
            Cursor c = Cursor(p0);
            ImportedAttribute a = Item<ImportedAttribute>(p0);
            ImportedOwnerHistory h = a.OwnerHistory;
            return c.Keep(new IFC2X3_Product_s
            {
                Name = c.Wide(a.Name), Description = c.Wide(a.Description), ObjectType = c.Wide(a.ObjectType),
                OwnerHistory = h == null ? null : c.Keep(new IFC2X3_OwnerHistory_s
                {
                    PersonId = c.Wide(h.PersonId), OrganizationName = c.Wide(h.OrganizationName), Version = c.Wide(h.Version),
                    ApplicationFullName = c.Wide(h.ApplicationFullName), ApplicationIdentifier = c.Wide(h.ApplicationIdentifier), State = h.State,
                    ChangeAction = h.ChangeAction, CreationDate = h.CreationDate, LastModifiedDate = h.LastModifiedDate.HasValue ? c.Keep(h.LastModifiedDate.Value) : null,
                }),
            });
        }

        public static IFC2X3_PSet_Custom_s* GetCustomPropertySet(AttributeCursor* p0)
        {
            Cursor c = Cursor(p0);
            ImportedAttribute a = Item<ImportedAttribute>(p0);
            return c.Keep(new IFC2X3_PSet_Custom_s { Guid = a.Guid, Name = c.Wide(a.Name), Description = c.Wide(a.Description), Properties = (IFC2X3PropertySet*)c.Block(a.Properties) });
        }

        public static IFC2X3_GridAxis_s* GetGridAxis(AttributeCursor* p0)
        {
            Cursor c = Cursor(p0);
            ImportedAttribute a = Item<ImportedAttribute>(p0);
            return c.Keep(new IFC2X3_GridAxis_s { AxisTag = c.Wide(a.Name), AxisType = a.AxisType, Start = c.Keep(a.Axis.Take(3).ToArray()), End = c.Keep(a.Axis.Skip(3).ToArray()) });
        }

        public static uint GetPropertyCount(IFC2X3PropertySet* p0) { return (uint)PartOf<List<ImportedProperty>>(p0).Count; }
        public static IFC2X3Property* GetPropertyAt(IFC2X3PropertySet* p0, uint p1) { return (IFC2X3Property*)Owner(p0).Block(PartOf<List<ImportedProperty>>(p0)[(int)p1]); }
        public static IFC2X3Property.Type_t GetPropertyType(IFC2X3Property* p0) { return PartOf<ImportedProperty>(p0).Properties != null ? IFC2X3Property.Type_t.eType_COMPLEX : IFC2X3Property.Type_t.eType_SIMPLE; }
        public static char* GetPropertyName(IFC2X3Property* p0) { return Owner(p0).Wide(PartOf<ImportedProperty>(p0).Name); }
        public static char* GetPropertyDescription(IFC2X3Property* p0) { return Owner(p0).Wide(PartOf<ImportedProperty>(p0).Description); }
        public static IFC2X3PropertySingleValue* GetSingleValueProperty(IFC2X3Property* p0) { return (IFC2X3PropertySingleValue*)p0; }
        public static IFC2X3PropertyComplex* GetComplexProperty(IFC2X3Property* p0) { return (IFC2X3PropertyComplex*)p0; }
        public static char* GetComplexPropertyName(IFC2X3PropertyComplex* p0) { return Owner(p0).Wide(PartOf<ImportedProperty>(p0).UsageName); }
        public static IFC2X3PropertySet* GetComplexPropertySet(IFC2X3PropertyComplex* p0) { return (IFC2X3PropertySet*)Owner(p0).Block(PartOf<ImportedProperty>(p0).Properties); }
        public static bool IsSingleValueNull(IFC2X3PropertySingleValue* p0) { return PartOf<ImportedProperty>(p0).Value == null; }

        public static IFC2X3PropertySingleValue.ValueType_t GetSingleValueType(IFC2X3PropertySingleValue* p0)
        {
            object value = PartOf<ImportedProperty>(p0).Value;
            return value is long ? IFC2X3PropertySingleValue.ValueType_t.eVT_INTEGER
                : value is double ? IFC2X3PropertySingleValue.ValueType_t.eVT_REAL
                : value is IFC2X3PropertySingleValue.Logical_s ? IFC2X3PropertySingleValue.ValueType_t.eVT_LOGICAL
                : IFC2X3PropertySingleValue.ValueType_t.eVT_STRING;
        }

        public static char* GetStringValue(IFC2X3PropertySingleValue* p0) { return Owner(p0).Wide(Convert.ToString(PartOf<ImportedProperty>(p0).Value, System.Globalization.CultureInfo.InvariantCulture)); }
        public static long GetIntegerValue(IFC2X3PropertySingleValue* p0) { return (long)PartOf<ImportedProperty>(p0).Value; }
        public static double GetRealValue(IFC2X3PropertySingleValue* p0) { return (double)PartOf<ImportedProperty>(p0).Value; }
        public static IFC2X3PropertySingleValue.Logical_s GetLogicalValue(IFC2X3PropertySingleValue* p0) { return (IFC2X3PropertySingleValue.Logical_s)PartOf<ImportedProperty>(p0).Value; }

        #endregion

        #region Hierarchy, layers and import log

        public static bool IsHierarchyNodeValid(HierarchyCursor* p0) { return Cursor(p0).MoveNext(); }
        public static void AdvanceHierarchy(HierarchyCursor* p0) { Heap.Release(p0); }
        public static ForeignObjectID_e GetHierarchyParentId(HierarchyCursor* p0) { return (ForeignObjectID_e)Item<ImportedRelation>(p0).ParentId; }
        public static ForeignObjectID_e GetHierarchyObjectId(HierarchyCursor* p0) { return (ForeignObjectID_e)Item<ImportedRelation>(p0).ObjectId; }
        public static HierarchyRelationType_e GetHierarchyRelationType(HierarchyCursor* p0) { return Item<ImportedRelation>(p0).Type; }

        public static bool IsLayerVisible(LayerCursor* p0) { return Cursor(p0).MoveNext(); }
        public static void AdvanceLayer(LayerCursor* p0) { Heap.Release(p0); }
        public static char* GetLayerName(LayerCursor* p0) { return Cursor(p0).Wide(Item<string>(p0)); }

        public static bool IsLogEntryValid(LogCursor2* p0) { return Cursor(p0).MoveNext(); }
        public static void AdvanceLog(LogCursor2* p0) { Heap.Release(p0); }
        public static ForeignObjectID_e GetLogObjectId(LogCursor2* p0) { return (ForeignObjectID_e)Item<ImportedLogEntry>(p0).ObjectId; }
        public static sbyte* GetLogSource(LogCursor2* p0) { return Cursor(p0).Narrow(Item<ImportedLogEntry>(p0).Source); }
        public static sbyte* GetLogMessage(LogCursor2* p0) { return Cursor(p0).Narrow(Item<ImportedLogEntry>(p0).Message); }
        public static LogCursor2.Type_t GetLogType(LogCursor2* p0) { return Item<ImportedLogEntry>(p0).Type; }
        public static LogCursor2.Level_t GetLogLevel(LogCursor2* p0) { return Item<ImportedLogEntry>(p0).Level; }

        #endregion

        #region Drawables

        public static bool IsDrawableVisible(DrawableCursor* p0) { return Cursor(p0).MoveNext(); }
        public static void AdvanceDrawable(DrawableCursor* p0) { Heap.Release(p0); }
        public static ForeignObjectID_e GetDrawableId(DrawableCursor* p0) { return (ForeignObjectID_e)Item<ImportedDrawable>(p0).ObjectId; }
        public static GeoType_t GetDrawableGeoType(DrawableCursor* p0) { return Item<ImportedDrawable>(p0).Type; }
        public static uint GetDrawableColor(DrawableCursor* p0) { return Item<ImportedDrawable>(p0).Color; }
        public static FaceSideBinding_s GetDrawableFaceSide(DrawableCursor* p0) { return Item<ImportedDrawable>(p0).FaceSide; }
        public static char* GetDrawableLayerName(DrawableCursor* p0) { return Cursor(p0).Wide(Item<ImportedDrawable>(p0).Layer); }

        public static void GetDrawableMesh(DrawableCursor* p0, int* p1, double** p2, int* p3, int** p4)
        {
            ImportedDrawable d = Item<ImportedDrawable>(p0);
            *p1 = d.Vertices.Length / 3;
            *p2 = Cursor(p0).Keep(d.Vertices);
            *p3 = d.Triangles.Length / 3;
            *p4 = Cursor(p0).Keep(d.Triangles);
        }

        #endregion
    }
}
