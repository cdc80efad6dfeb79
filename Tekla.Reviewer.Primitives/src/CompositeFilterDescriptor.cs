/*
 * Holds a list of FilterDescriptor items together with an optional DefinedFrom value, and raises a
 * change notification whenever either reference is replaced. Clone builds a new instance whose
 * array holds a clone of each descriptor, so the copy's array can be edited without touching the
 * original. Subscribers are kept in a non-serialized delegate field updated with a
 * compare-and-swap loop, so binary serialization does not carry them and a deserialized instance
 * starts with none.
 */
namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Serialization;


[DebuggerDisplay("DefinedFrom={DefinedFrom}, Count={FilterDescriptors.Length}")]
    [Serializable]
    public class CompositeFilterDescriptor : INotifyPropertyChanged, ICloneable
    {
        private DefinedFrom? _definedFrom;

        /// <summary>
        /// Starts as an empty array, and the setter turns null into an empty array too, so
        /// FilterDescriptors is never null.
        /// </summary>
        private FilterDescriptor[] _filterDescriptors = new FilterDescriptor[0];



        protected virtual void RaisePropertyChanged(string propertyName)
        {
            Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");
            _propertyChanged.Raise(this, propertyName);
        }

        public virtual CompositeFilterDescriptor Clone()
        {
            // Setting the properties in an initializer raises notifications on the new instance,
            // which has no subscribers yet at that point.
            return new CompositeFilterDescriptor
            {
                DefinedFrom = DefinedFrom,
                FilterDescriptors = FilterDescriptors.Select(t => (FilterDescriptor)t.Clone()).ToArray()
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public DefinedFrom? DefinedFrom
        {
            get
            {
                return this._definedFrom;
            }
            set
            {
                if (this._definedFrom != value)
                {
                    this._definedFrom = value;
                    this._propertyChanged.Raise(_ => this.DefinedFrom);
                }
            }
        }

        public FilterDescriptor[] FilterDescriptors
        {
            get
            {
                return this._filterDescriptors;
            }
            set
            {
                if (value == null)
                {
                    value = new FilterDescriptor[0];
                }

                // Compares array references only: writing into an element of the current array, or
                // assigning the same array again, raises nothing.
                if (_filterDescriptors != value)
                {
                    _filterDescriptors = value;
                    this._propertyChanged.Raise(_ => this.FilterDescriptors);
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
                // Lock-free update: if another thread swaps the handler between the read and
                // CompareExchange, the returned value differs from assumed and the combine is
                // retried on the newer value.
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
