using System;
using System.Diagnostics;
using System.Linq;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	/// <summary>
	/// This class represents the criteria that is used when checking for clashes between objects.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("Type = {EntitySetsDefinitionType}, Sets[{EntitySets.Length}]")]
	public sealed class ClashingObjectsCriteria : ConstrainCriteria
	{
		/// <summary>
		/// Defaults to Custom with an empty set array, so a fresh criteria defines no sets until
		/// some are assigned.
		/// </summary>
		private EntitySetsDefinitionType _setsDefinitionType = EntitySetsDefinitionType.Custom;
		private EntitySelector[] _sets = new EntitySelector[0];
		private DistanceParameter _overlapTolerance = new DistanceParameter();
		private DistanceParameter _minimumDistance = new DistanceParameter();

		/// <summary>
		/// Creates deep copy of this checker's criteria to the target checker.
		/// </summary>
		public override void CopyTo(ConstrainCriteria criteria)
		{
			ClashingObjectsCriteria target;

			target = criteria as ClashingObjectsCriteria;
			if (target != null)
			{
				target.EntitySetsDefinitionType = this.EntitySetsDefinitionType;
				// Each selector is cloned so the target never shares mutable sets with this
				// instance; a non-matching criteria type is silently ignored.
				target.EntitySets = EntitySets.Select(t => t.Clone()).ToArray();
				target.MinimumDistance = MinimumDistance.Clone();
				target.OverlapTolerance = OverlapTolerance.Clone();
			}
		}

		/// <summary>
		/// Clones this criteria object.
		/// </summary>
		public override ConstrainCriteria Clone()
		{
			return new ClashingObjectsCriteria()
			{
				EntitySetsDefinitionType = this.EntitySetsDefinitionType,
				EntitySets = EntitySets.Select(t => t.Clone()).ToArray(),
				MinimumDistance = MinimumDistance.Clone(),
				OverlapTolerance = OverlapTolerance.Clone()
			};
		}

		/// <summary>
		/// How to set the entity sets to be used. Set clash checking between default (all model objects) or custom criteria.
		/// </summary>
		public EntitySetsDefinitionType EntitySetsDefinitionType
		{
			get { return _setsDefinitionType; }
			set
			{
				if (_setsDefinitionType != value)
				{
					_setsDefinitionType = value;
					RaisePropertyChanged("EntitySetsDefinitionType");
				}
			}
		}

		/// <summary>
		/// The search-sets to be checked
		/// </summary>
		public EntitySelector[] EntitySets
		{
			get { return _sets; }
			set
			{
				// Compared by reference only, so assigning a new array with equal contents still
				// raises PropertyChanged.
				if (_sets != value)
				{
					_sets = value;
					RaisePropertyChanged("EntitySets");
				}
			}
		}

		/// <summary>
		/// This setting is used to ignore clashes when one of the objects is completely inside another object. 
		/// </summary>
		public DistanceParameter OverlapTolerance
		{
			get { return _overlapTolerance; }
			set
			{
				// Null is rejected because the clash filters read Millimeters and IsEnabled from
				// these parameters.
				if (value == null) throw new ArgumentNullException("value");
				// Object.Equals is used, so whether an equal-valued copy raises PropertyChanged
				// depends on how DistanceParameter defines equality.
				if (!Equals(_overlapTolerance, value))
				{
					_overlapTolerance = value;
					RaisePropertyChanged("OverlapTolerance");
				}
			}
		}

		/// <summary>
		/// This setting adds minimum distances between objects
		/// </summary>
		public DistanceParameter MinimumDistance
		{
			get { return _minimumDistance; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (!Equals(_minimumDistance, value))
				{
					_minimumDistance = value;
					RaisePropertyChanged("MinimumDistance");
				}
			}
		}

	}
}
