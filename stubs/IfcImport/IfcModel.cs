// Stands in for the model store that the native model import engine fills from an IFC file.
using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.IfcImport
{
    public sealed class IfcModel
    {
        public string Schema { get; internal set; }
        /// <summary>Metres per length unit of the file; boxes are already given in metres.</summary>
        public double LengthUnit { get; internal set; } = 1.0;
        public List<IfcProduct> Products { get; } = new List<IfcProduct>();
        public List<IfcRelationship> Relationships { get; } = new List<IfcRelationship>();
        public List<IfcLayer> Layers { get; } = new List<IfcLayer>();
        public List<IfcLogEntry> Log { get; } = new List<IfcLogEntry>();
        public bool Failed { get; internal set; }
        public bool Cancelled { get; internal set; }
    }

    public sealed class IfcProduct
    {
        /// <summary>The entity's instance number in the file (#Id).</summary>
        public int Id { get; internal set; }
        public string GlobalId { get; internal set; }
        public Guid Guid { get { return IfcGuid.ToGuid(GlobalId); } }
        /// <summary>The entity name as written in the file, e.g. IFCWALLSTANDARDCASE.</summary>
        public string IfcClass { get; internal set; }
        public ReferenceObjectTypeIfc Type { get { return IfcClassMap.ToReferenceObjectType(IfcClass); } }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public string ObjectType { get; internal set; }
        /// <summary>Null when the file leaves it unset ($).</summary>
        public IfcOwnerHistory OwnerHistory { get; internal set; }
        public List<IfcPropertySet> PropertySets { get; } = new List<IfcPropertySet>();
        public List<IfcLayer> Layers { get; } = new List<IfcLayer>();
        /// <summary>World box in metres: of the extruded rectangles where present, else the placement origin; null without placement.</summary>
        public IfcBox Box { get; internal set; }
        public bool HasSolid { get; internal set; }
        /// <summary>Of an IfcGrid: its U, V and W axes, in that order.</summary>
        public List<IfcGridAxis> GridAxes { get; } = new List<IfcGridAxis>();
    }

    public sealed class IfcGridAxis
    {
        public string Tag { get; internal set; }
        public Ifc2X3GridAxisType Type { get; internal set; }
        /// <summary>World points in metres: the first and last point of the axis polyline.</summary>
        public double[] Start { get; internal set; }
        public double[] End { get; internal set; }
    }

    public sealed class IfcOwnerHistory
    {
        /// <summary>Identification of the owning IfcPerson and Name of the owning IfcOrganization.</summary>
        public string PersonId { get; internal set; }
        public string OrganizationName { get; internal set; }
        /// <summary>Name of the owning application's developer organization.</summary>
        public string ApplicationDeveloper { get; internal set; }
        public string Version { get; internal set; }
        public string ApplicationFullName { get; internal set; }
        public string ApplicationIdentifier { get; internal set; }
        /// <summary>IfcStateEnum and IfcChangeActionEnum names as written, e.g. READWRITE, ADDED; null when unset.</summary>
        public string State { get; internal set; }
        public string ChangeAction { get; internal set; }
        /// <summary>IfcTimeStamp: seconds since 1970-01-01 UTC.</summary>
        public long CreationDate { get; internal set; }
        public long? LastModifiedDate { get; internal set; }
    }

    public sealed class IfcPropertySet
    {
        public string GlobalId { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public List<IfcProperty> Properties { get; } = new List<IfcProperty>();
    }

    public sealed class IfcProperty
    {
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        /// <summary>string, double, long or bool; null when unset or unknown.</summary>
        public object Value { get; internal set; }
        /// <summary>The value's IFC type as written, e.g. IFCLENGTHMEASURE.</summary>
        public string ValueType { get; internal set; }
    }

    public sealed class IfcRelationship
    {
        public IfcProduct Parent { get; internal set; }
        public IfcProduct Child { get; internal set; }
        public HierarchyRelationshipType Type { get; internal set; }
    }

    public sealed class IfcLayer
    {
        public string Name { get; internal set; }
        public bool Visible { get; internal set; } = true;
        public List<IfcProduct> Products { get; } = new List<IfcProduct>();
    }

    public sealed class IfcLogEntry
    {
        /// <summary>"#id" of the entity concerned, or empty for the file as a whole.</summary>
        public string NativeId { get; internal set; }
        public ImportLogEntryLevel Level { get; internal set; }
        public ImportLogEntryType Type { get; internal set; }
        public string Message { get; internal set; }
        public override string ToString() { return string.Format("{0} {1} {2}: {3}", Level, Type, NativeId, Message); }
    }

    public sealed class IfcBox
    {
        public double MinX, MinY, MinZ, MaxX, MaxY, MaxZ;

        internal IfcBox(double[] pt) { MinX = MaxX = pt[0]; MinY = MaxY = pt[1]; MinZ = MaxZ = pt[2]; }

        internal void Add(double[] pt)
        {
            MinX = Math.Min(MinX, pt[0]); MinY = Math.Min(MinY, pt[1]); MinZ = Math.Min(MinZ, pt[2]);
            MaxX = Math.Max(MaxX, pt[0]); MaxY = Math.Max(MaxY, pt[1]); MaxZ = Math.Max(MaxZ, pt[2]);
        }

        public override string ToString() { return string.Format("({0} {1} {2})-({3} {4} {5})", MinX, MinY, MinZ, MaxX, MaxY, MaxZ); }
    }
}
