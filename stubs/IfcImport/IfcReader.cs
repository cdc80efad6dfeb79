// Stands in for the IFC import plug-in of the native model import engine: reads an .ifc or .ifczip file into an IfcModel.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.IfcImport
{
    public static class IfcReader
    {
        /// <summary>
        /// Reads the file. progress gets 0..100; cancel is asked now and then and stops the read when it answers true.
        /// Errors never throw: they come back as log entries, with Failed set when nothing could be read.
        /// </summary>
        public static IfcModel Read(string path, Action<int> progress = null, Func<bool> cancel = null)
        {
            var model = new IfcModel();
            string text;
            try
            {
                text = Load(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return Fail(model, ImportLogEntryType.CriticalError, ex.Message);
            }
            if (text == null)
                return Fail(model, ImportLogEntryType.UnsupportedOperation, "format not supported: " + Path.GetExtension(path));
            return new Builder(model, progress, cancel).Run(text);
        }

        private static string Load(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".ifc":
                    return File.ReadAllText(path);
                case ".ifczip":
                    using (var zip = new ZipArchive(File.OpenRead(path)))
                    {
                        var entry = zip.Entries.FirstOrDefault(e => e.Name.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase));
                        if (entry == null) throw new InvalidDataException("no .ifc file in the archive");
                        using (var reader = new StreamReader(entry.Open()))
                            return reader.ReadToEnd();
                    }
                // The IFC standard also defines an XML form, ifcXML (.ifcxml). Here it reaches
                // this default like any other extension, so the read fails with an
                // unsupported-format entry.
                default:
                    return null;
            }
        }

        internal static IfcModel Fail(IfcModel model, ImportLogEntryType type, string message)
        {
            model.Failed = true;
            model.Log.Add(new IfcLogEntry { NativeId = "", Level = ImportLogEntryLevel.Error, Type = type, Message = message });
            return model;
        }

        private sealed class Builder
        {
            private static readonly double[] Identity = { 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0 };
            private readonly IfcModel m;
            private readonly Action<int> progress;
            private readonly Func<bool> cancel;
            private readonly Dictionary<int, StepEntity> ents = new Dictionary<int, StepEntity>();
            private readonly Dictionary<int, IfcProduct> products = new Dictionary<int, IfcProduct>();
            private readonly Dictionary<int, IfcProduct> shapeOwners = new Dictionary<int, IfcProduct>();
            private readonly Dictionary<int, IfcPropertySet> psets = new Dictionary<int, IfcPropertySet>();
            private readonly Dictionary<int, double[]> frames = new Dictionary<int, double[]>();
            private int percent = -1;

            public Builder(IfcModel model, Action<int> progress, Func<bool> cancel)
            {
                m = model; this.progress = progress; this.cancel = cancel;
            }

            public IfcModel Run(string text)
            {
                var parser = new StepParser(text);
                try
                {
                    if (!parser.ReadHeader()) return m;
                }
                catch (StepException ex)
                {
                    return Fail(m, ImportLogEntryType.ParserError, "not an IFC file: line " + parser.Line + ": " + ex.Message);
                }
                List<object> schema;
                parser.Header.TryGetValue("FILE_SCHEMA", out schema);
                m.Schema = schema != null && schema.Count > 0 ? (schema[0] as List<object>)?.FirstOrDefault() as string : null;
                if (m.Schema == null || !m.Schema.StartsWith("IFC", StringComparison.OrdinalIgnoreCase))
                    return Fail(m, ImportLogEntryType.UnsupportedOperation, "schema not supported: " + m.Schema);

                for (int n = 0; ; n++)
                {
                    if (n % 256 == 0 && Stopped((int)(80L * parser.Position / Math.Max(1, parser.Length)))) return m;
                    StepEntity e;
                    try
                    {
                        e = parser.Next();
                    }
                    catch (StepException ex)
                    {
                        var message = "line " + parser.Line + ": " + ex.Message;
                        if (!parser.Resync()) return Fail(m, ImportLogEntryType.ParserError, message);
                        Log("", ImportLogEntryLevel.Error, ImportLogEntryType.ParserError, message);
                        continue;
                    }
                    if (e == null) break;
                    ents[e.Id] = e;
                }

                var all = ents.Values.ToList();
                m.LengthUnit = LengthUnit(all.FirstOrDefault(e => e.Type == "IFCPROJECT"));
                foreach (var e in all.Where(IsProduct))
                    products[e.Id] = new IfcProduct { Id = e.Id, GlobalId = e[0] as string, IfcClass = e.Type, Name = e[2] as string, Description = e[3] as string, ObjectType = e[4] as string, OwnerHistory = OwnerHistory(Get(e[1])) };
                int done = 0;
                foreach (var p in products.Values)
                {
                    if (++done % 256 == 0 && Stopped(80 + 10 * done / products.Count)) return m;
                    Place(p, ents[p.Id]);
                }
                m.Products.AddRange(products.Values);
                done = 0;
                foreach (var e in all)
                {
                    if (++done % 256 == 0 && Stopped(90 + 10 * done / all.Count)) return m;
                    // Only these four relationship entities are read. Other IFC relationships,
                    // such as IfcRelNests, IfcRelVoidsElement or IfcRelAssignsToGroup, add nothing
                    // to the model.
                    switch (e.Type)
                    {
                        case "IFCRELAGGREGATES": Relate(e[4], e[5], false); break;
                        case "IFCRELCONTAINEDINSPATIALSTRUCTURE": Relate(e[5], e[4], true); break;
                        case "IFCRELDEFINESBYPROPERTIES": DefineProperties(e); break;
                        case "IFCPRESENTATIONLAYERASSIGNMENT":
                        case "IFCPRESENTATIONLAYERWITHSTYLE": AddLayer(e); break;
                    }
                }
                Stopped(100);
                return m;
            }

            private bool Stopped(int value)
            {
                if (progress != null && value != percent) progress(percent = value);
                if (cancel == null || !cancel()) return false;
                m.Products.Clear(); m.Relationships.Clear(); m.Layers.Clear();
                m.Cancelled = true;
                return true;
            }

            private void Log(string id, ImportLogEntryLevel level, ImportLogEntryType type, string message)
            {
                m.Log.Add(new IfcLogEntry { NativeId = id, Level = level, Type = type, Message = message });
            }

            private StepEntity Get(object o)
            {
                StepEntity e = null;
                var r = o as StepRef;
                return r != null && ents.TryGetValue(r.Id, out e) ? e : null;
            }

            private IEnumerable<StepEntity> GetAll(object list)
            {
                return (list as List<object> ?? new List<object> { list }).Select(Get).Where(e => e != null);
            }

            private static double Num(object o)
            {
                var t = o as StepTyped;
                if (t != null) return Num(t.Value);
                return o is double ? (double)o : o is long ? (long)o : 0;
            }

            // An object: IfcProject, or an entity with a GlobalId whose 6th and 7th attributes are a placement and a
            // product shape (either may be unset, both only when the class is a known product class).
            private bool IsProduct(StepEntity e)
            {
                if (e.Type == "IFCPROJECT") return e[0] is string;
                if (e.Args.Count < 7 || !(e[0] is string) || e.Type.StartsWith("IFCREL")) return false;
                StepEntity placement = Get(e[5]), shape = Get(e[6]);
                if (e[5] != null && (placement == null || !placement.Type.EndsWith("PLACEMENT"))) return false;
                if (e[6] != null && (shape == null || shape.Type != "IFCPRODUCTDEFINITIONSHAPE")) return false;
                ReferenceObjectTypeIfc type;
                return placement != null || shape != null || IfcClassMap.TryMap(e.Type, out type);
            }

            // IfcOwnerHistory: OwningUser (IfcPersonAndOrganization), OwningApplication, State, ChangeAction, LastModifiedDate,
            // LastModifyingUser, LastModifyingApplication, CreationDate.
            private IfcOwnerHistory OwnerHistory(StepEntity h)
            {
                if (h == null || h.Type != "IFCOWNERHISTORY") return null;
                StepEntity user = Get(h[0]), app = Get(h[1]);
                return new IfcOwnerHistory
                {
                    PersonId = Get(user?[0])?[0] as string, OrganizationName = Get(user?[1])?[1] as string,
                    ApplicationDeveloper = Get(app?[0])?[1] as string, Version = app?[1] as string, ApplicationFullName = app?[2] as string, ApplicationIdentifier = app?[3] as string,
                    State = (h[2] as StepEnum)?.Name, ChangeAction = (h[3] as StepEnum)?.Name,
                    LastModifiedDate = h[4] == null ? (long?)null : (long)Num(h[4]), CreationDate = (long)Num(h[7]),
                };
            }

            private double LengthUnit(StepEntity project)
            {
                var units = Get(project?[8]);
                foreach (var u in GetAll(units?[0]))
                {
                    var kind = u[1] as StepEnum;
                    if (kind != null && kind.Name == "LENGTHUNIT") return UnitScale(u, 0);
                }
                return 1.0;
            }

            private double UnitScale(StepEntity u, int depth)
            {
                if (u == null || depth > 8) return 1.0;
                if (u.Type == "IFCSIUNIT")
                {
                    switch ((u[2] as StepEnum)?.Name)
                    {
                        case "KILO": return 1e3;
                        case "HECTO": return 1e2;
                        case "DECA": return 1e1;
                        case "DECI": return 1e-1;
                        case "CENTI": return 1e-2;
                        case "MILLI": return 1e-3;
                        case "MICRO": return 1e-6;
                        // The IFC schema also defines the prefixes EXA, PETA, TERA, GIGA, MEGA,
                        // NANO, PICO, FEMTO and ATTO. Each of them falls to 1.0 here, so lengths
                        // in such units stay unscaled.
                        default: return 1.0;
                    }
                }
                var factor = Get(u[3]);
                return factor == null ? 1.0 : Num(factor[0]) * UnitScale(Get(factor[1]), depth + 1);
            }

            // World box from the placement chain and the extruded rectangles of the product's shape.
            private void Place(IfcProduct p, StepEntity e)
            {
                if (e.Type == "IFCPROJECT") return;
                var frame = e[5] == null ? Identity : Frame(e[5], 0);
                if (frame == null) Log("#" + e.Id, ImportLogEntryLevel.Warning, ImportLogEntryType.InvalidIfcPlacement, "placement not read");
                var shape = Get(e[6]);
                bool other = false;
                foreach (var rep in GetAll(shape?[2]))
                {
                    shapeOwners[rep.Id] = p;
                    foreach (var item in GetAll(rep[3]))
                    {
                        shapeOwners[item.Id] = p;
                        if (frame == null || !Solid(p, item, frame, 0)) other = true;
                    }
                }
                if (e[5] != null && frame != null && p.Box == null) p.Box = new IfcBox(Scaled(Apply(frame, 0, 0, 0)));
                if (e.Type == "IFCGRID" && frame != null) Grid(p, e, frame);
                if (other && !p.HasSolid)
                    Log("#" + e.Id, ImportLogEntryLevel.Info, ImportLogEntryType.UnsupportedIfcType, "no extruded rectangle read; box from placement");
            }

            private bool Solid(IfcProduct p, StepEntity item, double[] frame, int depth)
            {
                if ((item.Type == "IFCBOOLEANCLIPPINGRESULT" || item.Type == "IFCBOOLEANRESULT") && depth < 32)
                {
                    var first = Get(item[1]);
                    return first != null && Solid(p, first, frame, depth + 1);
                }
                var profile = Get(item[0]);
                // Only IfcExtrudedAreaSolid over the three rectangle profiles below is measured.
                // Other IFC items and profiles, such as IfcFacetedBrep, IfcMappedItem or
                // IfcCircleProfileDef, return false. For these, Place sizes the box from the
                // placement origin alone when the product has a placement.
                if (item.Type != "IFCEXTRUDEDAREASOLID" || profile == null) return false;
                if (profile.Type != "IFCRECTANGLEPROFILEDEF" && profile.Type != "IFCRECTANGLEHOLLOWPROFILEDEF" && profile.Type != "IFCROUNDEDRECTANGLEPROFILEDEF") return false;
                var world = Mul(frame, Axis(Get(item[1])));
                var plane = Axis(Get(profile[2]));
                var dir = Vector(Get(item[2]), 0, 0, 1);
                double depthOf = Num(item[3]), hx = Num(profile[3]) / 2, hy = Num(profile[4]) / 2;
                foreach (var sx in new[] { -hx, hx })
                    foreach (var sy in new[] { -hy, hy })
                        foreach (var d in new[] { 0, depthOf })
                        {
                            var q = Apply(plane, sx, sy, 0);
                            var w = Scaled(Apply(world, q[0] + dir[0] * d, q[1] + dir[1] * d, q[2] + dir[2] * d));
                            if (p.Box == null) p.Box = new IfcBox(w); else p.Box.Add(w);
                            p.HasSolid = true;
                        }
                return true;
            }

            // IfcGrid: UAxes, VAxes and WAxes (8th to 10th attributes), each IfcGridAxis (AxisTag, AxisCurve, SameSense)
            // over an IfcPolyline in the grid's placement; an axis over another curve is logged and left out.
            private void Grid(IfcProduct p, StepEntity grid, double[] frame)
            {
                var types = new[] { Ifc2X3GridAxisType.U, Ifc2X3GridAxisType.V, Ifc2X3GridAxisType.W };
                for (int i = 0; i < types.Length; i++)
                    foreach (var axis in GetAll(grid[7 + i]))
                    {
                        var curve = Get(axis[1]);
                        var points = curve != null && curve.Type == "IFCPOLYLINE" ? GetAll(curve[0]).ToList() : new List<StepEntity>();
                        if (points.Count < 2)
                        {
                            Log("#" + axis.Id, ImportLogEntryLevel.Warning, ImportLogEntryType.UnsupportedIfcType, "grid axis not read: no polyline");
                            continue;
                        }
                        var start = Vector(points[0], 0, 0, 0);
                        var end = Vector(points[points.Count - 1], 0, 0, 0);
                        p.GridAxes.Add(new IfcGridAxis
                        {
                            Tag = axis[0] as string, Type = types[i],
                            Start = Scaled(Apply(frame, start[0], start[1], start[2])), End = Scaled(Apply(frame, end[0], end[1], end[2])),
                        });
                    }
            }

            private double[] Scaled(double[] v) { return new[] { v[0] * m.LengthUnit, v[1] * m.LengthUnit, v[2] * m.LengthUnit }; }

            // The world frame of an IfcLocalPlacement: parent frame times the relative IfcAxis2Placement.
            private double[] Frame(object placementRef, int depth)
            {
                var e = Get(placementRef);
                // IFC also lets a product use an IfcGridPlacement. That placement passes
                // IsProduct, because its type ends in PLACEMENT, but it gives null here. Place
                // then logs it as not read, and the product gets neither a box nor grid axes.
                if (e == null || e.Type != "IFCLOCALPLACEMENT" || depth > 64) return null;
                double[] f;
                if (frames.TryGetValue(e.Id, out f)) return f;
                var parent = e[0] == null ? Identity : Frame(e[0], depth + 1);
                return frames[e.Id] = parent == null ? null : Mul(parent, Axis(Get(e[1])));
            }

            // Columns X, Y, Z and origin of an IfcAxis2Placement3D/2D; identity when unset.
            private double[] Axis(StepEntity a)
            {
                if (a == null) return Identity;
                var o = Vector(Get(a[0]), 0, 0, 0);
                bool flat = a.Type == "IFCAXIS2PLACEMENT2D";
                var z = flat ? new double[] { 0, 0, 1 } : Vector(Get(a[1]), 0, 0, 1);
                var x = Vector(Get(flat ? a[1] : a[2]), 1, 0, 0);
                double dot = x[0] * z[0] + x[1] * z[1] + x[2] * z[2];
                x = Unit(new[] { x[0] - dot * z[0], x[1] - dot * z[1], x[2] - dot * z[2] }) ?? Unit(Math.Abs(z[0]) < 0.9 ? new double[] { 1 - z[0] * z[0], -z[0] * z[1], -z[0] * z[2] } : new double[] { -z[1] * z[0], 1 - z[1] * z[1], -z[1] * z[2] });
                var y = new[] { z[1] * x[2] - z[2] * x[1], z[2] * x[0] - z[0] * x[2], z[0] * x[1] - z[1] * x[0] };
                return new[] { x[0], x[1], x[2], y[0], y[1], y[2], z[0], z[1], z[2], o[0], o[1], o[2] };
            }

            // Coordinates of an IfcCartesianPoint, or the unit vector of an IfcDirection; the default when unset.
            private static double[] Vector(StepEntity e, double dx, double dy, double dz)
            {
                var c = e?[0] as List<object>;
                if (c == null) return new[] { dx, dy, dz };
                var v = new[] { Num(c.ElementAtOrDefault(0)), Num(c.ElementAtOrDefault(1)), Num(c.ElementAtOrDefault(2)) };
                return e.Type == "IFCDIRECTION" ? Unit(v) ?? new[] { dx, dy, dz } : v;
            }

            private static double[] Unit(double[] v)
            {
                double l = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
                return l < 1e-12 ? null : new[] { v[0] / l, v[1] / l, v[2] / l };
            }

            private static double[] Apply(double[] f, double x, double y, double z)
            {
                return new[] { f[9] + f[0] * x + f[3] * y + f[6] * z, f[10] + f[1] * x + f[4] * y + f[7] * z, f[11] + f[2] * x + f[5] * y + f[8] * z };
            }

            private static double[] Mul(double[] a, double[] b)
            {
                var r = new double[12];
                for (int c = 0; c < 4; c++)
                {
                    var v = Apply(a, b[3 * c], b[3 * c + 1], b[3 * c + 2]);
                    for (int k = 0; k < 3; k++) r[3 * c + k] = c < 3 ? v[k] - a[9 + k] : v[k];
                }
                return r;
            }

            private void Relate(object parentRef, object childRefs, bool contained)
            {
                IfcProduct parent;
                var parentEntity = Get(parentRef);
                if (parentEntity == null || !products.TryGetValue(parentEntity.Id, out parent)) return;
                var spatial = new[] { ReferenceObjectTypeIfc.Project, ReferenceObjectTypeIfc.Site, ReferenceObjectTypeIfc.Building, ReferenceObjectTypeIfc.BuildingStorey, ReferenceObjectTypeIfc.Space };
                var type = contained ? HierarchyRelationshipType.IfcSpatialContainment
                    : spatial.Contains(parent.Type) ? HierarchyRelationshipType.IfcSpatialHierarchy : HierarchyRelationshipType.IfcElementAssembly;
                foreach (var c in GetAll(childRefs))
                {
                    IfcProduct child;
                    if (products.TryGetValue(c.Id, out child))
                        m.Relationships.Add(new IfcRelationship { Parent = parent, Child = child, Type = type });
                }
            }

            private void DefineProperties(StepEntity rel)
            {
                // Only IfcPropertySet definitions are taken. IfcElementQuantity and any other
                // property definition linked by the same relationship are left out.
                foreach (var def in GetAll(rel[5]).Where(d => d.Type == "IFCPROPERTYSET"))
                {
                    IfcPropertySet set;
                    if (!psets.TryGetValue(def.Id, out set))
                    {
                        psets[def.Id] = set = new IfcPropertySet { GlobalId = def[0] as string, Name = def[2] as string, Description = def[3] as string };
                        // Of the IFC property kinds, only single values are kept.
                        // IfcPropertyEnumeratedValue, IfcPropertyBoundedValue,
                        // IfcPropertyListValue and IfcPropertyTableValue are skipped, and an
                        // enumerated or list single value keeps its ValueType with a null Value.
                        foreach (var prop in GetAll(def[4]).Where(x => x.Type == "IFCPROPERTYSINGLEVALUE"))
                        {
                            var typed = prop[2] as StepTyped;
                            var value = typed?.Value;
                            set.Properties.Add(new IfcProperty
                            {
                                Name = prop[0] as string, Description = prop[1] as string, ValueType = typed?.Type,
                                Value = value is StepEnum || value is List<object> ? null : value,
                            });
                        }
                    }
                    IfcProduct p;
                    foreach (var o in GetAll(rel[4]))
                        if (products.TryGetValue(o.Id, out p)) p.PropertySets.Add(set);
                }
            }

            private void AddLayer(StepEntity e)
            {
                var layer = new IfcLayer { Name = e[0] as string, Visible = !(e.Type == "IFCPRESENTATIONLAYERWITHSTYLE" && false.Equals(e[4])) };
                IfcProduct p;
                foreach (var item in GetAll(e[2]))
                    if (shapeOwners.TryGetValue(item.Id, out p) && !layer.Products.Contains(p))
                    {
                        layer.Products.Add(p);
                        p.Layers.Add(layer);
                    }
                m.Layers.Add(layer);
            }
        }
    }
}
