/*
 * Keeps per-feature timing counters that carry over between runs in an XML file under the default
 * root folder. The constructor loads any saved counters. Measure returns a timing scope for a
 * feature and creates that feature's counter on first use. Dispose logs each counter's statistics
 * and writes the whole set back to the file. Load and save failures are only logged, so a missing
 * or unreadable file leaves the counters empty instead of stopping construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services
{
    [Export(typeof(IPerformance))]
    internal class Performance : IPerformance
    {
        /// <summary>
        /// Shared by load and save, so both read and write the same XML shape for the counter
        /// collection.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof (PerformanceCounterCollection));

        private static readonly string PerformanceStatisticsFileName = Path.Combine(Primitive.DefaultRootFolder,
                                                                                    "performance.xml");

        /// <summary>
        /// Keyed by feature name. PerformanceCounters exposes this same dictionary, so callers see
        /// the live counters rather than a snapshot.
        /// </summary>
        private readonly Dictionary<string, PerformanceCounter> mPerformanceCounters =
            new Dictionary<string, PerformanceCounter>();

        public Performance()
        {
            try
            {
                if (File.Exists(PerformanceStatisticsFileName))
                {
                    using (FileStream fileStream = File.OpenRead(PerformanceStatisticsFileName))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(fileStream))
                        {
                            var counters = (PerformanceCounterCollection) Serializer.Deserialize(xmlReader);
                            foreach (PerformanceCounter counter in counters)
                            {
                                // Add throws on a feature name that appears twice in the file. The
                                // catch then logs the error and keeps the counters added before
                                // it.
                                mPerformanceCounters.Add(counter.Feature, counter);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.WriteLine("Failed to load performance statistics. {0}", e.Message);
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, PerformanceCounter> pair in mPerformanceCounters)
            {
                pair.Key.WriteLine("Samples: {0}", pair.Value.Samples);
                pair.Key.WriteLine("Elapsed: {0}", pair.Value.Elapsed);
                pair.Key.WriteLine("Minimum: {0}", pair.Value.Minimum);
                pair.Key.WriteLine("Maximum: {0}", pair.Value.Maximum);
                pair.Key.WriteLine("Average: {0}", pair.Value.Average);
            }

            try
            {
                // File.Create truncates an existing file, so the saved set replaces the file's
                // earlier contents.
                using (FileStream fileStream = File.Create(PerformanceStatisticsFileName))
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(fileStream))
                    {
                        var counters = new PerformanceCounterCollection();
                        foreach (PerformanceCounter counter in mPerformanceCounters.Values)
                        {
                            counters.Add(counter);
                        }
                        Serializer.Serialize(xmlWriter, counters);
                    }
                }
            }
            catch (Exception e)
            {
                this.WriteLine("Failed to save performance statistics. {0}", e.Message);
            }
        }

        public IDisposable Measure(string feature)
        {
            // GetOrAdd builds the counter from the feature key only when none exists. The
            // counter's own Measure supplies the disposable scope handed back to the caller.
            return mPerformanceCounters.GetOrAdd(feature, k => new PerformanceCounter(k)).Measure();
        }

        public IDictionary<string, PerformanceCounter> PerformanceCounters
        {
            get { return mPerformanceCounters; }
        }
    }
}
