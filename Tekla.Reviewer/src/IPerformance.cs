using System;
using System.Collections.Generic;
using Tekla.Diagnostics;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents the performance counting and measuring tool.
    /// </summary>
    public interface IPerformance
    {
        /// <summary>
        /// Starts measurement of specified feature.
        /// </summary>
        /// <param name="feature">The name of the measurable method.</param>
        /// <returns>The disposable object.</returns>
        IDisposable Measure(string feature);

        /// <summary>
        /// Returns in-use <see cref="PerformanceCounter"/> objects.
        /// </summary>    
        IDictionary<string, PerformanceCounter> PerformanceCounters { get; }    
    }
}
