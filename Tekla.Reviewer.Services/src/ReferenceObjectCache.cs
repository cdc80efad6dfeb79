/*
 * Keeps an index of reference models and their reference objects, exported through MEF as
 * IReferenceObjects. Once imports are satisfied it follows the model parts service, adding a
 * ReferenceModel for each loaded model and removing the matching one when a model is removed,
 * raising Added and Removed in step. Each model gets its own dictionary from object identifier to
 * object, which the string indexer searches across all models. The Find and lookup methods ask
 * each model in turn and join the results lazily.
 */
namespace Tekla.Reviewer.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;

	using Tekla.ModelSharingFoundation.Data;
	using Tekla.Reviewer.Primitives;

	[Export(typeof(IReferenceObjects))]
	public class ReferenceObjectCache:
		IReferenceObjects, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Holds each model once; Add and Remove use the set's return value to decide whether to
		/// index and raise events.
		/// </summary>
		private readonly HashSet<ReferenceModel> referenceModels =
			new HashSet<ReferenceModel>();

		/// <summary>
		/// One identifier dictionary per model, kept in step with referenceModels so removing a
		/// model also drops its identifiers.
		/// </summary>
		private readonly Dictionary<ReferenceModel, Dictionary<string, ReferenceObject>> identifierToReferenceObject =
			new Dictionary<ReferenceModel, Dictionary<string, ReferenceObject>>();

		[Import(typeof(IModelParts))]
		public IModelParts ModelParts { private get; set; }

		/// <summary>
		/// Models already loaded are indexed, and then each one as the model parts service loads or removes it.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.ModelParts.Loaded += (s, e) => this.Add(new ReferenceModel(e.Value), e.Value.ModelFile);
			// If no indexed model wraps the removed model, FirstOrDefault gives null and Remove
			// finds nothing to remove.
			this.ModelParts.Removed += (s, e) => this.Remove(this.referenceModels.FirstOrDefault(i => i.Model == e.Value));
			foreach(var model in this.ModelParts.LoadedModels)
			{
				this.Add(new ReferenceModel(model), model.ModelFile);
			}
		}

		public void Dispose()
		{
			// Models are disposed before Clear raises Removed for each of them.
			foreach(var referenceModel in this.referenceModels)
			{
				referenceModel.Dispose();
			}
			this.Clear();
		}

		public void Clear()
		{
			// Iterates a copy because the loop removes from the set it would otherwise be
			// enumerating.
			foreach(var referenceModel in this.referenceModels.ToArray())
			{
				this.referenceModels.Remove(referenceModel);
				this.identifierToReferenceObject.Remove(referenceModel);
				this.Removed.Raise(this, new ReferenceModelEventArgs(referenceModel));
			}
		}

		public void Add(ReferenceModel referenceModel, ModelFile modelFile = null)
		{
			// A model already present is ignored: no reindexing and no Added event.
			if(this.referenceModels.Add(referenceModel))
			{
				// With a model file, its identifier plus a slash is passed to GetIdentifier;
				// without one, null is passed.
				string modelFileName =
					modelFile == null
						? null
						: modelFile.Identifier + '/';
				var dictionary = this.identifierToReferenceObject.GetOrAdd(referenceModel);
				foreach(var referenceObject in referenceModel.ReferenceObjects)
				{
					// Within one model, a later object with the same identifier replaces the
					// earlier one.
					dictionary[referenceObject.GetIdentifier(modelFileName)] = referenceObject;
				}
				this.Added.Raise(this, new ReferenceModelEventArgs(referenceModel));
			}
		}

		public void Remove(ReferenceModel referenceModel)
		{
			if(this.referenceModels.Remove(referenceModel))
			{
				this.identifierToReferenceObject.Remove(referenceModel);
				this.Removed.Raise(this, new ReferenceModelEventArgs(referenceModel));
			}
		}

		public event EventHandler<ReferenceModelEventArgs> Added;
		public event EventHandler<ReferenceModelEventArgs> Removed;

		public IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttribute, bool> predicate)
		{
			return this.referenceModels.SelectMany(i => i.Find(predicate));
		}

		public IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttributeSet, bool> predicate)
		{
			return this.referenceModels.SelectMany(i => i.Find(predicate));
		}

		public ReferenceModel GetReferenceModel(ReferenceObject referenceObject)
		{
			// Returns the first model that contains the object, or null when none does.
			return this.referenceModels.FirstOrDefault(model => model.ContainsReferenceObject(referenceObject));
		}

		public IEnumerable<ReferenceObjectAttributeSet> GetReferenceObjectAttributeSets(ReferenceObject referenceObject)
		{
			return this.referenceModels.SelectMany(i => i.GetReferenceObjectAttributeSets(referenceObject));
		}

		public IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceObjectAttributeSet referenceObjectAttributeSet)
		{
			return this.referenceModels.SelectMany(i => i.GetReferenceObjects(referenceObjectAttributeSet));
		}

		public IEnumerable<ReferenceObject> this[string identifier]
		{
			get
			{
				// Yields at most one object per model, from each model whose dictionary holds the
				// identifier; the query runs only when enumerated, so it sees models added
				// afterwards.
				return
					this.identifierToReferenceObject
						.Values
						.Select(dictionary => new
												{
													dictionary,
													referenceObject = dictionary.GetValueOrDefault(identifier)
												})
						.Where(e => e.referenceObject != null)
						.Select(e => e.referenceObject);
			}
		}

		public IEnumerable<ReferenceModel> ReferenceModels
		{
			get
			{
				// Yielding item by item keeps callers from casting back to the set; the set must
				// not change while this is being enumerated.
				foreach(var referenceModel in this.referenceModels)
				{
					yield return referenceModel;
				}
			}
		}

		public IEnumerable<ReferenceObject> ReferenceObjects
		{
			get
			{
				return this.referenceModels.SelectMany(i => i.ReferenceObjects);
			}
		}

		public IEnumerable<ReferenceObjectAttributeSet> ReferenceObjectAttributeSets
		{
			get
			{
				return this.referenceModels.SelectMany(i => i.ReferenceObjectAttributeSets);
			}
		}
	}
}
