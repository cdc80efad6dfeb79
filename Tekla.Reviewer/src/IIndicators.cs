using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using Tekla.ObservableCollections;

namespace Tekla.Reviewer
{
    /// <summary>
    /// On-screen indicators for primitives of type T. They can be switched off as a whole or hidden
    /// one by one.
    /// </summary>
    public interface IIndicators<T> : IEnumerable<T>, INotifyPropertyChanged
    {
        /// <summary>
        /// Turning this on or off raises Changed.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Hides the given primitives, which raises HiddenCollectionChanged.
        /// </summary>
        void Hide(IEnumerable<T> primitives);

        /// <summary>
        /// Shows again primitives that were hidden by Hide.
        /// </summary>
        void Unhide(IEnumerable<T> primitives);

        bool IsHidden(T primitive);

        /// <summary>
        /// Maps markups back to the primitives they indicate.
        /// </summary>
        IEnumerable<T> GetPrimitives(IEnumerable<IMarkup> markups);

        /// <summary>
        /// Event fired when indicators are enabled or disabled or visibility change.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Event fired when a primitive becomes hidden or visible.
        /// </summary>
        event EventHandler<CollectionModifiedEventArgs<T>> HiddenCollectionChanged;
    }
}
