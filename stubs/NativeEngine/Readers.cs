// Stands in for the import plug-ins of the native engine: the one place where a file's contents are read
// into its ImportDatabase. An IFC file is read by Tekla.IfcImport; any other file, or one that is not there
// or cannot be read, fails with an entry in the import log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImportCommon;
using Tekla.IfcImport;
using Tekla.ModelSharingFoundation.Data;

namespace ImportSDK
{
    public static class Readers
    {
        /// <summary>
        /// The file extensions the engine's reader takes.
        /// </summary>
        public static readonly string[] Extensions = { ".ifc", ".ifczip" };

        // Object ids go on from the files read before, so no two loaded files share one; a file's ids are consecutive.
        private static int lastId;

        /// <summary>
        /// Reads the file and sets its status to loaded, or fails it with the reason in the import log.
        /// </summary>
        public static void Read(ImportFile file)
        {
            string extension = (Path.GetExtension(file.Path) ?? string.Empty).ToLowerInvariant();
            if (!Extensions.Contains(extension))
            {
                file.Fail(LogCursor2.Level_t.eLL_UNSUPPORTED, LogCursor2.Type_t.eLT_BAD_STREAM_CLASS, "Format not supported: " + extension);
                return;
            }
            if (!File.Exists(file.Path))
            {
                file.Fail(LogCursor2.Level_t.eLL_ERROR, LogCursor2.Type_t.eLT_INVALID_DATA, "File not found");
                return;
            }
            IfcModel model = IfcReader.Read(file.Path, p => file.Percentage = p, () => file.Status == ProgressStatus_e.ePS_CANCELED);
            ImportDatabase db = file.Database;
            int firstId = System.Threading.Interlocked.Add(ref lastId, model.Products.Count) - model.Products.Count;
            var ids = new Dictionary<IfcProduct, int>();
            foreach (IfcProduct p in model.Products)
            {
                AttributeClassIFC_e type;
                if (!Enum.TryParse(p.IfcClass, true, out type) && !Enum.TryParse("IFC" + p.Type, true, out type))
                    type = AttributeClassIFC_e.IFCUNKNOWN;
                var o = new ImportedObject { Id = firstId + db.Objects.Count + 1, Format = (int)ReferenceObjectFormat.Ifc, Class = (int)type, GuidType = ExternalGUID.Type_t.eGUID_TS, Guid = p.Guid };
                if (p.Box != null)
                    o.Bounds = new[] { p.Box.MinX, p.Box.MinY, p.Box.MinZ, p.Box.MaxX, p.Box.MaxY, p.Box.MaxZ }.Select(v => v * 1000).ToArray();
                db.Objects.Add(o);
                ids[p] = o.Id;
                // A grid's axes come before its product: a grid takes the name of its last attribute.
                foreach (IfcGridAxis axis in p.GridAxes)
                    db.Attributes.Add(new ImportedAttribute
                    {
                        ObjectId = o.Id, Type = AttributeType_t.eAT_GRID_AXIS, Name = axis.Tag,
                        AxisType = axis.Type == Ifc2X3GridAxisType.U ? IFC2X3_GridAxisType_e.eAXIS_CURVE_IN : axis.Type == Ifc2X3GridAxisType.V ? IFC2X3_GridAxisType_e.eAXIS_CURVE_OUT : IFC2X3_GridAxisType_e.eAXIS_CURVE_SECONDARY,
                        Axis = axis.Start.Concat(axis.End).Select(v => v * 1000).ToArray(),
                    });
                db.Attributes.Add(new ImportedAttribute { ObjectId = o.Id, Type = AttributeType_t.eAT_PRODUCT, Name = p.Name, Description = p.Description, ObjectType = p.ObjectType, OwnerHistory = ToNative(p.OwnerHistory) });
                foreach (IfcPropertySet set in p.PropertySets)
                    db.Attributes.Add(new ImportedAttribute
                    {
                        ObjectId = o.Id, Type = AttributeType_t.eAT_PSET_CUSTOM, Guid = IfcGuid.ToGuid(set.GlobalId), Name = set.Name, Description = set.Description,
                        Properties = set.Properties.Select(x => new ImportedProperty { Name = x.Name, Description = x.Description,
                            Value = x.Value is bool ? ((bool)x.Value ? IFC2X3PropertySingleValue.Logical_s.eLOGICAL_TRUE : IFC2X3PropertySingleValue.Logical_s.eLOGICAL_FALSE) : x.Value }).ToList(),
                    });
            }
            foreach (IfcRelationship r in model.Relationships)
                db.Hierarchy.Add(new ImportedRelation { ParentId = ids[r.Parent], ObjectId = ids[r.Child], Type = ToNative(r.Type) });
            foreach (IfcLayer layer in model.Layers)
            {
                db.Layers.Add(layer.Name);
                db.Drawables.AddRange(layer.Products.Select(p => new ImportedDrawable { ObjectId = ids[p], Layer = layer.Name }));
            }
            var byEntity = model.Products.ToDictionary(p => "#" + p.Id, p => ids[p]);
            foreach (IfcLogEntry e in model.Log)
            {
                int id;
                byEntity.TryGetValue(e.NativeId, out id);
                db.Log.Add(new ImportedLogEntry
                {
                    ObjectId = id, Source = file.Path, Message = (e.NativeId + " " + e.Message).Trim(),
                    Level = e.Level == ImportLogEntryLevel.Error ? LogCursor2.Level_t.eLL_ERROR : e.Level == ImportLogEntryLevel.Warning ? LogCursor2.Level_t.eLL_WARNING : LogCursor2.Level_t.eLL_INFO,
                    Type = e.Type == ImportLogEntryType.UnsupportedOperation ? LogCursor2.Type_t.eLT_BAD_STREAM_CLASS
                        : e.Type == ImportLogEntryType.InvalidIfcPlacement ? LogCursor2.Type_t.eLT_INVALID_LOCATION : LogCursor2.Type_t.eLT_INVALID_DATA,
                });
            }
            file.Percentage = 100;
            file.Status = model.Failed ? ProgressStatus_e.ePS_FAILED : model.Cancelled ? ProgressStatus_e.ePS_CANCELED : ProgressStatus_e.ePS_LOADED;
        }

        // The engine's states have no slot for the IfcStateEnum values, so a set State has no counterpart; an unset one is NONE.
        // NOCHANGE is NONE; MODIFIEDADDED, MODIFIEDDELETED and NOTDEFINED have no counterpart.
        private static ImportedOwnerHistory ToNative(IfcOwnerHistory h)
        {
            return h == null ? null : new ImportedOwnerHistory
            {
                PersonId = h.PersonId, OrganizationName = h.OrganizationName, Version = h.Version, ApplicationFullName = h.ApplicationFullName,
                ApplicationIdentifier = h.ApplicationIdentifier, CreationDate = h.CreationDate, LastModifiedDate = h.LastModifiedDate,
                State = h.State == null ? IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_NONE : (IFC2X3_OwnerHistoryState_s)(-1),
                ChangeAction = ToNative("eOWNER_HISTORY_CHANGE_ACTION_" + (h.ChangeAction == "NOCHANGE" ? "NONE" : h.ChangeAction)),
            };
        }

        private static IFC2X3_OwnerHistoryChangeAction_s ToNative(string name)
        {
            IFC2X3_OwnerHistoryChangeAction_s action;
            return Enum.TryParse(name, out action) ? action : (IFC2X3_OwnerHistoryChangeAction_s)(-1);
        }

        private static HierarchyRelationType_e ToNative(HierarchyRelationshipType type)
        {
            return type == HierarchyRelationshipType.IfcSpatialContainment ? HierarchyRelationType_e.eHRT_IfcSpatialContainment
                : type == HierarchyRelationshipType.IfcSpatialHierarchy ? HierarchyRelationType_e.eHRT_IfcSpatialHierarchy : HierarchyRelationType_e.eHRT_IfcElementAssembly;
        }
    }
}
