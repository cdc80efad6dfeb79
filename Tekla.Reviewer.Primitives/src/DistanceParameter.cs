/*
 * Stores a distance in millimeters with an enabled flag and a unit for presentation, raising a
 * change notification when a property is set. Equality and hashing use all three values, and Clone
 * makes a shallow member-wise copy. Subscribers live in a non-serialized delegate field updated
 * with a compare-and-swap loop.
 */
namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;


    [Serializable]
    public class DistanceParameter : INotifyPropertyChanged, IEquatable<DistanceParameter>, ICloneable
    {

        private bool _enabled;

        private double _millimeters;

        private UnitType _presentationUnit;


        /// <summary>
        /// Defaults are applied through the property setters: disabled, 0 mm, shown in millimeters.
        /// </summary>
        public DistanceParameter()
        {
            IsEnabled = false;
            Millimeters = 0.0;
            PresentationUnit = UnitType.Millimeter;
        }

        /// <inheritdoc />
        public virtual DistanceParameter Clone()
        {
            // MemberwiseClone copies every field, the subscriber delegate included, so the clone
            // starts with the same PropertyChanged handlers as the source.
            return (DistanceParameter)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <inheritdoc />
        public bool Equals(DistanceParameter other)
        {
            // Values must match on all three properties; Millimeters uses double.Equals, so 10.0
            // and 10.0000001 differ while NaN equals NaN.
            if (IsEnabled.Equals(other.IsEnabled))
                if (Millimeters.Equals(other.Millimeters))
                    return PresentationUnit.Equals(other.PresentationUnit);
            return false;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Uses is, so an instance of a derived type is compared on the same three properties.
            return (obj is DistanceParameter) && Equals((DistanceParameter)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Operator precedence makes this the sum of the IsEnabled and Millimeters hashes, then
            // XOR with the PresentationUnit hash.
            return IsEnabled.GetHashCode() + Millimeters.GetHashCode() ^ PresentationUnit.GetHashCode();
        }


        protected virtual void RaisePropertyChanged(string propertyName)
        {
            Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");
            _propertyChanged.Raise(this, propertyName);
        }

        [XmlAttribute("Enabled")]
        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    _propertyChanged.Raise(_ => IsEnabled);
                }
            }
        }

        public double Millimeters
        {
            get { return _millimeters; }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the current
                // value still raises a notification.
                _millimeters = value;
                _propertyChanged.Raise(_ => Millimeters);
            }
        }

        [XmlAttribute("PresentationUnit")]
        public UnitType PresentationUnit
        {
            get { return _presentationUnit; }
            set
            {
                if (_presentationUnit != value)
                {
                    _presentationUnit = value;
                    _propertyChanged.Raise(_ => PresentationUnit);
                }
            }
        }

        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = _propertyChanged;

                PropertyChangedEventHandler assumed;
                // Retries the combine whenever CompareExchange shows another thread changed the
                // handler after it was read, so concurrent subscriptions are not lost.
                do
                {
                    assumed = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, assumed);
                } while (handler != assumed);
            }
            remove
            {
                PropertyChangedEventHandler handler = _propertyChanged;

                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    var newValue = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, assumed);
                } while (handler != assumed);
            }
        }
    }
}
