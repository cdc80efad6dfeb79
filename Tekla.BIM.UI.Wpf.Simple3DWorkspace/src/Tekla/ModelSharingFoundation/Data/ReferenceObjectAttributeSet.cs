namespace Tekla.ModelSharingFoundation.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;

    using Tekla;

    /// <summary>
    /// Represents a collection of <see cref="ReferenceObjectAttribute"/> objects
    /// for a specific type of attribute data.
    /// </summary>
    public sealed class ReferenceObjectAttributeSet : IEquatable<ReferenceObjectAttributeSet>
    {
        /// <summary>
        /// Identifier that is assigned uniquely for each instance.
        /// </summary>
        private readonly int identifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the base attributes of the given reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object to get the attribute data for.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="referenceObject"/> is null.</exception>
        public ReferenceObjectAttributeSet(ReferenceObject referenceObject)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            // Every constructor reads NextIdentifier exactly once, so each instance gets its own
            // number, and that number alone decides equality and the hash code.
            this.identifier = NextIdentifier;
            this.Name = CacheString("ReferenceObject");
            this.Description = CacheString("Reference Object Attributes");
            // ToArray runs the lazy iterator now, so the attribute list is fixed at construction
            // and any exception thrown while reading the reference object surfaces from this
            // constructor rather than on later enumeration.
            this.Attributes = GetAttributes(referenceObject).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents information on the given <paramref name="presentationLayers"/>
        /// in the model of the given <paramref name="referenceObject"/>.
        /// </summary>
        /// <param name="referenceObject">The reference object to get the attribute data for.</param>
        /// <param name="presentationLayers">The presentation layers that contain the given
        /// <paramref name="referenceObject"/>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="referenceObject"/> is null.</exception>
        public ReferenceObjectAttributeSet(ReferenceObject referenceObject, IEnumerable<string> presentationLayers)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            this.identifier = NextIdentifier;
            this.Name = CacheString("PresentationLayers");
            this.Description = CacheString("Presentation Layers");
            this.Attributes = GetAttributes(referenceObject, presentationLayers).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given IFC profile
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="profile"/> is null.</exception>
        public ReferenceObjectAttributeSet(Ifc2X3Profile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            this.identifier = NextIdentifier;
            // The lookup uses the exact runtime type, so a profile type that is not a key in
            // profileNames gets an empty name instead of null.
            this.Name = profileNames.GetValueOrDefault(profile.GetType()) ?? string.Empty;
            // As with the name, a profile type missing from profileDescriptions falls back to an
            // empty description.
            this.Description = profileDescriptions.GetValueOrDefault(profile.GetType()) ?? string.Empty;
            this.Attributes = GetAttributes(profile).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given property set.
        /// </summary>
        /// <param name="propertySet">The property set to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="propertySet"/> is null.</exception>
        public ReferenceObjectAttributeSet(Ifc2X3PropertySet propertySet)
        {
            if (propertySet == null)
            {
                throw new ArgumentNullException("propertySet");
            }

            this.identifier = NextIdentifier;
            this.Name = propertySet.Name;
            this.Description = propertySet.Description;
            // A null name means top-level single values keep their bare names, and complex
            // properties start their prefix at their own usage name. For example, a complex "A"
            // holding a value "B" yields "A.B", not "Set.A.B".
            this.Attributes = GetAttributes(null, propertySet.Properties).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given IFC material.
        /// </summary>
        /// <param name="material">The IFC material to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="material"/> is null.</exception>
        public ReferenceObjectAttributeSet(Ifc2X3Material material)
        {
            if (material == null)
            {
                throw new ArgumentNullException("material");
            }

            this.identifier = NextIdentifier;
            this.Name = CacheString("IfcMaterial");
            this.Description = CacheString("Material");
            this.Attributes = GetAttributes(material).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given IFC material layer set usage.
        /// </summary>
        /// <param name="materialLayerSetUsage">The IFC material layer set usage to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="materialLayerSetUsage"/> is null.</exception>
        public ReferenceObjectAttributeSet(Ifc2X3MaterialLayerSetUsage materialLayerSetUsage)
        {
            if (materialLayerSetUsage == null)
            {
                throw new ArgumentNullException("materialLayerSetUsage");
            }

            this.identifier = NextIdentifier;
            this.Name = CacheString("IfcMaterialLayerSetUsage");
            this.Description = CacheString("Material Layer Set Usage");
            this.Attributes = GetAttributes(materialLayerSetUsage).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given IFC product.
        /// </summary>
        /// <param name="product">The IFC product to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="product"/> is null.</exception>
        /// <remarks>
        /// This constructor also takes into account that the IFC product may contain
        /// different kinds of product-specific extension that may or may not include
        /// additional IFC properties or quantities.
        /// </remarks>
        public ReferenceObjectAttributeSet(Ifc2X3Product product)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            this.identifier = NextIdentifier;
            this.Name = CacheString("Ifc2X3Product");
            this.Description = CacheString("Product");
            this.Attributes = GetAttributes(product).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceObjectAttributeSet"/> class
        /// that represents the attributes of the given WebViewerXmlAttributes object.
        /// </summary>
        /// <param name="data">The WebViewer XML file data to read the attribute data from.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="data"/> is null.</exception>
        public ReferenceObjectAttributeSet(WebViewerXmlAttributes data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this.identifier = NextIdentifier;
            this.Name = CacheString("WebViewerXml");
            this.Description = CacheString("WebViewer XML Attributes");
            this.Attributes = GetAttributes(data).ToArray().AsReadOnly();
        }

        /// <summary>
        /// Gets the name of this set of attributes.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description of this set of attributes.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the attributes value of this set of attributes.
        /// </summary>
        public ReadOnlyCollection<ReferenceObjectAttribute> Attributes { get; private set; }

        /// <summary>
        /// Gets the next unique identifier.
        /// </summary>
        private static int NextIdentifier
        {
            get
            {
                // Post-increment returns the current value and then advances it, so the first
                // instance gets 1, the next 2, and so on. Values are never reused while the
                // process runs.
                return nextIdentifier++;
            }
        }

        /// <summary>
        /// Determines whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        /// <returns>True if <paramref name="other"/> and this instance are the
        /// same type and represent the same value. False otherwise.</returns>
        public override bool Equals(object other)
        {
            // The "as" cast turns any object that is not a ReferenceObjectAttributeSet, including
            // null, into null, and the typed overload returns false for null.
            return this.Equals(other as ReferenceObjectAttributeSet);
        }

        /// <summary>
        /// Determines whether this instance and another specified <see cref="ReferenceObjectAttributeSet"/> object
        /// have the same value.
        /// </summary>
        /// <param name="other">A <see cref="ReferenceObjectAttributeSet"/> object to compare to.</param>
        /// <returns>
        /// True if the value of the <paramref name="other"/> parameter is the same as the value of this instance; otherwise, false.
        /// </returns>
        public bool Equals(ReferenceObjectAttributeSet other)
        {
            if (other == null)
            {
                return false;
            }

            // This is a reference comparison because the operator is not overloaded on this class.
            // It is only a shortcut, since identical references also have identical identifiers.
            if (other == this)
            {
                return true;
            }

            // Equality is per instance, not per content. Two sets built from the same source data
            // get different identifiers and are never equal.
            return this.identifier == other.identifier;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // This hash agrees with Equals because both depend only on the identifier, which is
            // readonly and never changes after construction.
            return this.identifier.GetHashCode();
        }

        /// <summary>
        /// Gets the attributes of the given <paramref name="referenceObject"/>
        /// that can be found regardless of the format of the data.
        /// </summary>
        /// <param name="referenceObject">The reference object to get the attributes for.</param>
        /// <returns>A collection of attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(ReferenceObject referenceObject)
        {
            // GUID, geometric classification and the optional volume are always read, whatever the
            // file format. Only the class-dependent entries below need a non-null
            // ReferenceObjectClass.
            yield return new ReferenceObjectAttribute("GUID", referenceObject.GetIdentifier());

            if (referenceObject.ReferenceObjectClass != null)
            {
                yield return new ReferenceObjectAttribute("File Format", referenceObject.ReferenceObjectClass.Format.ToString());
                yield return new ReferenceObjectAttribute("Common Type", referenceObject.ReferenceObjectClass.TypeInFormat.ToString());
            }

            yield return new ReferenceObjectAttribute("Geometric Classification", referenceObject.GeometryClassification.GeometryClassificationType);

            // A volume of zero or below emits no Volume entry at all, rather than a zero value.
            if (referenceObject.GeometryClassification.Volume > 0)
            {
                // The volume is multiplied by 1.0E9 and rounded to a whole number before wrapping.
                // For example, 0.0025 becomes 2500000 and 0.00000000049 becomes 0.
                yield return new ReferenceObjectAttribute("Volume", new VolumeMeasure(Math.Round(referenceObject.GeometryClassification.Volume * 1.0E9)));
            }
        }

        /// <summary>
        /// Gets the presentation layer names where the given
        /// <paramref name="referenceObject"/> refers to.
        /// </summary>
        /// <param name="referenceObject">The reference object to get layer names for.</param>
        /// <param name="presentationLayers">The presentation layers to find presentation layer names from.</param>
        /// <returns>A collection of presentation layers.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(
            ReferenceObject referenceObject, IEnumerable<string> presentationLayers)
        {
            // referenceObject is not used anything in this method, but since it will
            // probably be needed soon, it was easier to add it as unused parameter
            // everything uses this class than to modify all the usages
            foreach (var presentationLayer in presentationLayers)
            {
                // One "Layer" entry is emitted per name, in the order given. Duplicate names
                // produce duplicate entries, and an empty sequence produces no attributes.
                yield return new ReferenceObjectAttribute("Layer", presentationLayer);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3Profile profile)
        {
            // The profile name is always emitted first. The shape-specific dimensions follow only
            // from the overloads whose type the profile matches.
            yield return new ReferenceObjectAttribute("Profile", profile.ProfileName);

            // Each "as" cast yields null when the profile is not of that type, and every typed
            // overload emits nothing for null. That lets all the overloads be chained
            // unconditionally. A type with no overload here, such as the arbitrary closed profile,
            // contributes only the name.
            foreach (var attribute in GetAttributes(profile as Ifc2X3RectangleHollowProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3RectangleProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3CircleHollowProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3CircleProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3EllipseProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3CShapeProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3IShapeProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3LShapeProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3TShapeProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3UShapeProfile))
            {
                yield return attribute;
            }

            foreach (var attribute in GetAttributes(profile as Ifc2X3ZShapeProfile))
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3CircleHollowProfile profile)
        {
            // This null guard is what makes the unconditional "as" dispatch in the general profile
            // overload safe. The same pattern repeats in every shape overload below.
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Radius", profile.Radius);
                yield return new ReferenceObjectAttribute("Wall Thickness", profile.WallThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3CircleProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Radius", profile.Radius);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3CShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Depth", profile.Depth);
                yield return new ReferenceObjectAttribute("Girth", profile.Girth);
                yield return new ReferenceObjectAttribute(
                    "Internal Fillet Radius",
                    profile.InternalFilletRadius);
                yield return new ReferenceObjectAttribute("Wall Thickness", profile.WallThickness);
                yield return new ReferenceObjectAttribute("Width", profile.Width);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3EllipseProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Semi Axis 1", profile.SemiAxis1);
                yield return new ReferenceObjectAttribute("Semi Axis 2", profile.SemiAxis2);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3IShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Fillet Radius", profile.FilletRadius);
                yield return new ReferenceObjectAttribute("Flange Thickness", profile.FlangeThickness);
                yield return new ReferenceObjectAttribute("Overall Depth", profile.OverallDepth);
                yield return new ReferenceObjectAttribute("Overall Width", profile.OverallWidth);
                yield return new ReferenceObjectAttribute("Web Thickness", profile.WebThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3LShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Depth", profile.Depth);
                yield return new ReferenceObjectAttribute("Edge Radius", profile.EdgeRadius);
                yield return new ReferenceObjectAttribute("Fillet Radius", profile.FilletRadius);
                yield return new ReferenceObjectAttribute("Leg Slope", profile.LegSlope);
                yield return new ReferenceObjectAttribute("Thickness", profile.Thickness);
                yield return new ReferenceObjectAttribute("Width", profile.Width);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3RectangleHollowProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Dimension X", profile.DimensionX);
                yield return new ReferenceObjectAttribute("Dimension Y", profile.DimensionY);
                yield return new ReferenceObjectAttribute(
                    "Inner Fillet Radius",
                    profile.InnerFilletRadius);
                yield return new ReferenceObjectAttribute(
                    "Outer Fillet Radius",
                    profile.OuterFilletRadius);
                yield return new ReferenceObjectAttribute("Wall Thickness", profile.WallThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3RectangleProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Dimension X", profile.DimensionX);
                yield return new ReferenceObjectAttribute("Dimension Y", profile.DimensionY);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3TShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Depth", profile.Depth);
                yield return new ReferenceObjectAttribute("Fillet Radius", profile.FilletRadius);
                yield return new ReferenceObjectAttribute("Flange Edge Radius", profile.FlangeEdgeRadius);
                yield return new ReferenceObjectAttribute("Flange Slope", profile.FlangeSlope);
                yield return new ReferenceObjectAttribute("Flange Thickness", profile.FlangeThickness);
                yield return new ReferenceObjectAttribute("Flange Width", profile.FlangeWidth);
                yield return new ReferenceObjectAttribute("Web Edge Radius", profile.WebEdgeRadius);
                yield return new ReferenceObjectAttribute("Web Slope", profile.WebSlope);
                yield return new ReferenceObjectAttribute("Web Thickness", profile.WebThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3UShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Depth", profile.Depth);
                yield return new ReferenceObjectAttribute("Edge Radius", profile.EdgeRadius);
                yield return new ReferenceObjectAttribute("Fillet Radius", profile.FilletRadius);
                yield return new ReferenceObjectAttribute("Flange Slope", profile.FlangeSlope);
                yield return new ReferenceObjectAttribute("Flange Thickness", profile.FlangeThickness);
                yield return new ReferenceObjectAttribute("Flange Width", profile.FlangeWidth);
                yield return new ReferenceObjectAttribute("Web Thickness", profile.WebThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC profile.
        /// </summary>
        /// <param name="profile">The IFC profile to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3ZShapeProfile profile)
        {
            if (profile != null)
            {
                yield return new ReferenceObjectAttribute("Depth", profile.Depth);
                yield return new ReferenceObjectAttribute("Edge Radius", profile.EdgeRadius);
                yield return new ReferenceObjectAttribute("Fillet Radius", profile.FilletRadius);
                yield return new ReferenceObjectAttribute("Flange Thickness", profile.FlangeThickness);
                yield return new ReferenceObjectAttribute("Flange Width", profile.FlangeWidth);
                yield return new ReferenceObjectAttribute("Web Thickness", profile.WebThickness);
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC material.
        /// </summary>
        /// <param name="material">The IFC material to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3Material material)
        {
            yield return new ReferenceObjectAttribute("Material", material.MaterialName);

            if (material.Color.HasValue)
            {
                // ColorTranslator.ToHtml gives a named color as its name, and any other color as a
                // "#RRGGBB" string. A missing color produces no entry.
                yield return new ReferenceObjectAttribute("Material Color", System.Drawing.ColorTranslator.ToHtml(material.Color.Value));
            }
        }

        /// <summary>
        /// Gets the attributes of the given material usage.
        /// </summary>
        /// <param name="materialLayerSetUsage">The material layer set usage to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3MaterialLayerSetUsage materialLayerSetUsage)
        {
            // The four usage-level entries always come before the per-layer entries, and the
            // per-layer entries follow the order of MaterialLayers.
            yield return new ReferenceObjectAttribute("Material Layer Set", materialLayerSetUsage.LayerSetName);
            yield return new ReferenceObjectAttribute("Material Direction", materialLayerSetUsage.Direction);
            yield return new ReferenceObjectAttribute("Material Direction Sense", materialLayerSetUsage.Sense);
            yield return new ReferenceObjectAttribute("Material Offset From Reference Line", materialLayerSetUsage.OffsetFromReferenceLine);

            // This is the indexed SelectMany overload. It passes each layer's zero-based position
            // as the second argument, which GetMaterialLayerAttributes turns into a one-based
            // label.
            foreach (var attribute in materialLayerSetUsage.MaterialLayers.SelectMany<Ifc2X3MaterialLayer, ReferenceObjectAttribute>(GetMaterialLayerAttributes))
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Gets the attributes of the given material layer.
        /// </summary>
        /// <param name="materialLayer">The material layer to read the attribute data from.</param>
        /// <param name="layerNumber">A number associated with this material layer entry.
        /// This value should correspond to its place in the collection of material layers.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetMaterialLayerAttributes(Ifc2X3MaterialLayer materialLayer, int layerNumber)
        {
            // The prefix is one-based, so index 0 gives "Material Layer 1." and its entries read,
            // for example, "Material Layer 1.Thickness".
            string prefix = string.Format("Material Layer {0}.", layerNumber + 1);

            // A layer without a material skips only its Material entry. Its Thickness (when
            // present) and Ventilated entries are still emitted under the same layer number.
            if (materialLayer.Material != null)
            {
                yield return new ReferenceObjectAttribute(prefix + "Material", materialLayer.Material.MaterialName);
            }

            if (materialLayer.LayerThickness.HasValue)
            {
                yield return new ReferenceObjectAttribute(prefix + "Thickness", materialLayer.LayerThickness);
            }

            // Ventilated is emitted for every layer, unlike Material and Thickness, which depend
            // on the presence of a value.
            yield return new ReferenceObjectAttribute(prefix + "Ventilated", materialLayer.Ventilated);
        }

        /// <summary>
        /// Gets the attributes of the given IFC product.
        /// </summary>
        /// <param name="product">The IFC product to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3Product product)
        {
            yield return new ReferenceObjectAttribute("Product Name", product.Name);
            yield return new ReferenceObjectAttribute("Product Description", product.Description);
            yield return new ReferenceObjectAttribute("Product Object Type", product.ObjectType);

            // Owner history entries are appended directly after the three product entries, in the
            // same flat list.
            foreach (var attribute in GetAttributes(product.OwnerHistory))
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC owner history.
        /// </summary>
        /// <param name="history">The IFC owner history to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3OwnerHistory history)
        {
            // With an empty or null organization name the user is just the person id. Otherwise it
            // reads as "id@organization", for example "jdoe@Acme".
            string user = string.IsNullOrEmpty(history.OwningUser.TheOrganization.Name) ? history.OwningUser.ThePerson.Id : string.Format("{0}@{1}", history.OwningUser.ThePerson.Id, history.OwningUser.TheOrganization.Name);
            yield return new ReferenceObjectAttribute("Owning User", user);
            yield return new ReferenceObjectAttribute("Creation Date", history.CreationDate);

            // A missing last-modified date omits the entry, while the creation date is always
            // emitted.
            if (history.LastModifiedDate.HasValue)
            {
                yield return new ReferenceObjectAttribute("Last Modified Date", history.LastModifiedDate);
            }

            yield return new ReferenceObjectAttribute("Change Action", history.ChangeAction);
            yield return new ReferenceObjectAttribute("State", history.State);

            // The owning application is emitted last, as a single combined entry.
            foreach (var attribute in GetAttributes(history.OwningApplication))
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Gets the attributes of the given IFC application.
        /// </summary>
        /// <param name="application">The IFC application to read the attribute data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(Ifc2X3Application application)
        {
            // The result looks like "Full Name (Identifier vVersion)". For example, full name
            // "Modeler", identifier "MDL" and version "2.1" give "Modeler (MDL v2.1)".
            yield return new ReferenceObjectAttribute("Application", string.Format(
                "{0} ({1} v{2})",
                application.ApplicationFullName,
                application.ApplicationIdentifier,
                application.Version));
        }

        /// <summary>
        /// Gets the attributes of the given WebViewer XML file.
        /// </summary>
        /// <param name="data">The attribute data to read.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(WebViewerXmlAttributes data)
        {
            // All eight entries are emitted unconditionally and in this fixed order, whatever
            // their values are.
            yield return new ReferenceObjectAttribute("Class", data.ClassId);
            yield return new ReferenceObjectAttribute("Material", data.Material);
            yield return new ReferenceObjectAttribute("Name", data.Name);
            yield return new ReferenceObjectAttribute("Part Number", data.PartNumber);
            yield return new ReferenceObjectAttribute("Part Number Prefix", data.PartNumberPrefix);
            yield return new ReferenceObjectAttribute("Part Number Series", data.PartNumberSerie);
            yield return new ReferenceObjectAttribute("Profile", data.Profile);
            yield return new ReferenceObjectAttribute("Tool Tip", data.ToolTip);
        }

        /// <summary>
        /// Gets the attributes of the given IFC properties.
        /// </summary>
        /// <param name="name">The name of the property set that owns the given IFC properties.</param>
        /// <param name="source">The IFC properties to read the data from.</param>
        /// <returns>A collection of reference object attributes.</returns>
        private static IEnumerable<ReferenceObjectAttribute> GetAttributes(string name, object source)
        {
            // Property single value conforms to having one value.
            // Property collection is returned as a collection of values.
            // The properties of a complex property are returned with names in the form
            // "{name}.{usage name of the complex property}".

            var collection = source as Ifc2X3PropertyCollection;
            // Exactly one of these three casts can apply for a given object, and the branches
            // below are tried in order: collection, then complex, then single value. A source of
            // any other type yields nothing.
            var complex = source as Ifc2X3ComplexProperty;
            var single = source as Ifc2X3PropertySingleValue;
            if (collection != null)
            {
                // Items of a collection keep the caller's name unchanged and gain no prefix of
                // their own. Each item is handled recursively, so nested collections and complex
                // properties inside them work too.
                foreach (var item in collection)
                {
                    foreach (var attribute in GetAttributes(name, item))
                    {
                        yield return attribute;
                    }
                }
            }
            else if (complex != null)
            {
                foreach (var item in complex.Properties)
                {
                    // The prefix comes from the complex property's usage name, not from the child
                    // item. Each child then adds its own name, so nesting grows the name one
                    // segment per level.
                    string entry = complex.UsageName;
                    // When name is null (the top level of a property set), the usage name is used
                    // alone, without a leading dot.
                    if (name != null)
                    {
                        entry = string.Format("{0}.{1}", name, entry);
                    }

                    foreach (var attribute in GetAttributes(entry, item))
                    {
                        yield return attribute;
                    }
                }
            }
            else if (single != null)
            {
                // A single value ends the recursion. Its full name is the accumulated prefix plus
                // its own name, for example "Outer.Inner.Width".
                string entry = single.Name;
                if (name != null)
                {
                    entry = string.Format("{0}.{1}", name, entry);
                }

                // This is the only place that passes a description through to an attribute.
                yield return new ReferenceObjectAttribute(entry, single.Value, single.Description);
            }
        }

        /// <summary>
        /// Stores the given <paramref name="value"/> in the cache and returns a (possibly) new reference
        /// to a string that contains identical characters.
        /// </summary>
        /// <param name="value">String for the attribute name or attribute set name.</param>
        /// <returns>A (possibly) new reference to a string that contains identical characters.</returns>
        /// <remarks>
        /// This is used to avoid unnecessary new string allocations when the same string literals are
        /// repeatedly used as attribute names.
        /// </remarks>
        private static string CacheString(string value)
        {
            string cachedValue;
            // The first string stored for a given content is returned for every later equal value,
            // so repeated literal names share one instance.
            if (!StringsCache.TryGetValue(value, out cachedValue))
            {
                // The assignment inside the call stores the value and also sets what is returned,
                // so a miss returns the value that was passed in.
                StringsCache.Add(value, cachedValue = value);
            }

            return cachedValue;
        }

        /// <summary>
        /// Contains the names of all valid known IFC profiles.
        /// </summary>
        private static readonly Dictionary<Type, string> profileNames = new Dictionary<Type, string>()
        {
            { typeof(Ifc2X3ArbitraryClosedProfile), "IfcArbitraryClosedProfile" },
            { typeof(Ifc2X3RectangleHollowProfile), "IfcRectangleHollowProfile" },
            { typeof(Ifc2X3RectangleProfile), "IfcRectangleProfile" },
            { typeof(Ifc2X3CircleHollowProfile), "IfcCircleHollowProfile" },
            { typeof(Ifc2X3CircleProfile), "IfcCircleProfile" },
            { typeof(Ifc2X3EllipseProfile), "IfcEllipseProfile" },
            { typeof(Ifc2X3CShapeProfile), "IfcCShapeProfile" },
            { typeof(Ifc2X3IShapeProfile), "IfcIShapeProfile" },
            { typeof(Ifc2X3LShapeProfile), "IfcLShapeProfile" },
            { typeof(Ifc2X3TShapeProfile), "IfcTShapeProfile" },
            { typeof(Ifc2X3UShapeProfile), "IfcUShapeProfile" },
            { typeof(Ifc2X3ZShapeProfile), "IfcZShapeProfile" }
        };

        /// <summary>
        /// Contains the descriptions of all valid known IFC profiles.
        /// </summary>
        private static readonly Dictionary<Type, string> profileDescriptions = new Dictionary<Type, string>()
        {
            { typeof(Ifc2X3ArbitraryClosedProfile), "Arbitrary Closed Profile" },
            { typeof(Ifc2X3RectangleHollowProfile), "Rectangle Hollow Profile" },
            { typeof(Ifc2X3RectangleProfile), "Rectangle Profile" },
            { typeof(Ifc2X3CircleHollowProfile), "Circle Hollow Profile" },
            { typeof(Ifc2X3CircleProfile), "Circle Profile" },
            { typeof(Ifc2X3EllipseProfile), "Ellipse Profile" },
            { typeof(Ifc2X3CShapeProfile), "C Shape Profile" },
            { typeof(Ifc2X3IShapeProfile), "I Shape Profile" },
            { typeof(Ifc2X3LShapeProfile), "L Shape Profile" },
            { typeof(Ifc2X3TShapeProfile), "T Shape Profile" },
            { typeof(Ifc2X3UShapeProfile), "U Shape Profile" },
            { typeof(Ifc2X3ZShapeProfile), "Z Shape Profile" }
        };

        /// <summary>
        /// A cache of strings used for attribute names or attribute set names.
        /// </summary>
        private static readonly Dictionary<string, string> StringsCache = new Dictionary<string, string>();

        /// <summary>
        /// The next attribute set instance identifier to return.
        /// </summary>
        private static int nextIdentifier = 1;
    }
}
