/*
 * Answers model part and model queries by reading an imported model-parts store, with one
 * project-data lookup for model group filters. GetParts starts from every stored part and narrows
 * the sequence once per filter descriptor, so the descriptors combine as a logical AND. The
 * returned query is deferred and runs only when the caller enumerates it. GetPart and Models pass
 * straight through to the store.
 */
namespace Tekla.Reviewer.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;

    [Export(typeof(IModelPartsSource))]
    internal class ModelPartsSource :
        IModelPartsSource
    {
        #region Implementation Of IModelPartsSource

        /// <summary>
        /// An empty descriptor list returns every part. Any property or operator not handled below
        /// throws NotSupportedException while the query is being built, before anything is
        /// enumerated.
        /// </summary>
        public IEnumerable<ModelPart> GetParts(CompositeFilterDescriptor filter)
        {
            if (filter == null) throw new ArgumentNullException("filter");

            var parts = ModelParts.Parts;
            foreach (var filterDescriptor in filter.FilterDescriptors)
            {
                if (string.Equals(filterDescriptor.Property, ModelPartProperties.Identifier))
                {
                    if (filterDescriptor.Operator == FilterOperator.Contains || filterDescriptor.Operator == FilterOperator.In)
                    {
                        // A value that is not a string sequence gives an empty set, so the filter
                        // then matches no parts. Matching is ordinal and case-sensitive: for
                        // example, {"A1","B2"} keeps only the parts whose Identifier is exactly
                        // "A1" or "B2".
                        var identifiers = filterDescriptor.Value as IEnumerable<string> ?? Enumerable.Empty<string>();
                        var identifiersSet = new HashSet<string>(identifiers, StringComparer.Ordinal);
                        parts = from part in parts
                                where identifiersSet.Contains(part.Identifier)
                                select part;
                    }
                    else if (filterDescriptor.Operator == FilterOperator.Equal)
                    {
                        // object.Equals only matches an equal string here, so a value of another
                        // type never matches. A null value matches the parts whose Identifier is
                        // null.
                        parts = from part in parts
                                where object.Equals(part.Identifier, filterDescriptor.Value)
                                select part;
                    }
                    else
                    {
                        throw new NotSupportedException("Not supported operator for the property.");
                    }
                }
                else if (string.Equals(filterDescriptor.Property, ModelPartProperties.ModelFileIdentifier))
                {
                    if (filterDescriptor.Operator == FilterOperator.Equal)
                    {
                        parts = from part in parts
                                where object.Equals(part.Model.ModelFile.Identifier, filterDescriptor.Value)
                                select part;
                    }
                    else
                    {
                        throw new NotSupportedException("Not supported operator for the property.");
                    }
                }
                else if (string.Equals(filterDescriptor.Property, ModelPartProperties.ModelGroupIdentifier))
                {
                    if (filterDescriptor.Operator == FilterOperator.Equal)
                    {
                        // Nothing sets Model.ModelGroup; a group's model files are the project's links from it.
                        var modelFiles = new HashSet<string>(ProjectData.FindLinkTargets(LinkTypeNames.ModelFiles, filterDescriptor.Value as string));
                        // A value that is not a string reaches FindLinkTargets as null. The set is
                        // built once, when GetParts is called, not when the query is enumerated.
                        parts = from part in parts
                                where modelFiles.Contains(part.Model.ModelFile.Identifier)
                                select part;
                    }
                    else
                    {
                        throw new NotSupportedException("Not supported operator for the property.");
                    }
                }
                else
                {
                    throw new NotSupportedException("Not supported property.");
                }
            }

            return parts;
        }

        public ModelPart GetPart(ReferenceObject referenceObject)
        {
            return ModelParts.GetPart(referenceObject);
        }

        public IEnumerable<Model> Models
        {
            get { return ModelParts.Models; }
        }

        #endregion

        /// <summary>
        /// MEF sets both imports through property injection, so composition must finish before any
        /// member above is called.
        /// </summary>
        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }
    }
}
