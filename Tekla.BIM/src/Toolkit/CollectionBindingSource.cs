namespace Tekla.BIM.Toolkit
{
    using System ;
    using System.Collections.Generic ;
    using System.Collections.Specialized ;
    using System.Diagnostics.CodeAnalysis ;

    /// <summary>
    /// An observing object to a collection that facilitates formatting and data biding.
    /// Collection is value type of the binding source.
    /// </summary>
    /// <typeparam name="T">Type of item in collection.</typeparam>
    /// <example>
    /// Given that you want to modify beams collection.
    ///
    /// In this case you could have a <c>BeamCollectionBindingSource</c> that derives from <see cref="CollectionBindingSource{T}"/>:
    /// <code lang="cs">
    /// public class BeamCollectionBindingSource : CollectionBindingSource&lt;Beam&gt;
    /// {
    /// }
    /// </code>
    /// </example>
    public class CollectionBindingSource<T>
       : BindingSource
         , IEnumerable<T>
         , INotifyCollectionChanged
    {
        /// <summary>
        /// Whether there are collection changes not yet notified.
        /// </summary>
        private bool pendingCollectionChanges ;

        /// <summary>
        /// Gets the notify collection changed event handler.
        /// </summary>
        /// <value>The event handler.</value>
        public event NotifyCollectionChangedEventHandler CollectionChanged ;

        /// <summary>
        /// Backing variable for <c>ItemsSource</c>.
        /// </summary>
        private IEnumerable<T> itemsSource ;

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1044:PropertiesShouldNotBeWriteOnly",
            Justification = "There are too many member in INotifyCollectionChanged to be easily implemented in business model object that would implement them in wrong layer."
        )]
        public IEnumerable<T> ItemsSource
        {
            get
            {
                return itemsSource ;
            }

            set
            {
                // This is a reference comparison. Assigning the same instance again neither
                // resubscribes nor refreshes.
                if( itemsSource == value )
                {
                    return ;
                }

                // The handler is detached from the old source before the swap. Otherwise the old
                // collection would keep refreshing this object and keep it reachable.
                if( itemsSource is INotifyCollectionChanged )
                {
                    ( itemsSource as INotifyCollectionChanged ).CollectionChanged -= ItemsSourceChanged ;
                }

                itemsSource = value ;

                if( itemsSource is INotifyCollectionChanged )
                {
                    ( itemsSource as INotifyCollectionChanged ).CollectionChanged += ItemsSourceChanged ;
                }

                // A refresh is raised for every new value, including null, which enumerates as
                // empty.
                Refresh() ;
            }
        }

        /// <summary>
        /// Notify actions.
        /// </summary>
        public void Refresh()
        {
            // While notifications are suppressed, any number of refreshes collapses into one
            // pending flag.
            if( AreNotificationsSuppressed )
            {
                pendingCollectionChanges = true ;
                return ;
            }

            CollectionChanged.Raise( this ) ;
        }

        /// <summary>
        /// Enumerates the elements.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // A null ItemsSource yields no items. The enumeration is lazy and reads the current
            // source each time.
            if( itemsSource != null )
            {
                foreach( var item in itemsSource )
                {
                    yield return item ;
                }
            }
        }

        /// <summary>
        /// Enumerates the elements.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator() ;
        }

        /// <summary>
        /// Gets called when notifications are re-enabled.
        /// </summary>
        protected override void OnNotificationsReEnabled()
        {
            // The base call runs first, so pending property notifications go out before the
            // collection notification.
            base.OnNotificationsReEnabled() ;

            // Notify changed collections.
            if( pendingCollectionChanges )
            {
                // The flag is cleared before raising, so a handler that calls Refresh is notified
                // directly and is not left pending.
                pendingCollectionChanges = false ;

                CollectionChanged.Raise( this ) ;
            }
        }

        /// <summary>
        /// Items source changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ItemsSourceChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // The incoming event args are not forwarded. Every change in the source becomes one
            // general refresh of this object.
            Refresh() ;
        }
    }
}
