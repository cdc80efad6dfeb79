/*
 * Mirrors the models reported by the imported IModelParts into two read-only collections, one of
 * model files and one of per-model info, and answers attribute queries through those parts. Once
 * the import is set, it subscribes to loaded, removed and ready notifications and then adds the
 * models already loaded. Adding skips a model file that is already known, so a model reported both
 * ways appears once. Attribute values are turned into text with the current culture; GetAttributes
 * keeps a null text for a null value, while the value lists drop it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The models loaded in the workspace (<see cref="IModelParts"/>) seen by model file and by
    /// object, with the objects' attributes as text.
    /// </summary>
    [Export(typeof(IModels))]
    public sealed class Models : IModels, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Changed only through Added and the Removed handler; callers see them through the
        /// read-only wrappers built in the constructor.
        /// </summary>
        private readonly ObservableCollection<ModelFile> modelFiles = new ObservableCollection<ModelFile>();
        private readonly ObservableCollection<IModelInfo> modelInfos = new ObservableCollection<IModelInfo>();

        public Models()
        {
            ModelFiles = new ReadOnlyObservableCollection<ModelFile>(modelFiles);
            ModelInfos = new ReadOnlyObservableCollection<IModelInfo>(modelInfos);
        }

        public event EventHandler AllLoaded;

        public event EventHandler<ModelFileEventArgs> Removed;

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        public ReadOnlyObservableCollection<ModelFile> ModelFiles { get; private set; }

        public ReadOnlyObservableCollection<IModelInfo> ModelInfos { get; private set; }

        public void OnImportsSatisfied()
        {
            // Subscribing before the loop below means a model loaded in between is still reported,
            // and Added ignores it if the loop also reaches it.
            ModelParts.Loaded += (s, e) => Added(e.Value);
            ModelParts.Removed += (s, e) =>
            {
                // Matched by model file; a model never added here is ignored and raises nothing.
                var info = modelInfos.FirstOrDefault(i => i.ModelFile == e.Value.ModelFile);
                if (info == null)
                    return;
                modelInfos.Remove(info);
                modelFiles.Remove(info.ModelFile);
                Removed.Raise(this, new ModelFileEventArgs(info.ModelFile));
            };
            // AllLoaded is raised each time the parts report Ready.
            ModelParts.Ready += (s, e) => AllLoaded.Raise(this, EventArgs.Empty);
            foreach (var model in ModelParts.LoadedModels)
                Added(model);
        }

        public IModelInfo GetModelInfo(ModelFile modelFile)
        {
            return modelInfos.FirstOrDefault(i => i.ModelFile == modelFile);
        }

        public IModelInfo GetModelInfo(ReferenceObject referenceObject)
        {
            var part = ModelParts.GetPart(referenceObject);
            // Null when no part holds the object.
            return part == null ? null : GetModelInfo(part.Model.ModelFile);
        }

        public ReferenceObject GetReferenceObject(string identifier)
        {
            // Takes the first part found for the identifier, or null when there is none.
            return ModelParts.GetParts(identifier).Select(i => i.ReferenceObject).FirstOrDefault();
        }

        /// <summary>
        /// Attribute names and values as text; of two attributes with one name the first counts.
        /// </summary>
        public IDictionary<string, string> GetAttributes(ReferenceObject referenceObject)
        {
            var attributes = new Dictionary<string, string>();
            foreach (var attribute in AttributesOf(referenceObject))
            {
                // Names compare case-sensitively, so "Name" and "name" stay separate keys.
                if (!attributes.ContainsKey(attribute.Name))
                    attributes.Add(attribute.Name, Text(attribute));
            }
            return attributes;
        }

        public IEnumerable<string> GetAttributeNames()
        {
            return AllAttributes().Select(i => i.Name).Distinct();
        }

        public IEnumerable<string> GetAttributeNames(string attributeValue)
        {
            // A null attributeValue matches attributes whose value is null.
            return AllAttributes().Where(i => Text(i) == attributeValue).Select(i => i.Name).Distinct();
        }

        public IEnumerable<string> GetAttributeValues()
        {
            return AllAttributes().Select(Text).Where(i => i != null).Distinct();
        }

        public IEnumerable<string> GetAttributeValues(ReferenceObject referenceObject)
        {
            // Unlike the overall list, this one keeps duplicates.
            return AttributesOf(referenceObject).Select(Text).Where(i => i != null);
        }

        internal static string Text(ReferenceObjectAttribute attribute)
        {
            // For example, a double 1.5 becomes "1,5" under a culture that uses a decimal comma.
            return attribute.Value == null ? null : Convert.ToString(attribute.Value, CultureInfo.CurrentCulture);
        }

        private IEnumerable<ReferenceObjectAttribute> AttributesOf(ReferenceObject referenceObject)
        {
            var part = ModelParts.GetPart(referenceObject);
            return part == null ? Enumerable.Empty<ReferenceObjectAttribute>() : part.Attributes;
        }

        private IEnumerable<ReferenceObjectAttribute> AllAttributes()
        {
            return ModelParts.AttributeSets.SelectMany(i => i.Attributes);
        }

        private void Added(Model model)
        {
            if (GetModelInfo(model.ModelFile) != null)
                return;
            modelInfos.Add(new ModelInfo(model));
            modelFiles.Add(model.ModelFile);
        }

        private sealed class ModelInfo : IModelInfo
        {
            private readonly Model model;

            public ModelInfo(Model model)
            {
                this.model = model;
                // The reference model is built once, when the info is created, while the other
                // properties read through to the model each time.
                ReferenceModel = new ReferenceModel(model);
            }

            public ModelFile ModelFile { get { return model.ModelFile; } }

            public ModelGroup ModelGroup { get { return model.ModelGroup; } }

            public ReferenceFile ReferenceFile { get { return model.ReferenceFile; } }

            public ReferenceModel ReferenceModel { get; private set; }
        }
    }
}
