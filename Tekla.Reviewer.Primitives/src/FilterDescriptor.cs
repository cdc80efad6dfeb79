/*
 * Describes one filter condition as a property name, an operator and a value, with change
 * notification on each setter. Two descriptors are equal when all three parts are equal, and the
 * hash XORs hashes of the same three parts. Clone is a shallow member-wise copy, so the Value
 * object is shared with the source. Subscribers are held in a non-serialized delegate field
 * updated with a compare-and-swap loop.
 */
namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using HashCode = Tekla.BIM.Toolkit.HashCode;


[DebuggerDisplay("{Property} {Operator} {Value}")]
    [Serializable]
    public sealed class FilterDescriptor : INotifyPropertyChanged, IEquatable<FilterDescriptor>, ICloneable
    {
        private FilterOperator _operator;
        private string _property;
        private object _value;

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Checks the exact runtime type before casting.
            if (obj.GetType() != typeof(FilterDescriptor)) return false;
            return Equals((FilterDescriptor)obj);
        }

        /// <inheritdoc/>
        public bool Equals(FilterDescriptor other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Property uses ordinal string comparison; Value goes through object.Equals, so
            // strings compare by content but two distinct string[] arrays with the same items are
            // not equal.
            return string.Equals(other.Property, this.Property) && other.Operator == Operator && Equals(other.Value, Value);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return (HashCode.GetHashCode(Property) ^ Operator.GetHashCode() ^ HashCode.GetHashCode(Value));
        }

        public object Clone()
        {
            // Shallow copy: Value and the PropertyChanged delegate field are shared with the
            // source, so a cloned descriptor starts with the same subscribers.
            return this.MemberwiseClone();
        }



        private void RaisePropertyChanged(string propertyName)
        {
            Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");
            _propertyChanged.Raise(this, propertyName);
        }


        [XmlAttribute("Property")]
        public string Property
        {
            get
            {
                return this._property;
            }
            set
            {
                if (_property != value)
                {
                    _property = value;
                    this._propertyChanged.Raise(_ => this.Property);
                }
            }
        }

        [XmlAttribute("Operator")]
        public FilterOperator Operator
        {
            get
            {
                return this._operator;
            }
            set
            {
                if (_operator != value)
                {
                    _operator = value;
                    this._propertyChanged.Raise(_ => this.Operator);
                }
            }
        }

        /// <summary>
        /// Only string and string[] are declared as XML types for Value.
        /// </summary>
        [XmlElement(Type = typeof(string[]))]
        [XmlElement(Type = typeof(string))]
        public object Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Compares object references, so setting a new but equal string or array still
                // raises a notification.
                if (_value != value)
                {
                    _value = value;
                    this._propertyChanged.Raise(_ => this.Value);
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
                // If CompareExchange returns something other than assumed, another thread changed
                // the handler after it was read, and the combine is retried on that newer value.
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
                // Delegate.Remove returns the list unchanged for a handler that is not subscribed,
                // so removing an unknown handler has no effect.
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
