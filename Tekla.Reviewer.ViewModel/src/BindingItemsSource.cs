using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Tekla.BIM.Toolkit;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel
{
  /// <summary>
  /// Aggregating view of a collection or enumeration that notifies when the underlying collection has changed
  /// <para>Advantages of use:</para>
  /// <para>1. The ItemsSource property can be changed without changing the 
  /// view reference. The subsequent views on the object are consistent</para>
  /// <para>2. Use of the CollectionChanged event allows re-enforcing the 
  /// filter to the matching items.</para>
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class BindingItemsSource<T> : BindingSource, IEnumerable<T>, INotifyCollectionChanged
  {
    private IEnumerable<T> itemsSource;

    /// <summary>
    /// Parameterless constructor
    /// </summary>
    public BindingItemsSource()
    {
    }

    /// <summary>
    /// Constructor with a starting underlying items source
    /// </summary>
    /// <param name="itemsSource">A <typeparamref name="T"/> enumeration</param>
    public BindingItemsSource( IEnumerable<T> itemsSource )
    {
      this.itemsSource = itemsSource;
      this.itemsSource.AddCollectionChangedHandler( ItemsSourceChanged );
    }

    /// <summary>
    /// Forces a Reset event and thus raises the <see cref="CollectionChanged"/> event
    /// </summary>
    public void Refresh()
    {
      // Raised as a reset, so listeners re-read the whole sequence.
      CollectionChanged.Raise( this );
    }

    /// <summary>
    /// Gets an enumerator for the underlying items
    /// </summary>
    /// <returns>A <typeparamref name="T"/> enumerator</returns>
    public IEnumerator<T> GetEnumerator()
    {
      // With no source the enumeration is empty rather than failing.
      if ( null != itemsSource )
      {
        using ( IEnumerator<T> enumerator = itemsSource.GetEnumerator() )
        {
          while ( enumerator.MoveNext() )
          {
            T current = enumerator.Current;
            yield return current;
          }
        }
      }
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    
    /// <summary>
    /// Any change in the source is forwarded as a full reset.
    /// </summary>
    private void ItemsSourceChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      Refresh();
    }

    /// <summary>
    /// Gets/Sets the underlying items soruce. This property is notification capable 
    /// so there is no need to replace the reference to the <see cref="BindingItemsSource{T}"/> type.
    /// Just plug this value.
    /// </summary>
    public IEnumerable<T> ItemsSource
    {
      get
      {
        return itemsSource;
      }
      set
      {
        // The handler is moved from the old source to the new one so changes in a replaced source
        // are no longer forwarded.
        if ( itemsSource != value )
        {
          itemsSource.RemoveCollectionChangedHandler( ItemsSourceChanged );
          itemsSource = value;
          itemsSource.AddCollectionChangedHandler( ItemsSourceChanged );
          // Listeners are told to reload because the whole sequence changed.
          Refresh();
        }
      }
    }

    /// <summary>
    /// Collection changed event that proclaims the underlying collection 
    /// (<see cref="ItemsSource"/>) has changed
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged;
  }
}
