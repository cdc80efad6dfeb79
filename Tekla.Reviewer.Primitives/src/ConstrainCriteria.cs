/*
 * Abstract base for criteria that can be copied into another instance, cloned, and report property
 * changes. Subclasses supply CopyTo and the typed Clone, and the ICloneable form forwards to that
 * typed Clone. Handlers are kept in one delegate field, which is changed without locks and left
 * out of serialization.
 */
using System;
using System.ComponentModel;

namespace Tekla.Reviewer.Primitives
{
    
    [Serializable]
    public abstract class ConstrainCriteria : INotifyPropertyChanged, ICloneable
    {
        #region Copy Members

        public abstract void CopyTo( ConstrainCriteria criteria );
        
        #endregion

        #region System.ICloneable Implementation
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A shallow copy of this instance.</returns>
        public abstract ConstrainCriteria Clone( );

        object ICloneable.Clone()
        {
            // Returns the subclass's typed clone as object, so both clone paths give the same
            // result.
            return Clone();
        }
        #endregion

        #region INotifyPropertyChanged Members

        protected virtual void RaisePropertyChanged( string propertyName )
		{
			Require.ArgumentNotNullOrEmpty( propertyName, "propertyName" );
			RaiseExtensions.Raise( mPropertyChanged, this, propertyName );
		}

        /// <summary>
        /// Subscribers are not carried with a serialized instance, so after deserialization this
        /// field starts as null.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler mPropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = mPropertyChanged;
                PropertyChangedEventHandler handler_post;
                // Reads the current list, builds a combined copy, and stores it only if the field
                // still holds what was read. If another thread changed it first, the loop retries
                // with the newer list, so no subscription is lost.
                do
                {
                    handler_post = handler;
                    PropertyChangedEventHandler handler_delta = ( PropertyChangedEventHandler ) System.Delegate.Combine( handler_post, value );
                    handler = System.Threading.Interlocked.CompareExchange( ref mPropertyChanged, handler_delta, handler_post );
                } while( handler != handler_post );
            }
            remove
            {
                PropertyChangedEventHandler handler = mPropertyChanged;
                PropertyChangedEventHandler handler_post;
                // Same retry loop as add, but with Delegate.Remove; removing the last handler
                // leaves the field null.
                do
                {
                    handler_post = handler;
                    PropertyChangedEventHandler handler_delta = ( PropertyChangedEventHandler ) System.Delegate.Remove( handler_post, value );
                    handler = System.Threading.Interlocked.CompareExchange( ref mPropertyChanged, handler_delta, handler_post );
                } while( handler != handler_post );
            }
        }

        #endregion

    }
}
