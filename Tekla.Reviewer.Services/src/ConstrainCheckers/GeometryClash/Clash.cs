/*
 * Represents one result of a geometry clash check between two named entities: its kind, a
 * distance, measured segments, a markup position, two points and a reason, with a readable message
 * from ToString. Each property setter stores a new value and raises PropertyChanged only when the
 * value differs. The handler field is updated without a lock by the event accessors. Equality is
 * tolerant: the entity pair may appear in either order, and distances, points and segment ends
 * match within Epsilon. GetHashCode stays consistent with this by using only the order-free entity
 * names.
 */
namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml.Serialization;

	using Tekla.Common.Geometry;
	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.Primitives.XmlFomatters;

    [Serializable]
    public class Clash: INotifyPropertyChanged, IEquatable<Clash>
    {
        /// <summary>
        /// Marked NonSerialized so subscribers are not written out with the clash under binary
        /// serialization; after deserialization the field is null until a handler is added.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Tolerance for Equals and the segment comparer: distances 5.00000 and 5.00005 differ by
        /// 0.00005, within 0.0001, so they match; two points match when the length of their
        /// difference vector is at most this value.
        /// </summary>
        public const double Epsilon = 0.0001;

        private ClashType _clashType;

        /// <summary>
        /// Requires the exact runtime type Clash, so an instance of a derived class never equals a
        /// Clash through this overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof (Clash))
            {
                return false;
            }
            return Equals((Clash) obj);
        }

        public bool Equals(Clash other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The kind is checked first; clashes of different kinds never match, whatever their
            // geometry.
            if (!Equals(other._clashType, _clashType))
            {
                return false;
            }


            // Entity names match in either order, so a clash of A with B equals a clash of B with
            // A; names compare ordinally and two nulls count as equal.
            if ( (string.Equals(other._firstEntity, _firstEntity) && string.Equals(other._secondEntity, _secondEntity)) ||
                (string.Equals(other._firstEntity, _secondEntity) && string.Equals(other._secondEntity, _firstEntity)))
            {
                // The Equals test covers the default NaN distance: boxed NaN equals NaN, while NaN
                // minus NaN is NaN and fails the tolerance test.
                if (Equals(other._distance, _distance) || Math.Abs(other._distance - _distance) <= Epsilon)
                {
                    // Segment arrays must have the same length, and each pair taken in order must
                    // have matching ends within Epsilon; two references to one array pass at once.
                    if (ReferenceEquals(other._segments, _segments) || (_segments != null && other.Segments != null && _segments.SequenceEqual(other.Segments, new Segment3Comparer())))
                    {
                        // The three vectors are checked in turn (markup position, first point,
                        // second point), each matching when its difference vector is no longer
                        // than Epsilon.
                        Vector3 temp = other._markupPosition - _markupPosition;
                        if (Math.Abs(temp.Length) <= Epsilon)
                        {
                            Vector3 temp2 = other._firstPoint - _firstPoint;
                            if (Math.Abs(temp2.Length) <= Epsilon)
                            {
                                if (Math.Abs((other._secondPoint - _secondPoint).Length) <= Epsilon)
                                {
                                    // Reason is the only remaining field and must match exactly,
                                    // with no tolerance.
                                    return string.Equals(other._reason, _reason);
                                }
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// XOR of the entity name hashes gives the same value for A,B as for B,A, and leaving out
        /// the tolerant fields keeps clashes that Equals accepts on the same hash code. A null name
        /// adds 0.
        /// </summary>
        public override int GetHashCode()
        {
        	return (_firstEntity != null ? _firstEntity.GetHashCode() : 0) ^ (_secondEntity != null ? _secondEntity.GetHashCode() : 0);
        }

        /// <summary>
        /// The message depends on the kind; any kind not listed returns the word Clash alone.
        /// </summary>
        public override string ToString()
        {
            switch (this.ClashType)
            {
                case ClashType.Clash:
                    return string.Format(
                        "Clash between {0} and {1} with penetration depth {2}",
                        FirstEntity,
                        SecondEntity,
                        this.Distance);
                case ClashType.ExactMatch:
                    return string.Format(
                        "{0} is exatch match to {1} ",
                        FirstEntity,
                        SecondEntity);
                case ClashType.CutThrough:
                    return string.Format("{0} cuts through {1}", FirstEntity, SecondEntity);
                case ClashType.Complex:
                    return string.Format("Complex clash between {0} and {1}", FirstEntity, SecondEntity);
                case ClashType.FailedSolid:
                    return string.Format("Creating solid for {0} failed", FirstEntity);
                case ClashType.FailedTest:
                    return string.Format("Test between {0} and {1} failed", FirstEntity, SecondEntity);
                case ClashType.IsInside:
                    return string.Format("{0} is inside of {1} ", FirstEntity, SecondEntity);
                // Reads the first segment for both ends and its Extent, so Segments must hold at
                // least one segment here; with the default empty array the indexing throws.
                case ClashType.MinimumDistance:
                    return string.Format(
                        "Minimum distance is {4} between {0} and {1} is from {2} to {3}",
                        FirstEntity,
                        SecondEntity,
                        Segments[0].NegativeEnd,
                        Segments[0].PositiveEnd,
						Segments[0].Extent);
                default:
                    return "Clash";
            }
        }

        /// <summary>
        /// Matches two segments when both positive ends and both negative ends lie within
        /// Clash.Epsilon of each other; a segment with its ends swapped does not match the
        /// original.
        /// </summary>
        private class Segment3Comparer:
            IEqualityComparer<Segment3>
        {
            public bool Equals(Segment3 x, Segment3 y)
            {
                Vector3 temp = x.PositiveEnd - y.PositiveEnd;
                if (Math.Abs(temp.Length) <= Clash.Epsilon)
                {
                    temp = x.NegativeEnd - y.NegativeEnd;
                    if (Math.Abs(temp.Length) <= Clash.Epsilon)
                        return true;
                }
                return false;
            }

            public int GetHashCode(Segment3 obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Every setter calls this after storing its new value, passing its own property name, so
        /// handlers read the updated value.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");
            this.propertyChanged.Raise(this, propertyName);
        }

        public ClashType ClashType
        {
            get
            {
                return this._clashType;
            }
            set
            {
                if (this._clashType != value)
                {
                    this._clashType = value;
                    this.RaisePropertyChanged("ClashType");
                }
            }
        }

        private string _firstEntity = string.Empty;
        
        public string FirstEntity
        {
            get
            {
                return this._firstEntity;
            }
            set
            {
                if (!string.Equals(this._firstEntity, value))
                {
                    this._firstEntity = value;
                    this.RaisePropertyChanged("FirstEntity");
                }
            }
        }

        private string _secondEntity = string.Empty;
        public string SecondEntity
        {
            get
            {
                return this._secondEntity;
            }
            set
            {
                if (!string.Equals(this._secondEntity, value))
                {
                    this._secondEntity = value;
                    this.RaisePropertyChanged("SecondEntity");
                }
            }
        }

        /// <summary>
        /// Starts as NaN; Equals treats two NaN distances as equal.
        /// </summary>
        private double _distance = Double.NaN;
        public double Distance
        {
            get
            {
                return this._distance;
            }
            set
            {
                // Because NaN never equals itself, assigning NaN while the distance is already NaN
                // still raises Distance.
                if (this._distance != value)
                {
                    this._distance = value;
                    this.RaisePropertyChanged("Distance");
                }
            }
        }

        private Segment3[] _segments = new Segment3[0];

        /// <summary>
        /// Array items are written to XML as Segment3 elements using the Segment3XmlFormatter type.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(Type = typeof(Segment3XmlFormatter), ElementName = "Segment3")]
        public Segment3[] Segments
        {
            get
            {
                return this._segments;
            }
            set
            {
                // A null assignment becomes an empty array, so the field never holds null.
                if (value == null)
                {
                    value = new Segment3[0];
                }
                // Compares array references, so assigning a new array with the same contents still
                // replaces the field and raises Segments.
                if (this._segments != value)
                {
                    this._segments = value;
                    this.RaisePropertyChanged("Segments");
                }
            }
        }

        private Vector3 _markupPosition = Vector3.Zero;

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 MarkupPosition
        {
            get
            {
                return this._markupPosition;
            }
            set
            {
                // The setter uses Vector3.Equals, not the Epsilon test of Clash.Equals.
                if (!this._markupPosition.Equals(value))
                {
                    this._markupPosition = value;
                    this.RaisePropertyChanged("MarkupPosition");
                }
            }
        }
        
        private Vector3 _firstPoint = Vector3.Zero;

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 FirstPoint
        {
            get
            {
                return this._firstPoint;
            }
            set
            {
                if (!this._firstPoint.Equals(value))
                {
                    this._firstPoint = value;
                    this.RaisePropertyChanged("FirstPoint");
                }
            }
        }

        private Vector3 _secondPoint = Vector3.Zero;

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 SecondPoint
        {
            get
            {
                return this._secondPoint;
            }
            set
            {
                if (!this._secondPoint.Equals(value))
                {
                    this._secondPoint = value;
                    this.RaisePropertyChanged("SecondPoint");
                }
            }
        }

        private string _reason = string.Empty;
        public string Reason
        {
            get
            {
                return this._reason;
            }
            set
            {
                if (!string.Equals(this._reason, value))
                {
                    this._reason = value;
                    this.RaisePropertyChanged("Reason");
                }
            }
        }

        /// <summary>
        /// The handler is updated without a lock. The loop combines the value it read with the new
        /// handler and stores the result only if no other thread changed the field meanwhile,
        /// retrying otherwise, so concurrent adds or removes are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
            	System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler;
            	System.ComponentModel.PropertyChangedEventHandler original = this.propertyChanged;
            	do
            	{
            		propertyChangedEventHandler = original;
            		System.ComponentModel.PropertyChangedEventHandler handler2 = (System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(propertyChangedEventHandler, value);
            		original = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, handler2, propertyChangedEventHandler);
            	} while (original != propertyChangedEventHandler);
            }
            // Removal uses the same compare-and-retry loop with Delegate.Remove; removing a
            // handler that was never added leaves the list unchanged.
            remove
            {
            	System.ComponentModel.PropertyChangedEventHandler propertyChangedEventHandler;
            	System.ComponentModel.PropertyChangedEventHandler original = this.propertyChanged;
            	do
            	{
            		propertyChangedEventHandler = original;
            		System.ComponentModel.PropertyChangedEventHandler handler2 = (System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(propertyChangedEventHandler, value);
            		original = global::System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, handler2, propertyChangedEventHandler);
            	} while (original != propertyChangedEventHandler);
            }
        }
    }
}
