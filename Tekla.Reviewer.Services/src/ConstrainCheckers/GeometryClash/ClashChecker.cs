/*
 * Runs clash checks for clashing-object criteria by queuing one work item per request and polling
 * the queue from a dispatcher timer. StartNew wraps the criteria, progress callback, token and the
 * imported Search in a work item and returns that item's task. Each tick drops cancelled items,
 * then calls FetchResults on the head item only, so items are served in arrival order. The timer
 * runs only while the queue holds items, and IsBusy reports that state. CancelAll and Dispose stop
 * the timer and cancel every queued task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	[Export(typeof(Reviewer.ConstrainCheckers.IConstrainCheckerProvider))]
	public sealed class ClashChecker : Reviewer.ConstrainCheckers.IConstrainCheckerProvider,
		INotifyPropertyChanged,
		IDisposable

	{

		/// <summary>
		/// Shared by StartNew, the timer tick and CancelAll; the head item is the one being polled.
		/// </summary>
		private readonly List<ClashCheckerWorkItem> _workQueue =
			new List<ClashCheckerWorkItem>();

		/// <summary>
		/// Ticks every 0.3 seconds; enabled exactly while items wait, which IsBusy reads directly.
		/// </summary>
		private readonly System.Windows.Threading.DispatcherTimer _timer =
			new System.Windows.Threading.DispatcherTimer()
			{
				Interval = TimeSpan.FromSeconds(0.3)
			};

		static ClashChecker()
		{
			IsClashEngineAvailable = true;
		}

		public static bool IsClashEngineAvailable { get; private set; }

		public ClashChecker()
		{
			this._timer.Tick += this.OnTimerTick;
		}

		public bool Supports(Reviewer.Primitives.ConstrainCriteria criteria)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// The engine flag is set true in the static constructor, so only the criteria type
			// decides here.
			return criteria is
				ClashingObjectsCriteria && IsClashEngineAvailable;
		}

		public Task<ICollection<Reviewer.Primitives.Issue>> StartNew(
			Reviewer.Primitives.ConstrainCriteria criteria,
			Action<Reviewer.ConstrainCheckers.ConstrainCheckerProgressChangedEventArgs> onProgressChanged,
			System.Threading.CancellationToken cancellationToken)
		{
			if (this.IsDisposed)
			{
				throw new ObjectDisposedException(this.ToString());
			}

			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			if (!this.Supports(criteria))
			{
				throw new NotSupportedException(
					"Not supported constrain criteria.");
			}

			var item = new ClashCheckerWorkItem(
				this.Search,
				criteria as ClashingObjectsCriteria,
				onProgressChanged,
				cancellationToken);

			// If the token is already cancelled, Schedule cancels the task at once and never
			// queues the item.
			this.Schedule(item);

			return item.TaskCompletionSource.Task;
		}

		public void CancelAll()
		{
			if (this.IsDisposed)
			{
				throw new ObjectDisposedException(this.ToString());
			}

			if (this.IsBusy == false)
			{
				return;
			}

			this._timer.Stop();

			foreach (var item in this._workQueue)
			{
				// Each item gets its own try, so one throwing item does not stop the rest from
				// being cancelled.
				try
				{
					item.Cancel();
					item.TaskCompletionSource.SetCanceled();
					item.Dispose();
				}
				catch (Exception)
				{
				}
			}

			this._workQueue.Clear();

			this.OnPropertyChanged("IsBusy");
		}

		#region Events & event handlers

		private void OnTimerTick(
			object sender,
			EventArgs e)
		{
			// Iterates a snapshot because removing items from the list while enumerating it would
			// throw.
			foreach (var item in
				this._workQueue.ToArray().Where(wi => wi.CancellationToken.IsCancellationRequested))
			{
				item.Cancel();
				this._workQueue.Remove(item);
			}

			var workItem =
				this._workQueue.FirstOrDefault();

			if (workItem != null)
			{
				workItem.FetchResults();

				// An unfinished head stays queued and is polled again on the next tick.
				if (workItem.IsCompleted)
				{
					this._workQueue.Remove(workItem);
				}
			}

			if (this._workQueue.Any() == false)
			{
				this._timer.Stop();

				this.OnPropertyChanged("IsBusy");
			}
		}

		private void Schedule(
			ClashCheckerWorkItem workItem)
		{
			if (!workItem.CancellationToken.IsCancellationRequested)
			{
				this._workQueue.Add(workItem);

				// Raises IsBusy only when going from idle to busy, not for each added item.
				if (!this._timer.IsEnabled)
				{
					this._timer.Start();

					this.OnPropertyChanged("IsBusy");
				}
				return;
			}

			workItem.TaskCompletionSource.SetCanceled();
		}

		#endregion //Events & event handlers

		#region INotifyPropertyChanged

		public bool IsBusy
		{
			get
			{
				return this._timer.IsEnabled;
			}
		}

		private bool IsDisposed { get; set; }

		public void Dispose()
		{
			if (!this.IsDisposed)
			{
				try
				{
					// Exceptions are swallowed so disposal always completes and sets the flag.
					this.CancelAll();
				}
				catch (Exception)
				{
				}

				GC.SuppressFinalize(this);

				IsDisposed = true;
			}
		}

		private void OnPropertyChanged(
			string propertyName)
		{
			this.PropertyChanged.Raise(this, propertyName);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //INotifyPropertyChanged

		#region Properties

		/// <summary>
		/// Filled in by the composition container and handed to every new work item.
		/// </summary>
		[Import(typeof(Reviewer.ISearch))]

		public Reviewer.ISearch Search { get; set; }

		#endregion
	}
}
