/*
 * Tracks pen and eraser contacts by identifier and reports a single-point paint or erase gesture
 * while exactly one such contact moves. It keeps the same origin and translation bookkeeping as
 * the finger processor. Callers add and remove contacts on down and up and pass batches of moved
 * points to Process. Each add or remove ends the running gesture and rebases the start points.
 * With two or more contacts, no gesture starts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
	/// <summary>
	/// Processes multi-touch inputs and converts them into standard manipulations.
	/// </summary>
	public sealed class ManipulationProcessorPen
	{
		/// <summary>
		/// Keyed by contact identifier; holds only pen and eraser contacts.
		/// </summary>
		private readonly Dictionary<int, ManipulatorInfo> manipulators = new Dictionary<int, ManipulatorInfo>();

		public bool IsManipulationStarted
		{
			get
			{
				return ActiveManipulationType != ManipulationTypes.None;
			}
		}

		public ManipulationTypes ActiveManipulationType { get; private set; }

		public Point Origin { get; private set; }

		public Point CurrentOrigin { get; private set; }

		public Vector Translation { get; private set; }

		public double Expansion { get; private set; }

		private double initialTwoFingerDistance;

		private class ManipulatorInfo
		{
			public ManipulatorInfo(TouchPoint touchPoint)
			{
				LastTouchPoint = InitialTouchPoint = touchPoint;
			}

			public TouchPoint InitialTouchPoint { get; set; }
			public TouchPoint LastTouchPoint { get; set; }
		}

		public void AddManipulator(TouchPoint touchPoint)
		{
			bool isSupported = false;
			// Other contact types are ignored and do not trigger a rebase.
			if (touchPoint.Type == ContactType.Pen || touchPoint.Type == ContactType.Eraser)
			{
				manipulators[touchPoint.Identifier] = new ManipulatorInfo(touchPoint);
				isSupported = true;
			}

			if (isSupported)
			{
				PrepareManipulation();
			}
		}

		public bool Process(IList<TouchPoint> touchPoints)
		{
			bool hasChanged = false;
			foreach (var manipulator in manipulators)
			{
				// Only the last sample for each contact in the batch is kept.
				TouchPoint touchPoint = touchPoints.LastOrDefault(p => p.Identifier == manipulator.Key);
				if (touchPoint != null)
				{
					manipulator.Value.LastTouchPoint = touchPoint;
					hasChanged = true;
				}
			}

			if (hasChanged)
			{
				// Only a single contact is classified; with more, nothing beyond the stored
				// samples is updated and Process returns false.
				if (manipulators.Count() == 1)
				{
					var manipulator = manipulators.Values.First();

					CurrentOrigin = manipulator.LastTouchPoint.Position;
					Translation = CurrentOrigin - Origin;

					// The gesture follows the contact type recorded at the last add or remove and
					// is set again on every changed batch with no movement threshold, so the first
					// move starts painting or erasing.
					if (manipulator.InitialTouchPoint.Type == ContactType.Pen)
					{
						StartManipulation(ManipulationTypes.SinglePointPaint);
					}
					else if (manipulator.InitialTouchPoint.Type == ContactType.Eraser)
					{
						StartManipulation(ManipulationTypes.SinglePointErase);
					}
				}
			}

			// True only while a paint or erase gesture runs and this batch moved the contact.
			return IsManipulationStarted && hasChanged;
		}

		public void RemoveManipulator(TouchPoint touchPoint)
		{
			manipulators.Remove(touchPoint.Identifier);
			PrepareManipulation();
		}

		/// <summary>
		/// Ends any running gesture, makes each contact's latest point its start, and zeroes
		/// translation and expansion; Expansion is not changed anywhere else in this class.
		/// </summary>
		private void PrepareManipulation()
		{
			if (IsManipulationStarted)
			{
				CompleteManipulation();
			}

			foreach (var manipulator in manipulators.Values)
			{
				manipulator.InitialTouchPoint = manipulator.LastTouchPoint;
			}

			Translation = new Vector();
			Expansion = 0;
			Origin = GetMidpoint(manipulators.Values.Select(v => v.InitialTouchPoint.Position));
			if (manipulators.Count() == 2)
			{
				var pts = manipulators.Values.Select(v => v.InitialTouchPoint.Position).ToList();
				initialTwoFingerDistance = (pts[1] - pts[0]).Length;
			}
		}

		private void StartManipulation(ManipulationTypes type)
		{
			ActiveManipulationType = type;
		}

		private void CompleteManipulation()
		{
			ActiveManipulationType = ManipulationTypes.None;
		}

		/// <summary>
		/// Mean of the points; with none, 0 divided by 0 gives NaN coordinates, as happens after
		/// the last contact is removed.
		/// </summary>
		private static Point GetMidpoint(IEnumerable<Point> points)
		{
			double x = 0;
			double y = 0;
			int count = 0;
			foreach (var p in points)
			{
				x += p.X;
				y += p.Y;
				++count;
			}

			return new Point(x / count, y / count);
		}
	}
}
