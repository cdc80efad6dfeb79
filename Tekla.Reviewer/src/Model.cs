namespace Tekla.Reviewer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Primitives;
    using Primitives.IfcParser;
    using Tekla.Diagnostics;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Represents a model in Reviewer. 
    /// </summary>
    public sealed class Model : IReferenceFileInfo
    {
        #region Fields

        /// <summary>
        /// Keys are part identifiers with their first 63 characters dropped, the same trimming
        /// GetParts(string) applies to its argument.
        /// </summary>
        private ILookup<string, ModelPart> identifierToParts;
        /// <summary>
        /// Keys are part indices. One index can map to several parts, because indices are assigned
        /// per identifier.
        /// </summary>
        private ILookup<int, ModelPart> indexToParts;
        private Dictionary<ReferenceObject, ModelPart> referenceObjectToPart;
        #endregion
        #region Constructors

        /// <summary>
        /// Constructs a <see cref="Model"/>.
        /// </summary>
        /// <param name="modelFile">Model file</param>
        public Model(ModelFile modelFile)
        {
            // Rejecting null here means ModelFile can be used without checks everywhere else,
            // including the IReferenceFileInfo.Location getter.
            if (modelFile == null)
            {
                throw new ArgumentNullException("modelFile");
            }

            ModelFile = modelFile;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a new <see cref="BitArray"/> where bits for entries in a given enumeration are set. The size of the
        /// BitArray is equal to the number of parts in the model.
        /// </summary>
        /// <param name="parts">Parts which correspond to non-zero bits in the resulting <see cref="BitArray"/></param>
        /// <returns>A new <see cref="BitArray"/></returns>
        public BitArray GetBits(IEnumerable<ModelPart> parts)
        {
            // The array is sized from ModelFile.Parts, which Loaded can enlarge. Build a new array
            // after every load, because one sized earlier may be too short for newly added
            // indices.
            BitArray bits = new BitArray(ModelFile.Parts.Length);
            foreach (var part in parts)
            {
                // Parts that belong to another model are skipped, so one model's indices are never
                // written into this model's bit array.
                if (part.Model == this)
                {
                    // Index is always less than ModelFile.Parts.Length after Loaded, because
                    // Loaded appends every new identifier to ModelFile.Parts before storing it.
                    bits.Set(part.Index, true);
                }
            }

            return bits;
        }

        /// <summary>
        /// Gets the part corresponding to a given reference object.
        /// </summary>
        /// <param name="referenceObject">Reference object</param>
        /// <returns>Model part</returns>
        public ModelPart GetPart(ReferenceObject referenceObject)
        {
            // Before Loaded runs, and after Failed or Removed, the dictionary is null. In that
            // case this returns null instead of throwing.
            if (this.referenceObjectToPart != null && referenceObject != null)
            {
                return this.referenceObjectToPart.GetValueOrDefault(referenceObject);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns the parts corresponding to a given set of reference objects.
        /// </summary>
        /// <param name="referenceObjects">Reference objects</param>
        public IEnumerable<ModelPart> GetParts(IEnumerable<ReferenceObject> referenceObjects)
        {
            if (this.referenceObjectToPart != null)
            {
                // This is an iterator, so the null check runs only when the caller enumerates the
                // result. Intersect also removes duplicate and unknown objects, so each known
                // object yields exactly one part.
                foreach (var referenceObject in referenceObjects.Intersect(this.referenceObjectToPart.Keys))
                {
                    yield return this.referenceObjectToPart.GetValueOrDefault(referenceObject);
                }
            }
        }

        /// <summary>
        /// Returns the parts with a given identifier.
        /// </summary>
        /// <param name="identifier">Identifier or persistence path</param>
        public IEnumerable<ModelPart> GetParts(string identifier)
        {
            if (this.identifierToParts != null && identifier != null)
            {
                Guid result;
                // A plain GUID is used as the key unchanged. Any other string is treated as a
                // tagged identifier and trimmed like the lookup keys. Such a string must be at
                // least 63 characters long, or Substring throws ArgumentOutOfRangeException.
                if (!Guid.TryParse(identifier, out result))
                {
                    // in case multi-part-tag or GUID tag
                    identifier = identifier.Substring(63);
                }

                // ILookup returns an empty sequence for a missing key, so an unknown identifier
                // does not throw.
                return this.identifierToParts[identifier];
            }
            else
            {
                return Enumerable.Empty<ModelPart>();
            }
        }

        /// <summary>
        /// Returns the parts with a given index.
        /// </summary>
        /// <param name="index">Index</param>
        public IEnumerable<ModelPart> GetParts(int index)
        {
            if (this.indexToParts != null)
            {
                // An index with no parts yields an empty sequence rather than an exception.
                return this.indexToParts[index];
            }
            else
            {
                return Enumerable.Empty<ModelPart>();
            }
        }

        /// <summary>
        /// Returns the parts corresponding to bits in a <see cref="BitArray"/>.
        /// </summary>
        /// <param name="bits"><see cref="BitArray"/></param>
        public IEnumerable<ModelPart> GetParts(BitArray bits)
        {
            if (this.indexToParts != null && bits != null)
            {
                // Bits beyond the highest assigned index simply produce no parts. Enumeration is
                // lazy, so it sees whichever lookup is current when it runs.
                for (int i = 0; i < bits.Length; i++)
                {
                    if (bits[i])
                    {
                        foreach (var part in this.indexToParts[i])
                        {
                            yield return part;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parts corresponding to a given reference object attribute set.
        /// </summary>
        /// <param name="referenceObjectAttributeSet">Reference object attribute set</param>
        public IEnumerable<ModelPart> GetParts(ReferenceObjectAttributeSet referenceObjectAttributeSet)
        {
            if (this.AttributeSetToReferenceObjects != null && referenceObjectAttributeSet != null)
            {
                // GetPart returns null for attribute owners that are not parts, such as grid
                // objects excluded in Loaded. The result can therefore contain null entries.
                return this.AttributeSetToReferenceObjects[referenceObjectAttributeSet].Select(this.GetPart);
            }
            else
            {
                return Enumerable.Empty<ModelPart>();
            }
        }

        /// <summary>
        /// Returns the parts with attribute sets matching a given criteria.
        /// </summary>
        /// <param name="predicate">Criteria</param>
        /// <returns></returns>
        public IEnumerable<ModelPart> GetParts(Func<ReferenceObjectAttributeSet, bool> predicate)
        {
            if (this.AttributeSetToReferenceObjects != null && predicate != null)
            {
                // Every matching attribute set contributes all of its objects. An object that is
                // in several matching sets is yielded once per set, and objects without a part
                // yield null.
                return
                    from grouping in this.AttributeSetToReferenceObjects
                    where predicate(grouping.Key)
                    from part in from referenceObject in grouping
                                 select this.GetPart(referenceObject)
                    select part;
            }
            else
            {
                return Enumerable.Empty<ModelPart>();
            }
        }

        /// <summary>
        /// Returns the parts in a given presentation layer.
        /// </summary>
        /// <param name="presentationLayer">Presentation layer</param>
        public IEnumerable<ModelPart> GetPartsInPresentationLayer(string presentationLayer)
        {
            if (this.PresentationLayerToReferenceObjects != null && presentationLayer != null)
            {
                // As with the attribute lookups, objects without a part come back as null entries.
                return
                    from referenceObject in this.PresentationLayerToReferenceObjects[presentationLayer]
                    select this.GetPart(referenceObject);
            }
            else
            {
                return Enumerable.Empty<ModelPart>();
            }
        }

        #endregion

        #region Explicit Implementation

        /// <summary>
        /// Adding a model clears any previously loaded data before a new load starts.
        /// </summary>
        void IReferenceFileInfo.Added()
        {
            this.Reset();
        }

        void IReferenceFileInfo.Waiting()
        {
        }

        void IReferenceFileInfo.Loading(string statusText, double progressPercentage)
        {
            this.Status = statusText;
            // Loading progress is capped at 99%, so 1.0 is reported only after Loaded has built
            // all collections. For example, input 1.0 becomes 0.99.
            ProgressPercentage = progressPercentage * 0.99;
        }

        void IReferenceFileInfo.Loaded(ReferenceFile referenceFile, CancellationToken cancellationToken)
        {
            using (var performanceTracer = new PerformanceTracer(String.Format("Model.Loaded({0})", Path.GetFileName(referenceFile.FileName))))
            {
                // Analyze reference files

                var referenceObjects = new List<ReferenceObject>();
                var attributeSets = new List<ReferenceObjectAttributeSet>();
                var objectAttributeTuples = new List<Tuple<ReferenceObject, ReferenceObjectAttributeSet>>();

                // Assemblies
                var assemblies =
                    from i in referenceFile.HierarchyRelationshipCollection
                    where i.RelationshipType == HierarchyRelationshipType.Assembly
                    select i;

                // The same filtered query feeds both directions, so the parent-to-child and
                // child-to-parent lookups describe the same assembly relations.
                this.AssembliesToReferenceObjects = assemblies.ToLookup(i => i.Parent, i => i.Child);
                this.ReferenceObjectsToAssemblies = assemblies.ToLookup(i => i.Child, i => i.Parent);

                // Grid objects are left out entirely, so they get no part, no own attribute set
                // and no index. An object without a class is kept.
                foreach (var referenceObject in referenceFile.ReferenceObjectCollection.Where(o =>
                        o.ReferenceObjectClass == null || o.ReferenceObjectClass.TypeInFormat.ToString() != "Grid"))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (referenceObject != null)
                    {
                        referenceObjects.Add(referenceObject);
                        // Every object gets an attribute set built from itself, separate from the
                        // shared sets created from attribute entries below.
                        var referenceObjectAttributeSet = new ReferenceObjectAttributeSet(referenceObject);
                        attributeSets.Add(referenceObjectAttributeSet);
                        objectAttributeTuples.Add(Tuple.Create(referenceObject, referenceObjectAttributeSet));
                    }
                }

                // Parts

                var parts = new List<ModelPart>();
                // This maps each identifier to its index. Indices already stored in
                // ModelFile.Parts keep their positions across loads, so bit arrays and stored
                // numbers stay valid.
                var indices = new Dictionary<string, int>();
                var localIndices = new List<string>(this.ModelFile.Parts);

                for (int index = 0; index < localIndices.Count; index++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    
                    // Dictionary.Add throws on a duplicate identifier, so ModelFile.Parts must
                    // hold each identifier at most once.
                    indices.Add(localIndices[index], index);
                }

                // Sorting with a fixed, case-sensitive culture gives new identifiers the same
                // order, and therefore the same new indices, on every machine.
                var identifierComparer = StringComparer.Create(new System.Globalization.CultureInfo("en-US"), ignoreCase: false);

                foreach (var referenceObjectAndIdentifier in
                    from i in referenceObjects.OrderBy(i => i.GetIdentifier(), identifierComparer)
                    select new { referenceObject = i, identifier = i.GetIdentifier() } into g
                    select new { g.referenceObject, g.identifier })
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var persistencePath = String.Format("{0}/{1}", this.ModelFile.Identifier, referenceObjectAndIdentifier.identifier);

                    // Some models loaded in Reviewer have walls with ObjectState.Deleted. These are reported in two parts:
                    // one with the old part tag ID, and another with the new part tag ID, which is used after resaving.
                    var index = indices.GetOrAdd(referenceObjectAndIdentifier.identifier, _ =>
                    {
                        // A new identifier is appended after all known ones. For example, with 3
                        // stored identifiers, two new ones get indices 3 and 4.
                        var result = localIndices.Count;
                        localIndices.Add(_);
                        return result;
                    });

                    parts.Add(new ModelPart(this, referenceObjectAndIdentifier.referenceObject, persistencePath, index));
                }

                // With the example above, MaximumIndex is 4. If there are no identifiers at all,
                // it is -1.
                this.MaximumIndex = localIndices.Count - 1;

                // ModelFile.Parts only ever grows, so existing indices are never renumbered.
                if (localIndices.Count > this.ModelFile.Parts.Length)
                {
                    this.ModelFile.Parts = localIndices.ToArray();
                }

                // Attributes
                var profiles = new Dictionary<string, ReferenceObjectAttributeSet>();
                var materials = new Dictionary<string, ReferenceObjectAttributeSet>();
                var propertySets = new Dictionary<Guid, ReferenceObjectAttributeSet>();

                foreach (var attributeEntry in referenceFile.AttributeCollection)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    ReferenceObjectAttributeSet referenceObjectAttributeSet = null;

                    if (attributeEntry.AttributeEntryType == ReferenceObjectAttributeEntryType.Ifc2X3PropertySet)
                    {
                        var propertySet = (Ifc2X3PropertySet)attributeEntry.AttributeValue;
                        var propertySetGuid = propertySet.PropertySetGuid;

                        // A property set without a GUID cannot be matched to others, so each such
                        // entry gets its own attribute set.
                        if (propertySetGuid == Guid.Empty)
                        {
                            referenceObjectAttributeSet = new ReferenceObjectAttributeSet(propertySet);
                            attributeSets.Add(referenceObjectAttributeSet);
                        }
                        else
                        {
                            // Entries with the same property set GUID share one attribute set, so
                            // grouping by set collects all objects that carry it.
                            referenceObjectAttributeSet = propertySets.GetOrAdd(propertySetGuid, key =>
                                {
                                    var result = new ReferenceObjectAttributeSet(propertySet);
                                    attributeSets.Add(result);
                                    return result;
                                });
                        }
                    }
                    else if (attributeEntry.AttributeEntryType == ReferenceObjectAttributeEntryType.WebViewerXmlAttributes)
                    {
                        var value = (WebViewerXmlAttributes)attributeEntry.AttributeValue;
                        referenceObjectAttributeSet = new ReferenceObjectAttributeSet(value);
                        attributeSets.Add(referenceObjectAttributeSet);
                    }
                    else if (attributeEntry.AttributeEntryType == ReferenceObjectAttributeEntryType.Ifc2X3Material)
                    {
                        var material = (Ifc2X3Material)attributeEntry.AttributeValue;
                        var materialName = material.MaterialName;

                        // Materials are shared by name. The first entry seen for a name supplies
                        // the stored material.
                        referenceObjectAttributeSet = materials.GetOrAdd(materialName, key =>
                        {
                            var result = new ReferenceObjectAttributeSet(material);
                            attributeSets.Add(result);
                            return result;
                        });
                    }
                    else if (attributeEntry.AttributeEntryType == ReferenceObjectAttributeEntryType.Ifc2X3MaterialLayerSetUsage)
                    {
                        var materialLayerSetUsage = (Ifc2X3MaterialLayerSetUsage)attributeEntry.AttributeValue;
                        referenceObjectAttributeSet = new ReferenceObjectAttributeSet(materialLayerSetUsage);
                        attributeSets.Add(referenceObjectAttributeSet);
                    }
                    else if (attributeEntry.AttributeEntryType == ReferenceObjectAttributeEntryType.Ifc2X3Product)
                    {
                        var product = (Ifc2X3Product)attributeEntry.AttributeValue;
                        referenceObjectAttributeSet = new ReferenceObjectAttributeSet(product);
                        attributeSets.Add(referenceObjectAttributeSet);
                    }
                    else if (attributeEntry.AttributeValue is Ifc2X3Profile)
                    {
                        var profile = (Ifc2X3Profile)attributeEntry.AttributeValue;
                        var profileName = profile.ProfileName;

                        // Profiles are shared by name, in the same way as materials.
                        referenceObjectAttributeSet = profiles.GetOrAdd(profileName, key =>
                        {
                            var result = new ReferenceObjectAttributeSet(profile);
                            attributeSets.Add(result);
                            return result;
                        });
                    }

                    // Entries of other types are ignored and attach no attribute set to any
                    // object.
                    if (referenceObjectAttributeSet != null)
                    {
                        objectAttributeTuples.Add(
                            Tuple.Create(attributeEntry.ReferenceObject, referenceObjectAttributeSet));
                    }
                }

                // PresentationLayers

                var referenceObjectLayers = referenceFile.ReferenceObjectLayerCollection.ToList();
                var referenceObjectToLayers = referenceObjectLayers.ToLookup(i => i.Key, i => i.Value);

                foreach (var referenceObjectLayer in referenceObjectToLayers)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Duplicate layer names for the same object are removed before the layer set
                    // is built. The reverse lookup below keeps the raw pairs.
                    var attributeSet = new ReferenceObjectAttributeSet(referenceObjectLayer.Key,
                        referenceObjectLayer.Distinct());
                    attributeSets.Add(attributeSet);
                    objectAttributeTuples.Add(Tuple.Create(referenceObjectLayer.Key, attributeSet));
                }

                // Determine model identifier
                var ifcHeaderParser = new IfcHeaderParser(this.ModelFile.Location);
                // The identifier comes from the file header at ModelFile.Location, not from the
                // loaded reference file.
                this.ModelFile.ModelIdentifier = ifcHeaderParser.Hashcode;

                // Clear the status
                this.Status = null;
                // Progress reaches 1.0 only here, after all analysis has finished. Cancellation
                // can no longer occur past this point.
                this.ProgressPercentage = 1.0;

                // Set collections
                this.ReferenceFile = referenceFile;
                
                this.ReferenceObjects = referenceObjects.AsReadOnly();
                this.AttributeSets = attributeSets.AsReadOnly();

                this.ReferenceObjectToAttributeSets = objectAttributeTuples.ToLookup(i => i.Item1, i => i.Item2);

                // This pairs every assembly child with the attribute sets attached to its parent
                // assembly object, so children inherit the assembly's attributes. Children whose
                // assembly has no attributes get no entries.
                this.ReferenceObjectToAssemblyAttributeSets =
                    (from assembly in this.AssembliesToReferenceObjects
                     from child in assembly
                     select new { assembly, child })
                    .Join(
                        objectAttributeTuples,
                        g => g.assembly.Key,
                        attribute => attribute.Item1,
                        (g, attribute) => new { child = g.child, attributes = attribute.Item2 })
                    .ToLookup(t => t.child, t => t.attributes);

                this.AttributeSetToReferenceObjects = objectAttributeTuples.ToLookup(i => i.Item2, i => i.Item1);

                this.Parts = parts.AsReadOnly();
                // These lookups are built from the finished, read-only part list. The same
                // 63-character trimming as GetParts(string) is applied, and every part identifier
                // must be at least that long.
                this.identifierToParts = this.Parts.ToLookup(i => i.Identifier.Substring(63));
                this.indexToParts = this.Parts.ToLookup(i => i.Index);
                // ToDictionary throws if two parts share a reference object. Each object is turned
                // into a part only once above, so this holds.
                this.referenceObjectToPart = this.Parts.ToDictionary(i => i.ReferenceObject);

                this.ReferenceObjectToPresentationLayers = referenceObjectToLayers;
                this.PresentationLayerToReferenceObjects = referenceObjectLayers.ToLookup(i => i.Value, i => i.Key);

                this.PresentationLayers = referenceFile.LayerCollection.ToList().AsReadOnly();
            }
        }

        void IReferenceFileInfo.Failed(string errorText)
        {
            this.Reset();
            // The reason stays as the status, for the model's row.
            this.Status = errorText;
        }

        void IReferenceFileInfo.Removed()
        {
            this.Reset();
        }

        #endregion

        #region Routines

        private void Reset()
        {
            this.ReferenceFile = null;
            this.Parts = null;
            this.ReferenceObjects = null;
            this.PresentationLayers = null;
            this.ReferenceObjectToPresentationLayers = null;
            this.PresentationLayerToReferenceObjects = null;
            this.AttributeSets = null;
            this.ReferenceObjectToAttributeSets = null;
            this.AttributeSetToReferenceObjects = null;
            this.identifierToParts = null;
            this.indexToParts = null;
            this.referenceObjectToPart = null;
            this.Status = null;
            this.ProgressPercentage = 0.0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the model file.
        /// </summary>
        public ModelFile ModelFile { get; private set; }

        /// <summary>
        /// Gets the model identifier.
        /// </summary>
        public string ModelIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the model group.
        /// </summary>
        public ModelGroup ModelGroup { get; set; }

        /// <summary>
        /// Gets the reference file.
        /// </summary>
        public ReferenceFile ReferenceFile { get; private set; }

        /// <summary>
        /// Gets a collection of parts.
        /// </summary>
        public ICollection<ModelPart> Parts { get; private set; }

        /// <summary>
        /// Gets a collection of reference objects.
        /// </summary>
        public ICollection<ReferenceObject> ReferenceObjects { get; private set; }

        /// <summary>
        /// Gets a collection of presentation layers.
        /// </summary>
        public ICollection<string> PresentationLayers { get; private set; }

        /// <summary>
        /// Gets a look-up with reference objects as keys and their presentation layers as entries.
        /// </summary>
        public ILookup<ReferenceObject, string> ReferenceObjectToPresentationLayers { get; private set; }

        /// <summary>
        /// Gets a look-up with presentation layers as keys and their reference objects as entries.
        /// </summary>
        public ILookup<string, ReferenceObject> PresentationLayerToReferenceObjects { get; private set; }

        /// <summary>
        /// Gets a collection of reference object attribute sets.
        /// </summary>
        public ICollection<ReferenceObjectAttributeSet> AttributeSets { get; private set; }

        /// <summary>
        /// Gets a look-up with reference objects as keys and their reference object attribute sets as entries.
        /// </summary>
        public ILookup<ReferenceObject, ReferenceObjectAttributeSet> ReferenceObjectToAttributeSets { get; private set; }
        
        /// <summary>
        /// Gets a look-up with reference objects as keys and their assemblies' reference object attribute sets as entries.
        /// </summary>
        public ILookup<ReferenceObject, ReferenceObjectAttributeSet> ReferenceObjectToAssemblyAttributeSets { get; private set; }

        /// <summary>
        /// Gets a look-up with reference object attribute sets as keys and their reference objects as entries.
        /// </summary>
        public ILookup<ReferenceObjectAttributeSet, ReferenceObject> AttributeSetToReferenceObjects { get; private set; }
        
        /// <summary>
        /// Gets a look-up with assembly reference objects as keys and their component reference objects as entries.
        /// </summary>
        public ILookup<ReferenceObject, ReferenceObject> AssembliesToReferenceObjects { get; private set; }

        /// <summary>
        /// Gets a look-up with component reference objects as keys and their assemblies' reference objects as entries.
        /// </summary>
        public ILookup<ReferenceObject, ReferenceObject> ReferenceObjectsToAssemblies { get; private set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public string Status { get; private set; }

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        public double ProgressPercentage { get; private set; }

        /// <summary>
        /// Gets the maximum model part index.
        /// </summary>
        public int MaximumIndex { get; private set; }

        /// <summary>
        /// Gets the location.
        /// </summary>
        string IReferenceFileInfo.Location
        {
            get { return this.ModelFile.Location; }
        }

        /// <summary>
        /// Gets or sets the author.
        /// </summary>
        public string Author { get; set; }
        #endregion
    }
}
