using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.ModelSharingFoundation.Analysis;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ConstrainCheckers;
using Tekla.Reviewer.Primitives;
using Trace = System.Diagnostics.Trace;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	/// <summary>
	/// Work-item that performs clash checking asynchronously.
	/// </summary>
	internal class ClashCheckerWorkItem : IDisposable
	{
		private readonly IEnumerable<IModelInfo> _modelInfos;
		private readonly ClashCheck _engine = new ClashCheck();
		private readonly ISearch _search;
		private readonly ClashingObjectsCriteria _criteria;
		private readonly Action<ConstrainCheckerProgressChangedEventArgs> _onProgressChanged;
		private readonly CancellationToken _cancellationToken;
		private readonly Dictionary<ReferenceObjectId, IModelInfo> _referenceObjectToModelInfo = new Dictionary<ReferenceObjectId, IModelInfo>();
		private readonly TaskCompletionSource<ICollection<Issue>> _tcs = new TaskCompletionSource<ICollection<Issue>>();
		private readonly List<Issue> _issues = new List<Issue>();
		private readonly HashSet<Clash> _clashes = new HashSet<Clash>();

		/// <summary>
		/// Creates a new instance of <see cref="ClashCheckerWorkItem"/>-class.
		/// </summary>
		public ClashCheckerWorkItem(
			ISearch search,
			ClashingObjectsCriteria criteria,
			Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged,
			CancellationToken cancellationToken)
		{
			if (search == null) throw new ArgumentNullException("search");
			if (criteria == null) throw new ArgumentNullException("criteria");

			_criteria = criteria;
			_search = search;
			_onProgressChanged = onProgressChanged;
			_cancellationToken = cancellationToken;

			if (_onProgressChanged != null)
			{
				// Started is reported before the models are read, so a listener sees it even if
				// the constructor then throws.
				_onProgressChanged(ConstrainCheckerProgressChangedEventArgs.Started);
			}

			_modelInfos = _search.Models.ModelInfos.ToList();

			// Create a "backwards" dictionary from reference object to model info.
			foreach (IModelInfo modelInfo in _modelInfos)
			{
				foreach (var referenceObject in modelInfo.ReferenceModel.ReferenceObjects)
				{
					// Dictionary.Add throws on a duplicate id, so the same reference object
					// appearing in two models fails construction.
					_referenceObjectToModelInfo.Add(referenceObject.ReferenceObjectId, modelInfo);
				}
			}
			
			InitializeEngine();
		}

		internal TaskCompletionSource<ICollection<Issue>> TaskCompletionSource
		{
			get { return _tcs; }
		}

		/// <summary>
		/// Fetches results from work-item and notifies constrain checker that project has been modified.
		/// </summary>
		public void FetchResults()
		{
			if (IsDisposed) throw new ObjectDisposedException(ToString());
			// After SetResult, SetException or SetCanceled the task is complete, so later polls do
			// nothing and never set the result twice.
			if (IsCompleted) return;

			try
			{
				if (!IsStarted)
				{
					// The engine is started lazily on the first poll, so construction only
					// configures the classifications.
					IsStarted = _engine.DoClashCheck();
					if (!IsStarted)
						throw new ApplicationException("Clash check engine cannot be instantiated. Is it installed?");
				}

				// Create project modifications for found clashes.
				List<Issue> issuesDetected = new List<Issue>();

				object result;
				while ((result = _engine.PopResult()) != null)
				{
					// Either a single clash object or list of clash objects
					Clash clash = ClashFactory.Create(result, i => i.GetIdentifier(_search.Models.GetModelInfo(i).ModelFile.Identifier + '/'));

					// is clash null or is clash already found?
					if ((clash == null) || (_clashes.Contains(clash)))
						continue;

					// Ignore object clashes that are equal.
					if (!string.IsNullOrEmpty(clash.FirstEntity) &&
					    (object.Equals(clash.FirstEntity, clash.SecondEntity)))
						continue;

					// Filter out unwanted clashes.
					if (clash.ClashType != ClashType.Clash
					    && clash.ClashType != ClashType.Complex
					    && clash.ClashType != ClashType.CutThrough
					    && clash.ClashType != ClashType.ExactMatch
					    && clash.ClashType != ClashType.IsInside
					    && (clash.ClashType != ClashType.MinimumDistance || _criteria.MinimumDistance == null || !_criteria.MinimumDistance.IsEnabled))
						continue;

					// Filter out overlap tollerance clashes
					if (_criteria.OverlapTolerance != null && _criteria.OverlapTolerance.IsEnabled && clash.ClashType == ClashType.Clash && Math.Abs(clash.Distance) <= _criteria.OverlapTolerance.Millimeters)
						continue;

					// Filter out minimum distance tollerance clashes
					if (_criteria.MinimumDistance != null && _criteria.MinimumDistance.IsEnabled && clash.ClashType == ClashType.MinimumDistance && Math.Abs(clash.Distance) >= _criteria.MinimumDistance.Millimeters)
						continue;

					_clashes.Add(clash);

					var clashEntities = new List<string> { clash.FirstEntity };

					// A clash may have only one entity, so an empty second entity is left out of
					// the issue.
					if (!string.IsNullOrEmpty(clash.SecondEntity))
					{
						clashEntities.Add(clash.SecondEntity);
					}
					var projectModification = new Issue
											{
												Entities = clashEntities.ToArray(),
												Details = new ClashDetails {Clash = clash}
											};
					issuesDetected.Add(projectModification);
					// issuesDetected holds only this poll's new issues for progress; _issues
					// accumulates the full result.
					_issues.Add(projectModification);
				}
				
				// Check if all results have been fetched.
				ReportProgress(issuesDetected);

				// The result is set only once the engine has stopped, so IsCompleted stays false
				// while results can still arrive.
				if (!_engine.IsInProgress())
					TaskCompletionSource.SetResult(_issues);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Error while processing results from clash checker: " + e.Message);
				// Any failure completes the task faulted, so no further polling processes results.
				TaskCompletionSource.SetException(e);
				if (_onProgressChanged != null) _onProgressChanged(ConstrainCheckerProgressChangedEventArgs.FinishedEmpty);
			}
		}

		/// <summary>
		/// Cancels current work-item
		/// </summary>
		public void Cancel()
		{
			if (IsDisposed) throw new ObjectDisposedException(ToString());

			_engine.CancelClashCheck();
			// SetCanceled throws if the task is already complete, so cancelling a finished item
			// throws here.
			TaskCompletionSource.SetCanceled();

			if (_onProgressChanged != null)
			{
				_onProgressChanged(ConstrainCheckerProgressChangedEventArgs.FinishedEmpty);
			}
		}

		/// <summary>
		/// Releases all resources consumed by this work-item. Make sure to call this when you're done.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				try
				{
					// Cancel is wrapped because it throws on an already completed task; disposal
					// still releases the engine and marks the item disposed.
					try
					{
						Cancel();
					}
					finally
					{
						_engine.Dispose();
					}
				}
				catch (Exception)
				{
				}
				GC.SuppressFinalize(this);
				IsDisposed = true;
			}
		}

		private void InitializeEngine()
		{
			var createdClassifications = new List<ClashCheckClassification>();

			switch (_criteria.EntitySetsDefinitionType)
			{
				case EntitySetsDefinitionType.Default:
					foreach (var modelInfo in _modelInfos)
					{
						var classification = _engine.CreateClassification();
						createdClassifications.Add(classification);
						AddObjects(modelInfo, Enumerable.Empty<SearchTerm>(), classification);
					}
					break;
				case EntitySetsDefinitionType.Custom:
					// With one distinct set, all matching objects share one classification so they
					// are checked against each other.
					if (_criteria.EntitySets.Distinct().Count() == 1)
					{
						// If only one entity set defined, it's handled in a special way
						// to clash objects within the same entity set. So the set is 
						// created only once and all models' objects are attached to it.
						var classification = _engine.CreateClassification();
						createdClassifications.Add(classification);
						foreach (IModelInfo modelInfo in _modelInfos)
						{
							AddObjects(modelInfo, _criteria.EntitySets.First().Terms, classification);
						}
					}
					else
					{
						// Create a single classification each custom entity set.
						foreach (EntitySelector entitySelector in _criteria.EntitySets)
						{
							var classification = _engine.CreateClassification();
							createdClassifications.Add(classification);
							foreach (IModelInfo modelInfo in _modelInfos)
							{
								AddObjects(modelInfo, entitySelector.Terms, classification);
							}
						}
					}
					break;
			}

			// With several classifications, clashes inside each one are ignored, leaving only
			// clashes between different sets or models.
			if (createdClassifications.Count() > 1)
			{
				// Iterate over every "column" and ignore clashes within classification itself.
				foreach (var createdClassification in createdClassifications)
				{
					_engine.IgnoreClashCheckingByClass(createdClassification, createdClassification);
				}
			}
		}

		private void AddObjects(IModelInfo modelInfo, IEnumerable<SearchTerm> query, ClashCheckClassification classification)
		{
			if (modelInfo == null) throw new ArgumentNullException("modelInfo");
			if (query == null) throw new ArgumentNullException("query");

			// Get objects from search by searching with given query and modelInfo.ReferenceObjects-table. 
			// Add them to ClashCheckClassification based on type (solid/mesh/volume)
			//
			var referenceObjects = modelInfo.ReferenceModel.ReferenceObjects.Where(entity => ToBeIgnored(entity) == false && _search.Match(query, entity)).ToHashSet();

			ReferenceFile modelFile = modelInfo.ReferenceFile;
			Primitives.ModelFile model = modelInfo.ModelFile;

			_engine.AddReferenceObjects(modelFile, new List<KeyValuePair<ReferenceObject, ClashCheckClassification>>(from referenceObject in referenceObjects select new KeyValuePair<ReferenceObject, ClashCheckClassification>(referenceObject, classification)), new PositionVector(model.Position), new UnitVector(model.AxisX.GetNormalized()), new UnitVector(model.AxisY.GetNormalized()), new UnitVector(model.AxisZ.GetNormalized()), model.Scale);
		}

		private static bool ToBeIgnored(ReferenceObject referenceObject)
		{
			if (referenceObject == null) throw new ArgumentNullException("referenceObject");
			// Objects without a class are never ignored.
			if (referenceObject.ReferenceObjectClass == null) return false;

			return referenceObject.ReferenceObjectClass.Format == ReferenceObjectFormat.Ifc
			       && (ReferenceObjectTypeIfc) referenceObject.ReferenceObjectClass.TypeInFormat == ReferenceObjectTypeIfc.IfcSpace;
		}

		private void ReportProgress(ICollection<Issue> issuesDetected)
		{
			// Report how many percentages are complete.
			if (_onProgressChanged != null)
			{
				int percent;
				if (!IsStarted)
				{
					percent = 0;
				}
				else
				{
					// Integer percentage of tests done, e.g. 37 of 200 tests gives 18; zero total
					// tests reports 0 and a finished engine reports 100.
					percent = _engine.IsInProgress() ? (_engine.TotalTests == 0 ? 0 : (_engine.TestsDone * 100)/_engine.TotalTests) : 100;
				}
				_onProgressChanged(new ConstrainCheckerProgressChangedEventArgs(percent, issuesDetected));
			}
		}

		private bool IsStarted { get; set; }

		/// <summary>
		/// A value indicating whether work item has been completed. This means that all results have been fetched and processed.
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return TaskCompletionSource.Task.IsCompleted;
			}
		}

		public CancellationToken CancellationToken
		{
			get { return _cancellationToken; }
		}

		private Boolean IsDisposed { get; set; }
    }
}
