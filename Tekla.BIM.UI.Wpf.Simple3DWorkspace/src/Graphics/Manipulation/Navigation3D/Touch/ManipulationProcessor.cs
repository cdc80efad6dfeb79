/*
 * Tracks finger contacts by identifier and sorts their motion into a single-finger drag,
 * two-finger drag, two-finger pinch or multi-finger drag. It exposes the start centroid, current
 * centroid, translation and change in finger spacing. Callers add and remove contacts as they go
 * down and up, and pass each batch of moved points to Process. Every add or remove ends any
 * running gesture and rebases the start points, so the gesture is classified again whenever the
 * finger count changes. Once a gesture type is chosen, it stays until the next add or remove.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
	/// <summary>
	/// Processes multi-touch inputs and converts them into standard manipulations.
	/// </summary>
	public sealed class ManipulationProcessor
	{
		/// <summary>
		/// Keyed by contact identifier; only finger contacts are stored, and a repeated identifier
		/// replaces its entry.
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

		/// <summary>
		/// Distance between the two fingers at the last rebase; Expansion is measured against it.
		/// </summary>
		private double initialTwoFingerDistance;

		/// <summary>
		/// Subtracting it turns a Point into a Vector from the coordinate origin.
		/// </summary>
		private readonly Point zeroPoint = new Point();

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
			if (touchPoint.Type == ContactType.Finger)
			{
				manipulators[touchPoint.Identifier] = new ManipulatorInfo(touchPoint);
				PrepareManipulation();
			}
		}

		public bool Process(IList<TouchPoint> touchPoints)
		{
			bool hasChanged = false;
			foreach (var manipulator in manipulators)
			{
				// Only the last sample for each contact in the batch is used.
				TouchPoint touchPoint = touchPoints.LastOrDefault(p => p.Identifier == manipulator.Key);
				if (touchPoint != null)
				{
					manipulator.Value.LastTouchPoint = touchPoint;
					hasChanged = true;
				}
			}

			if (hasChanged)
			{
				if (manipulators.Count() == 1)
				{
					CurrentOrigin = manipulators.Values.First().LastTouchPoint.Position;
					Translation = CurrentOrigin - Origin;
					// A lone finger must move more than 10 units from its start before a drag
					// begins.
					if (!IsManipulationStarted && (Translation.Length > 10))
					{
						this.StartManipulation(ManipulationTypes.SingleFingerDrag);
					}
				}
				else
				{
					CurrentOrigin = GetMidpoint(manipulators.Values.Select(v => v.LastTouchPoint.Position));
					Translation = CurrentOrigin - Origin;

					if (manipulators.Count() == 2)
					{
						// With two entries, Aggregate subtracts the second position from the
						// first, so the length of v is the current finger distance; Expansion is
						// positive when the fingers spread and negative when they close.
						var v = manipulators.Values.Select(m => m.LastTouchPoint.Position - zeroPoint).Aggregate((f, l) => (f - l));
						Expansion = v.Length - initialTwoFingerDistance;
						if (!IsManipulationStarted)
						{
							var v1 = manipulators.Values.First();
							var v2 = manipulators.Values.Last();
							var v1Translated = (v1.LastTouchPoint.Position - v1.InitialTouchPoint.Position);
							var v2Translated = (v2.LastTouchPoint.Position - v2.InitialTouchPoint.Position);
							// Both fingers must have moved, and at least one by more than 15
							// units, before a two-finger gesture is chosen.
							if (!v1Translated.Equals(default(Vector)) && !v2Translated.Equals(default(Vector)) && (v1Translated.Length > 15 || v2Translated.Length > 15))
							{
								var normalizedV1 = new Vector(v1Translated.X / v1Translated.Length, v1Translated.Y / v1Translated.Length);
								var normalizedV2 = new Vector(v2Translated.X / v2Translated.Length, v2Translated.Y / v2Translated.Length);
								// Dot product of the unit move directions: above 0.9, within about
								// 26 degrees, the fingers move together and the gesture is a drag;
								// otherwise it is a pinch, for example opposite moves give -1.
								if (((normalizedV1.X * normalizedV2.X) + (normalizedV1.Y * normalizedV2.Y) > 0.9))
								{
									this.StartManipulation(ManipulationTypes.TwoFingerDrag);
								}
								else
								{
									this.StartManipulation(ManipulationTypes.TwoFingerPinch);
								}
							}
						}
					}
					else if (!IsManipulationStarted)
					{
						// Three or more fingers start a drag on the first changed batch, with no
						// distance threshold.
						StartManipulation(ManipulationTypes.MultiFingerDrag);
					}
				}
			}

			// True only while a gesture runs and this batch moved a tracked contact.
			return IsManipulationStarted && hasChanged;
		}

		public void RemoveManipulator(TouchPoint touchPoint)
		{
			manipulators.Remove(touchPoint.Identifier);
			PrepareManipulation();
		}

		/// <summary>
		/// Ends any running gesture, makes each contact's latest point its new start, and zeroes
		/// translation and expansion, so measurement restarts from the current finger layout.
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
		/// Arithmetic mean of the points; an empty sequence divides 0 by 0 and gives NaN
		/// coordinates, as happens when the last contact is removed.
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
