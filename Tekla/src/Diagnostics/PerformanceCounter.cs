/*
 * Accumulates timing samples for a named feature: count, total, minimum, maximum and mean.
 * AddSample updates all of these together under one lock. Samples come from the token returned by
 * Measure(), which records the time on its first Dispose, or from Measure(Action), which times the
 * delegate even when it throws. The TimeSpan properties are hidden from XmlSerializer and mirrored
 * by string properties, so PerformanceCounterCollection can round-trip counters through XML as
 * text.
 */
namespace Tekla.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;    
    using System.Xml.Serialization;

    public sealed class PerformanceCounter
    {
        public PerformanceCounter()
        {
            Feature = string.Empty;
            Samples = 0;
            Elapsed = TimeSpan.Zero;
            // Starting the minimum at MaxValue and the maximum at MinValue lets the first sample
            // replace both. A counter with no samples keeps these extreme values.
            Minimum = TimeSpan.MaxValue;
            Maximum = TimeSpan.MinValue;
            Average = TimeSpan.Zero;
        }

        public PerformanceCounter(string feature)
        {
            Feature = feature;
            Samples = 0;
            Elapsed = TimeSpan.Zero;
            Minimum = TimeSpan.MaxValue;
            Maximum = TimeSpan.MinValue;
            Average = TimeSpan.Zero;
        }

        public IDisposable Measure()
        {
            Stopwatch sw = Stopwatch.StartNew();

            // The closure keeps the stopwatch and reads its elapsed time at Dispose.
            // DisposableToken runs the action once, so disposing twice adds one sample.
            return new DisposableToken(() => AddSample(sw.Elapsed));
        }

        public void Measure(Action methodToMeasure)
        {
            if (methodToMeasure == null)
            {
                throw new ArgumentNullException("methodToMeasure");
            }

            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                methodToMeasure();
            }
            finally
            {
                // The finally records the time even when the delegate throws; the exception then
                // continues to the caller.
                AddSample(sw.Elapsed);
            }
        }

        public void AddSample(TimeSpan sample)
        {
            // Samples, total, extremes and average change together under the lock, so concurrent
            // samples cannot interleave their updates.
            lock (this.synchronized)
            {
                this.Samples++;
                this.Elapsed += sample;
                
                if (sample < this.Minimum)
                {
                    this.Minimum = sample;
                }

                if (sample > this.Maximum)
                {
                    this.Maximum = sample;
                }

                // Integer division of ticks truncates: 3 samples totalling 10 ticks give an
                // average of 3 ticks. Samples was just incremented, so the divisor is at least 1.
                this.Average = TimeSpan.FromTicks(this.Elapsed.Ticks / this.Samples);
            }
        }

        public string Feature { get; set; }

        public int Samples { get; set; }

        [XmlIgnore]
        public TimeSpan Elapsed { get; set; }

        [XmlElement("Elapsed", DataType = "duration"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string ElapsedXmlFormat
        {
            // TimeSpan.ToString writes the constant format, for example "00:00:01.5000000", which
            // TimeSpan.Parse reads back in the setter.
            get { return this.Elapsed.ToString(); }
            set { this.Elapsed = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan Minimum { get; set; }

        [XmlElement("Minimum", DataType = "duration"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string MinimumXmlFormat
        {
            get { return this.Minimum.ToString(); }
            set { this.Minimum = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan Maximum { get; set; }

        [XmlElement("Maximum", DataType = "duration"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string MaximumXmlFormat
        {
            get { return this.Maximum.ToString(); }
            set { this.Maximum = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan Average { get; set; }
        
        [XmlElement("Average", DataType = "duration"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string AverageXmlFormat
        {
            get { return this.Average.ToString(); }
            set { this.Average = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Private so no outside code can take this lock; only AddSample locks it.
        /// </summary>
        private readonly object synchronized = new object();
    }
}
