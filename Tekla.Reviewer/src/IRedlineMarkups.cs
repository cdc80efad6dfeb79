/*
 * Keeps redlines as a mutable collection and resolves a 3D workspace markup back to its owning
 * redline, with change notification through Changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;
using Tekla.Common.Geometry;
using Tekla.ObservableCollections;

namespace Tekla.Reviewer
{
    public interface IRedlineMarkups : ICollection<Redline>
    {
        Redline GetRedline(IMarkup markup);

        /// <summary>
        /// Event fired when a color has changed.
        /// </summary>
        event EventHandler<ChangedEventArgs> Changed;
    }
}
