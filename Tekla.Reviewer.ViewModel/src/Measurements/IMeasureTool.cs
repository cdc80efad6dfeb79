/*
 * Measuring tool contract with Start, Stop, an active flag, a read-only state and a completion
 * event carrying a Measurement.
 */
using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Measurements
{
    public interface IMeasureTool : ITool
    {
        MeasureToolState State { get; }

        bool IsActive { get; set; }

        void Start();

        void Stop();

        event EventHandler<EventArgs<Measurement>> MeasurementCompleted;
    }
}
