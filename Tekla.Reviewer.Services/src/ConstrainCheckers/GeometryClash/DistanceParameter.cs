using System;
using System.ComponentModel;
using Tekla.Reviewer.Distance;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	/// <summary>
	/// The distance parameter holds some information about a distance for methods which
	/// represent operations that require boolean parameters as well as a distance parameter.
	/// </summary>
	[Serializable]
	public class DistanceParameter : INotifyPropertyChanged, IEquatable<DistanceParameter>, ICloneable
	{
		private bool _enabled;
		private double _millimeters;
		private UnitType _unit;

		/// <summary>
		/// Creates a new distance parameter.
		/// </summary>
		public DistanceParameter()
		{
			IsEnabled = false;
			Millimeters = 0;
			Unit = UnitType.Si;
		}

		/// <summary>
		/// Creates a new shallow copy of this distance parameter.
		/// </summary>
		public virtual DistanceParameter Clone()
		{
			// MemberwiseClone also copies the PropertyChanged field, so the copy starts with the
			// same subscribers as the original.
			return (DistanceParameter) MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Checks if this parameter equals another.
		/// </summary>
		public bool Equals(DistanceParameter other)
		{
			// Other must not be null; it is dereferenced without a check. All three values must
			// match for equality.
			if (IsEnabled.Equals(other.IsEnabled))
			{
				if (Millimeters.Equals(other.Millimeters))
				{
					return Unit.Equals(other.Unit);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if this parameter equals another object.
		/// </summary>
		public override bool Equals(object obj)
		{
			// The type test also rejects null, so a null object gives false instead of throwing.
			return obj is DistanceParameter && Equals((DistanceParameter) obj);
		}

		/// <summary>
		/// The hashcode for this parameter.
		/// </summary>
		public override int GetHashCode()
		{
			// Combines the same three values that Equals compares, so equal parameters always get
			// equal hash codes.
			return IsEnabled.GetHashCode() + Millimeters.GetHashCode() + Unit.GetHashCode();
		}

		/// <summary>
		/// Indicates if this parameter is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					RaisePropertyChanged("IsEnabled");
				}
			}
		}

		/// <summary>
		/// The distance in Millimeters.
		/// </summary>
		public double Millimeters
		{
			get { return _millimeters; }
			set
			{
				// Unlike the other setters, this raises PropertyChanged even when the new value
				// equals the old one.
				_millimeters = value;
				RaisePropertyChanged("Millimeters");
			}
		}

		/// <summary>
		/// The unit of this distance.
		/// </summary>
		public UnitType Unit
		{
			get { return _unit; }
			set
			{
				if (_unit != value)
				{
					_unit = value;
					RaisePropertyChanged("Unit");
				}
			}
		}

		/// <summary>
		/// Occurs when a property has been changed.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">The name of the changed property.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="propertyName"/> is a null reference.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// 	<paramref name="propertyName"/> is an empty <see cref="string"/>.
		/// </exception>
		protected virtual void RaisePropertyChanged(string propertyName)
		{
			Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");

			PropertyChanged.Raise(this, propertyName);
		}
	}
}
