/*
 * A typed list of counters whose XmlRoot attribute makes XmlSerializer name the root element
 * PerformanceCounters.
 */
namespace Tekla.Diagnostics
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot("PerformanceCounters")]
    public sealed class PerformanceCounterCollection : List<PerformanceCounter>
    {
    }    
}
