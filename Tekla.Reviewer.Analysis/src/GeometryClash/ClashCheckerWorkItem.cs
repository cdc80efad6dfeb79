namespace Tekla.Reviewer.Analysis.GeometryClash
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Tekla.Reviewer.Primitives;

	/// <summary>
	/// Clash.NET engine wrapper
	/// </summary>
	internal class ClashCheckerWorkItem : IDisposable
	{
		#region Fields
		private readonly IModelPartsSource _modelPartsSource;
		private readonly ModelSharingFoundation.Analysis.ClashCheck _engine = new ModelSharingFoundation.Analysis.ClashCheck();
		private readonly ClashCriteria _constraint;
		private readonly Action<ModelCheckerProgressChangedEventArgs> _onProgressChanged;
		private readonly CancellationToken _cancellationToken;
		private readonly TaskCompletionSource<IEnumerable<Issue>> _tcs = new TaskCompletionSource<IEnumerable<Issue>>();

		/// <summary>
		/// Holds original issues so that we don't generate duplicates.
		/// Duplicates usually show up with even the latest Engine release.
		/// </summary>
		private readonly HashSet<Clash> _clashes = new HashSet<Clash>(new IssueComparer());
		#endregion

		public ClashCheckerWorkItem(
			IModelPartsSource modelPartsSource,
			ClashCriteria constraint,
			Action<ModelCheckerProgressChangedEventArgs> onProgressChanged,
			CancellationToken cancellationToken)
		{
			if (modelPartsSource == null)
			{
				throw new ArgumentNullException("modelPartsSource");
			}

			if (constraint == null)
			{
				throw new ArgumentNullException("constraint");
			}

			_constraint = constraint;
			_modelPartsSource = modelPartsSource;
			_onProgressChanged = onProgressChanged;
			_cancellationToken = cancellationToken;

			// Started is reported before the engine is initialized, so a constructor failure can
			// follow a Started event.
			if (_onProgressChanged != null)
			{
				_onProgressChanged(ModelCheckerProgressChangedEventArgs.Started);
			}

			// Loading parts and configuring classifications happens here, so construction can be
			// slow and can throw.
			InitializeEngine();
		}

		private bool IsStarted { get; set; }

		public bool IsCompleted
		{
			get
			{
				return TaskCompletionSource.Task.IsCompleted;
			}
		}

		/// <summary>
		/// The TaskCompletionSource object to control Task returned to user by the clash checker working item.
		/// </summary>
		internal TaskCompletionSource<IEnumerable<Issue>> TaskCompletionSource
		{
			get
			{
				return _tcs;
			}
		}

		public CancellationToken CancellationToken
		{
			get
			{
				return _cancellationToken;
			}
		}

		/// <summary>
		/// Analyses results and updates the processed issues list. Might start the process in Clash.NET and report the progress.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">ClashChecker working item has been Disposed.</exception>
		public void FetchResults()
		{
			// Every public call except Dispose throws once disposed.
			if (IsDisposed)
			{
				throw new ObjectDisposedException(ToString());
			}

			// If we already completed by calling Cancel() for example, no need to do more operations
			if (IsCompleted)
			{
				return;
			}

			try
			{
				// The engine run is started lazily on the first FetchResults call and only once.
				if (IsStarted == false)
				{
					if (_engine.DoClashCheck() == false)
					{
						throw new ApplicationException("Clash check engine cannot be instantiated. Is it installed?");
					}

					IsStarted = true;
				}

				List<Issue> issuesDetectedInThisPass = new List<Issue>();
				object result;
				while ((result = _engine.PopResult()) != null)
				{
					// Engine part ids are mapped to part identifiers. An unrecognized result
					// yields null and is logged and skipped.
					Clash clash = ClashFactory.Create(result, id => _modelPartsSource.GetPart(id).Identifier);
					if (clash == null)
					{
						// We couldn't recognize the result object
						DebugOutput.WriteLine(this, "Failed to recognize result, item ignored: {0}", result);
						continue;
					}

					// _clashes persists across FetchResults calls and uses IssueComparer, so a
					// clash popped in a later pass that equals an earlier one is not reported
					// again.
					if (_clashes.Contains(clash))
					{
						// We alredy have an issue exactly like this one
						continue;
					}

					// Identifiers can be null because user-defined parts doesn't have them.
					if (!String.IsNullOrEmpty(clash.FirstEntity) && Object.Equals(clash.FirstEntity, clash.SecondEntity))
					{
						// Both entities are equal, skip this result.
						continue;
					}

					// Violation results count only when a minimum distance is enabled. Any other
					// clash type is always dropped.
					var isReportedType = clash.ClashType == ClashType.ClashWithTolerance ||
						clash.ClashType == ClashType.ClashWithSplitting ||
						clash.ClashType == ClashType.CutClash ||
						clash.ClashType == ClashType.ExactMatch ||
						clash.ClashType == ClashType.Containment ||
						(clash.ClashType == ClashType.MinimumDistance && _constraint.MinimumDistance != null && _constraint.MinimumDistance.IsEnabled);

					if (!isReportedType)
					{
						continue;
					}

					// Direct clashes whose absolute distance is within the tolerance are dropped.
					// For example, with a 2 mm tolerance a distance of -1.5 is skipped and -2.5 is
					// reported.
					if (clash.ClashType == ClashType.ClashWithTolerance && _constraint.OverlapTolerance != null && _constraint.OverlapTolerance.IsEnabled && Math.Abs(clash.Distance) <= _constraint.OverlapTolerance.Millimeters)
					{
						// Skip direct clashes if their distance is less than tolerance
						continue;
					}

					// A violation is kept only when it is closer than the minimum. For example,
					// with a 50 mm minimum a distance of 30 is reported and 60 is skipped.
					if (clash.ClashType == ClashType.MinimumDistance && _constraint.MinimumDistance != null && _constraint.MinimumDistance.IsEnabled && Math.Abs(clash.Distance) >= _constraint.MinimumDistance.Millimeters)
					{
						// Skip distance violations that keep the required minimum distance
						continue;
					}

					_clashes.Add(clash);
					issuesDetectedInThisPass.Add(clash);
				}

				ReportProgress(issuesDetectedInThisPass);

				// The task completes only once the engine stops. The result is the whole
				// accumulated set, not just this pass.
				if (_engine.IsInProgress() == false)
				{
					// If _engine is not in progress, we are already finished
					TaskCompletionSource.SetResult(_clashes);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Error while processing results from clash checker: " + ex.Message);
				// After SetException the task is completed, so later FetchResults calls return
				// early instead of touching the engine.
				TaskCompletionSource.SetException(ex);
				if (_onProgressChanged != null)
				{
					_onProgressChanged(ModelCheckerProgressChangedEventArgs.FinishedEmpty);
				}
			}
		}

		/// <summary>
		/// Cancel the working item. This work item is unusable after Cancel is called.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">ClashChecker working item has been Disposed.</exception>
		public void Cancel()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(ToString());
			}

			if (_engine.IsInProgress())
			{
				_engine.CancelClashCheck();
			}

			// SetCanceled throws if the task is already completed. Dispose therefore calls Cancel
			// only while IsCompleted is false.
			TaskCompletionSource.SetCanceled();

			if (_onProgressChanged != null)
			{
				_onProgressChanged(ModelCheckerProgressChangedEventArgs.FinishedEmpty);
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (IsDisposed == false)
			{
				// Exceptions from Cancel or engine disposal are swallowed, so IsDisposed is still
				// set and Dispose runs its body only once.
				try
				{
					if (!IsCompleted)
					{
						Cancel();
					}

					_engine.Dispose();
				}
				catch (Exception)
				{
					// Don't assert anything here, just ignore all exceptions and go forth
				}

				GC.SuppressFinalize(this);
				IsDisposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Initialize Clash.NET engine object
		/// </summary>
		private void InitializeEngine()
		{
			using (new Tekla.Diagnostics.PerformanceTracer("ClashCheckerWorkItem.InitializeEngine"))
			{
				List<ModelSharingFoundation.Analysis.ClashCheckClassification> constraintClassification = new List<ModelSharingFoundation.Analysis.ClashCheckClassification>();
				List<ModelSharingFoundation.Analysis.ClashCheckClassification> constraintIgnoreClassification = new List<ModelSharingFoundation.Analysis.ClashCheckClassification>();

				// Clash.NET supports only classification-vs-classification clash check.
				// Enumarate all CompositeFilterDescriptors to recreate compatibility with custom filters.

				foreach (CompositeFilterDescriptor compositeFilter in _constraint.CompositeFilterDescriptors.Distinct())
				{
					var classification = _engine.CreateClassification();
					var classificationIgnore = _engine.CreateClassification();

					constraintClassification.Add(classification);
					constraintIgnoreClassification.Add(classificationIgnore);

					// refObjects is a lazy query, so GetParts is enumerated again by GetRebars and
					// by each later use.
					var refObjects = _modelPartsSource.GetParts(compositeFilter)
									.Select(part => new KeyValuePair<ModelSharingFoundation.Data.ReferenceObject, ModelSharingFoundation.Analysis.ClashCheckClassification>(part.ReferenceObject, classification));

					// Take out all rebars from the collection.
					List<ModelSharingFoundation.Data.ReferenceObject> rebarsInSet =
						GetRebars(refObjects);

					// Parts matched by GetRebars are removed here unless IncludeRebars is set,
					// before ToBeIgnored is applied.
					var notRebarsInSet =
						refObjects.Where(r => _constraint.IncludeRebars || !(rebarsInSet.Contains(r.Key)));


					// Add reference objects per model. The Engine needs this for orientated positions,
					//  since those are relative to the model.
					var classificationToReferenceObjects =
						notRebarsInSet.ToLookup(pair => _modelPartsSource.GetPart(pair.Key).Model);

					AddObjectsUsingGroup(classificationToReferenceObjects);
				}

				// Tell the engine to ignore classification-vs-classification checking.
				for (int i = 0; i < constraintIgnoreClassification.Count; i++)
				{
					// j starts at i, so every unordered pair of ignore classifications is
					// registered once, including each one paired with itself. No parts are added
					// under these classifications.
					for (int j = i; j < constraintIgnoreClassification.Count; j++)
					{
						_engine.IgnoreClashCheckingByClass(constraintIgnoreClassification[i], constraintIgnoreClassification[j]);
					}
				}

				foreach (var classification in constraintIgnoreClassification)
				{
					// Tell the engine to ignore class-vs-same class checking.
					_engine.IgnoreClashCheckingByClass(classification, classification);
				}
				// With more than one classification, objects are only checked against other classifications.
				if (constraintClassification.Count() > 1)
				{
					// With two or more filter groups, same-class pairs are ignored, so parts are
					// only tested against parts of other groups. With a single group, that group
					// is tested against itself.
					foreach (var classification in constraintClassification)
					{
						// Tell the engine to ignore class-vs-same class checking.
						_engine.IgnoreClashCheckingByClass(classification, classification);
					}
				}
			}
		}

		private void AddObjectsUsingGroup(ILookup<Model, KeyValuePair<ModelSharingFoundation.Data.ReferenceObject, ModelSharingFoundation.Analysis.ClashCheckClassification>> classificationToReferenceObjects)
		{
			foreach (var model in classificationToReferenceObjects)
			{
				AddObjects(model.Key, model);
			}
		}

		// Returns a list of Rebar Reference objects from the conditions set
		private static List<ModelSharingFoundation.Data.ReferenceObject> GetRebars(IEnumerable<KeyValuePair<ModelSharingFoundation.Data.ReferenceObject, ModelSharingFoundation.Analysis.ClashCheckClassification>> refObjects)
		{
			// Objects with no class are never treated as rebars. Format and type are compared by
			// their string names.
			return refObjects.Where(item => item.Key.ReferenceObjectClass != null)
				.Where(item => item.Key.ReferenceObjectClass.Format.ToString().Equals("Ifc"))
				.Where(item => item.Key.ReferenceObjectClass.TypeInFormat.ToString().Equals("ReinforcingBar"))
				.Select(item => item.Key).ToList();
		}

		/// <summary>
		/// Adds all reference objects to Clash.NET engine..
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// model or referenceObjects is null.
		/// </exception>
		private void AddObjects(Model model, IEnumerable<KeyValuePair<ModelSharingFoundation.Data.ReferenceObject, ModelSharingFoundation.Analysis.ClashCheckClassification>> referenceObjects)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			if (referenceObjects == null)
			{
				throw new ArgumentNullException("referenceObjects");
			}


			var modelFile = model.ModelFile;

			// The axes are normalized before being wrapped as unit vectors. Objects rejected by
			// ToBeIgnored never reach the engine.
			_engine.AddReferenceObjects(
				model.ReferenceFile,
				referenceObjects.Where(pair => !ToBeIgnored(pair.Key)),
				new ModelSharingFoundation.Data.PositionVector(modelFile.Position),
				new ModelSharingFoundation.Data.UnitVector(modelFile.AxisX.GetNormalized()),
				new ModelSharingFoundation.Data.UnitVector(modelFile.AxisY.GetNormalized()),
				new ModelSharingFoundation.Data.UnitVector(modelFile.AxisZ.GetNormalized()),
				modelFile.Scale);
		}

		/// <summary>
		/// Checks if the reference object type is one that needs to be ignored from the clash analysis.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// referenceObject is NULL.
		/// </exception>
		private bool ToBeIgnored(ModelSharingFoundation.Data.ReferenceObject referenceObject)
		{
			if (referenceObject == null)
			{
				throw new ArgumentNullException("referenceObject");
			}
			// Objects without a class are always passed to the engine.
			if (referenceObject.ReferenceObjectClass == null)
			{
				// Series of unit tests depend on this being included even though it's not Ifc object.
				// This should be fixed. Engine should guarantee to deliver valid reference objects.
				return false;
			}

			// Rebars are not included in constraint
			if (_constraint.IncludeRebars == false)
			{
				// When rebars are excluded, IFC slabs, walls and building element proxies are
				// ignored as well as reinforcing bars.
				return (referenceObject.ReferenceObjectClass.Format == ModelSharingFoundation.Data.ReferenceObjectFormat.Ifc &&
					((ModelSharingFoundation.Data.ReferenceObjectTypeIfc)referenceObject.ReferenceObjectClass.TypeInFormat == ModelSharingFoundation.Data.ReferenceObjectTypeIfc.Slab ||
					(ModelSharingFoundation.Data.ReferenceObjectTypeIfc)referenceObject.ReferenceObjectClass.TypeInFormat == ModelSharingFoundation.Data.ReferenceObjectTypeIfc.Wall ||
					(ModelSharingFoundation.Data.ReferenceObjectTypeIfc)referenceObject.ReferenceObjectClass.TypeInFormat == ModelSharingFoundation.Data.ReferenceObjectTypeIfc.BuildingElementProxy ||
					(ModelSharingFoundation.Data.ReferenceObjectTypeIfc)referenceObject.ReferenceObjectClass.TypeInFormat == ModelSharingFoundation.Data.ReferenceObjectTypeIfc.ReinforcingBar));
			}

			// Otherwise only IFC reinforcing bars are ignored, and only if fasteners are excluded.
			// When both flags are true nothing is ignored.
			return ((_constraint.IncludeRebars == false || _constraint.IncludeFasteners == false) &&
				(referenceObject.ReferenceObjectClass.Format == ModelSharingFoundation.Data.ReferenceObjectFormat.Ifc &&
				((ModelSharingFoundation.Data.ReferenceObjectTypeIfc)referenceObject.ReferenceObjectClass.TypeInFormat == ModelSharingFoundation.Data.ReferenceObjectTypeIfc.ReinforcingBar)));
		}

		/// <summary>
		/// Invokes user progress event.
		/// </summary>
		private void ReportProgress(ICollection<Issue> issuesDetected)
		{
			if (_onProgressChanged != null)
			{
				int progress;
				// Progress is 0 before DoClashCheck has run and 100 once the engine is no longer
				// in progress.
				if (!IsStarted)
				{
					progress = 0;
				}
				else if (!_engine.IsInProgress())
				{
					progress = 100;
				}
				else
				{
					// If _engine has results, but is still processing, we are in the middle of pass. Try to give the user something to look at.
					progress = _engine.TotalTests == 0 ? 0 : (_engine.TestsDone * 100) / _engine.TotalTests;
				}

				var eventArgs = new ModelCheckerProgressChangedEventArgs(progress, issuesDetected);
				_onProgressChanged(eventArgs);
			}
		}

		#region Destructor

		private bool IsDisposed { get; set; }

		#endregion Destructor
	}
}
