namespace Tekla.BIM.Toolkit
{
    using System ;
    using System.Collections.Generic ;
    using System.ComponentModel ;
    using System.Diagnostics.CodeAnalysis ;

    /// <summary>
    /// An observing object facilitating formatting and data binding.
    /// </summary>
    /// <remarks>
    /// Formatting is one thing that an observing object should do:
    /// When data is changed (returned by properties) the subscribers are notified immediately unless notifications are suppressed.
    /// Introduction to when to use
    /// <see cref="SuppressNotifications"/> and when to use
    /// <see cref="RaisePropertyChanged(string)"/> can be found in
    /// <see cref="ISuppressNotifications"/>.
    /// </remarks>
    /// <example>
    /// Given that you want to change <c>Height</c> and <c>Thickness</c> of a beam and see changes while typing.
    /// In this case you could have a <c>BeamBindingSource</c> that derives from <see cref="BindingSource"/>:
    /// <code lang="cs">
    /// public class BeamBindingSource : BindingSource
    /// {
    ///     public double Height
    ///     {
    ///         get { return beam.Height; }
    ///         set
    ///         {
    ///             if(beam.Height != value)
    ///             {
    ///                 beam.Height = value;
    ///                 RaisePropertyChanged( "Height" );
    ///                 // Optionally use multiple RaisePropertyChanged( "Height", "Volume" );
    ///                 // or RaisePropertyChanged( new string[]{ "Height", "Volume" } );
    ///             }
    ///         }
    ///     }
    /// 
    ///     public double Thickness
    ///     {
    ///         get { return beam.Thickness; }
    ///         set
    ///         {
    ///             if(beam.Thickness != value)
    ///             {
    ///                 beam.Thickness = value;
    ///                 RaisePropertyChanged( "Thickness" );
    ///             }
    ///         }
    ///     }
    ///     
    ///     public double Volume
    ///     {
    ///          get
    ///          {
    ///               return beam.Height * beam.Thickness;
    ///          }
    ///     }
    /// }
    /// </code>
    /// </example>
    public class BindingSource : INotifyPropertyChanged, ISuppressNotifications
    {
        /// <summary>
        /// Gets the pending notifications.
        /// </summary>
        /// <value>The pending notifications.</value>
        private readonly HashSet<string> pendingNotifications = new HashSet<string>( StringComparer.InvariantCulture ) ;

        /// <summary>
        /// Gets or sets the subscribers to property changed notification (<c>!= null</c>).
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1710:IdentifiersShouldHaveCorrectSuffix",
            Justification = "The type extends System.ComponentModel.BindingSource which is not visible."
        )]
        public event PropertyChangedEventHandler PropertyChanged ;

        /// <summary>
        /// Gets a value indicating whether notifications are suppressed.
        /// </summary>
        /// <value><c>true</c> if notifications are suppressed; otherwise, <c>false</c>.</value>
        protected bool AreNotificationsSuppressed { get ; private set ; }

        /// <summary>
        /// Starts a "bundle" of changes. Call this method if you know there will be multiple property changes and you want to wait
        /// until the "bundle" is complete before notifications are sent. Property changes raised during the bundle are collected
        /// and sent when the bundle ends.
        /// The bundle ends when <see cref="IDisposable.Dispose"/> is called for the returned instance.
        /// An example of suppressing notifications is <see cref="ISuppressNotifications"/>.
        /// </summary>
        /// <returns>The token to end the bundle.</returns>
        public IDisposable SuppressNotifications()
        {
            // Calls are not counted, so bundles do not nest. Disposing any returned token ends
            // suppression and flushes what is pending, even if another bundle is still open.
            AreNotificationsSuppressed = true ;

            return new DisposableToken( () =>
            {
                // The flag is cleared before flushing, so handlers that raise changes during the
                // flush are notified directly instead of being queued again.
                AreNotificationsSuppressed = false ;

                // Notify all changes that could not notify while transaction was active.
                OnNotificationsReEnabled() ;
            } ) ;
        }

        /// <summary>
        /// Raises that value has been changed and raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">The changed property. <c>null</c> or emtpy string indicates that all properties may have changed.</param>
        protected void RaisePropertyChanged( string propertyName )
        {
            if( AreNotificationsSuppressed )
            {
                // The set merges repeats, so changing one property three times in a bundle sends a
                // single notification. A null name, meaning all properties, is queued as well.
                // Names are compared ordinally and case-sensitively.
                pendingNotifications.Add( propertyName ) ;
                return ;
            }

            PropertyChanged.Raise( this, propertyName ) ;
        }

        /// <summary>
        /// Raises value of all properties in <paramref name="propertyNames"/> has been changed.
        /// </summary>
        /// <param name="propertyNames">The changed property names (include null names).</param>
        /// <exception cref="ArgumentNullException"><paramref name="propertyNames"/> is <see langword="null"/>.</exception>
        protected void RaisePropertyChanged( params string[] propertyNames )
        {
            // Only a null array is rejected. Null elements inside the array are passed on as "all
            // properties may have changed".
            if( propertyNames == null )
            {
                throw new ArgumentNullException( "propertyNames" ) ;
            }

            foreach( var propertyName in propertyNames )
            {
                RaisePropertyChanged( propertyName ) ;
            }
        }

        /// <summary>
        /// Sets the value if it has been changed and raises <see cref="PropertyChanged"/> if changed.
        /// </summary>
        /// <typeparam name="T">Type of the new and old value.</typeparam>
        /// <param name="field">The field to change.</param>
        /// <param name="value">New value of <paramref name="field"/>.</param>
        /// <param name="propertyName">The changed property (<c>!= null</c>).</param>
        /// <exception cref="ArgumentNullException"><paramref name="propertyName"/> is <see langword="null"/>.</exception>
        protected void SetValue<T>( ref T field, T value, string propertyName )
        {
            if( propertyName == null )
            {
                throw new ArgumentNullException( "propertyName" ) ;
            }

            // The static Equals treats two nulls as equal and otherwise uses the value's Equals
            // override. Assigning an equal value changes nothing and raises nothing.
            if( !Equals( field, value ) )
            {
                field = value ;
                RaisePropertyChanged( propertyName ) ;
            }
        }

        /// <summary>
        /// Gets called when notifications are re-enabled.
        /// </summary>
        protected virtual void OnNotificationsReEnabled()
        {
            foreach( var name in pendingNotifications.RemoveAll() )
            {
                PropertyChanged.Raise( this, name ) ;
            }
        }
    }
}
