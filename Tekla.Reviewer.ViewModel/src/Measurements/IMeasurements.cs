/*
 * A Measurement collection that finds the measurement for a given markup and raises a Changed
 * event.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Measurements
{
    public interface IMeasurements : ICollection<Measurement>
    {
        Measurement GetMeasurement(IMarkup markup);

        event EventHandler<ChangedEventArgs> Changed;
    }
}
