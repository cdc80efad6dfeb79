/*
 * Wraps one reference object of a loaded Model as a selectable, colorable part. Structural data
 * such as children, assembly, attribute sets and presentation layers is read on each access from
 * lookup maps on the Model, keyed by the reference object. The display name is derived once,
 * lazily, from attributes, type and the model file's path. UI state (sort key, counts, colors,
 * visibility, selection, highlight) is held locally, and each setter raises PropertyChanged only
 * when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using call = Tekla.Reviewer.Primitives.Require;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer
{
    public sealed class ModelPart : INotifyPropertyChanged
    {
        public ModelPart(Model model, ReferenceObject referenceObject, string identifier, int index)
        {
            // Index is not validated; it only serves as a suffix in derived names.
            call.ArgumentNotNull(model, "model");
            call.ArgumentNotNull(referenceObject, "referenceObject");
            call.ArgumentNotNull(identifier, "identifier");
            
            this.Model = model;
            this.ReferenceObject = referenceObject;
            // Computed once here, so later changes to the model's assembly map do not update
            // HasChildren.
            this.HasChildren = this.Model.AssembliesToReferenceObjects[referenceObject].Any();
            this.Identifier = identifier;
            this.Index = index;

            // Not thread-safe (isThreadSafe false), so the first read of Name should come from one
            // thread; the result is cached even if attributes change later.
            this.name = new Lazy<string>(this.GetName, false);
        }

        private string GetName()
        {
            // Deferred query: it is re-enumerated by each Any and FirstOrDefault below, and the
            // first matching "name" attribute, in any letter case, wins.
            var name = this.Attributes.Where(attribute => attribute.Name.Equals("name", StringComparison.InvariantCultureIgnoreCase)).
               Select(attribute => attribute.Value.ToString());

            // Entries are lowercase with a leading dot because they are compared with
            // Path.GetExtension output after ToLower.
            var simpleFileFormats = new string[] { ".skp", ".stp", ".step", ".iges", ".igs" };
            //If name is now found, check for products name if this is from TS model
            if (!name.Any() && Type.Equals("DiscreteAccessory") && this.Model.ModelFile.AuthoredWith.Contains("Tekla Structures"))
            {
                // Fallback only for Tekla Structures DiscreteAccessory objects that have no "name"
                // attribute.
                name = this.Attributes.Where(attribute => attribute.Name.Equals("product name", StringComparison.InvariantCultureIgnoreCase)).
                   Select(attribute => attribute.Value.ToString());
            }
            // Type is empty when the reference object has no class. In that case the name comes
            // from the file path: "tower.STP" gives "tower", while "bridge.ifc" at Index 7 gives
            // "bridge-7".
            if (!name.Any() && Type.Equals(string.Empty))
            {
                var extension = Path.GetExtension(this.Model.ModelFile.OriginalLocation);
                //Is file format, return name of the file
                if (extension!= null && simpleFileFormats.Contains(extension.ToLower()))
                    return Path.GetFileNameWithoutExtension(this.Model.ModelFile.OriginalLocation);
                else
                    return Path.GetFileNameWithoutExtension(this.Model.ModelFile.OriginalLocation) + "-" + this.Index;
            }
            // With no name attribute and a non-empty Type, the type text itself becomes the name.
            return name.FirstOrDefault() ?? this.Type;
        }

        public Model Model { get; private set; }
        public ReferenceObject ReferenceObject { get; private set; }

        /// <summary>
        /// Gets the reference object of the assembly to which this part belongs. An assembly can be for file imports or system groups, but not .NET.
        /// </summary>
        public ReferenceObject Assembly
        {
            get
            {
                // Takes the first assembly listed for this object; FirstOrDefault yields null when
                // the lookup sequence is empty.
                var assembly = this.Model.ReferenceObjectsToAssemblies[this.ReferenceObject];
                return assembly.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the reference objects of this part and its children.
        /// </summary>
        public IEnumerable<ReferenceObject> ReferenceObjects
        {
            get
            {
                // Yields this part first, then all descendants; nothing is cached, so each
                // enumeration walks the map again.
                yield return this.ReferenceObject;

                foreach (var child in this.GetChildren(this.ReferenceObject))
                    yield return child;
            }
        }

        /// <summary>
        /// Depth-first pre-order: each child is yielded before its own subtree. The assembly map
        /// must be free of cycles, since each child is walked recursively.
        /// </summary>
        private IEnumerable<ReferenceObject> GetChildren(ReferenceObject part)
        {
            foreach (var child in this.Model.AssembliesToReferenceObjects[part])
            {
                yield return child;

                foreach (var subChild in this.GetChildren(child))
                    yield return subChild;
            }
        }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public string Identifier { get; private set; }
        /// <summary>
        /// Appended as "-Index" to file-based names for parts without a class in non-simple
        /// formats.
        /// </summary>
        public int Index { get; private set; }

        private readonly Lazy<string> name;
        public string Name { get { return this.name.Value; } }

        public string Type
        {
            get
            {
                if (this.ReferenceObject.ReferenceObjectClass == null)
                    return string.Empty;

                // String form of the format-specific type, compared in GetName against
                // "DiscreteAccessory" and the empty string.
                return this.ReferenceObject.ReferenceObjectClass.TypeInFormat.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has children.
        /// </summary>
        public bool HasChildren { get; private set; }

        /// <summary>
        /// Gets the presentation layers.
        /// </summary>
        /// <value>
        /// The presentation layers.
        /// </value>
        public IEnumerable<string> PresentationLayers { get { return this.Model.ReferenceObjectToPresentationLayers[this.ReferenceObject]; } }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public IEnumerable<ReferenceObjectAttribute> Attributes
        {
            // Flattens every attribute set in order and is recomputed on each read; GetName
            // depends on this.
            get { return this.AttributeSets.SelectMany(i => i.Attributes); }
        }

        /// <summary>
        /// Gets the set of attributes.
        /// </summary>
        /// <value>
        /// The attribute set.
        /// </value>
        public IEnumerable<ReferenceObjectAttributeSet> AttributeSets { get { return this.Model.ReferenceObjectToAttributeSets[this.ReferenceObject]; } }
        /// <summary>
        /// Read from a map separate from AttributeSets.
        /// </summary>
        public IEnumerable<ReferenceObjectAttributeSet> AssemblyAttributeSets { get { return this.Model.ReferenceObjectToAssemblyAttributeSets[this.ReferenceObject]; } }

        /// <summary>
        /// Gets or sets the property by which this part was selected.
        /// </summary>
        public string SortedBy
        {
            get { return this.sortedBy; }
            // Raises PropertyChanged only on a real change, so assigning the same value repeatedly
            // sends no notifications; the lambda names the property being reported.
            set
            {
                if (this.sortedBy != value)
                {
                    this.sortedBy = value;
                    // Notification is sent after the field is updated, so handlers read the new
                    // value.
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.SortedBy);
                }
            }
        }
        private string sortedBy;

        /// <summary>
        /// Gets or sets the number of notes attached to this part's identifier.
        /// </summary>
        public int Notes
        {
            get { return notes; }
            set
            {
                // Same change-only notification pattern as SortedBy.
                if (this.notes != value)
                {
                    this.notes = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.Notes);
                }
            }
        }
        private int notes;

        /// <summary>
        /// Gets or sets the number of documents attached to this part's identifier.
        /// </summary>
        public int Documents
        {
            get { return documents; }
            set
            {
                if (this.documents != value)
                {
                    this.documents = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.Documents);
                }
            }
        }
        private int documents;

        /// <summary>
        /// Gets or sets the number of conflicts attached to this part's identifier.
        /// </summary>
        public int Conflicts
        {
            get { return conflicts; }
            set
            {
                if (this.conflicts != value)
                {
                    this.conflicts = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.Conflicts);
                }
            }
        }
        private int conflicts;

        public Color CustomColor 
        {
            get { return this.customColor; }
            set
            {
                // Color inequality also compares name and known-color state, so Color.Red and an
                // ARGB-equal color built with FromArgb(255, 0, 0) count as different and raise the
                // event.
                if (this.customColor != value)
                {
                    this.customColor = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.CustomColor);
                }
            }
        }
        /// <summary>
        /// Starts as Color.Empty, matching defaultColor, so IsDefaultColor is true for a new part.
        /// </summary>
        private Color customColor = Color.Empty;

        public Color DefaultColor
        {
            get { return this.defaultColor; }
            set
            {
                if (this.defaultColor != value)
                {
                    this.defaultColor = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.DefaultColor);
                }
            }
        }
        private Color defaultColor = Color.Empty;

        /// <summary>
        /// Gets or sets if this part has default color.
        /// </summary>
        public bool IsDefaultColor
        {
            // Uses Color.Equals, which is stricter than ARGB comparison. For example, a default of
            // Color.Red and a custom color of FromArgb(255, 0, 0) give false.
            get { return this.CustomColor.Equals(this.defaultColor); }
        }

        public bool IsVisible
        {
            get { return visible; }
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.IsVisible);
                }
            }
        }
        /// <summary>
        /// Defaults to false, so a new part is not visible until IsVisible is set.
        /// </summary>
        private bool visible;

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.IsSelected);
                }
            }
        }
        private bool selected;

        public bool IsHighlighted
        {
            get { return highlighted; }
            set
            {
                if (this.highlighted != value)
                {
                    this.highlighted = value;
                    RaiseExtensions.Raise(this.PropertyChanged, _ => this.IsHighlighted);
                }
            }
        }
        private bool highlighted;

        public bool HasGeometry
        {
            get
            {
                // Returns false only when both Min and Max equal Vector3.Zero. Min (0,0,0) with
                // Max (1,2,3) returns true, and any non-zero Min returns true without checking
                // Max.
                var min = this.ReferenceObject.BoundingBox.Min;
                if (min.Equals(Vector3.Zero))
                    return !this.ReferenceObject.BoundingBox.Max.Equals(Vector3.Zero);
                return true;
            }
        }

        /// <summary>
        /// Raised by each state setter above; it is not raised for the derived properties such as
        /// Name, Type or IsDefaultColor.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
