/*
 * Keeps the measurements shown in the 3D view as a collection, each mapped to the markup drawn for
 * it. Add builds the graphics through the factory from the measurement's points, unit and named
 * format, then puts the markup in the workspace. Remove and Clear take markups out of the
 * workspace and out of the map together. Every actual change raises Changed, and GetMeasurement
 * maps a markup back by searching the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Settings;

namespace Tekla.Reviewer.ViewModel.Measurements
{
    /// <summary>
    /// The measurements shown in the 3D view, each drawn as one measurement markup in its own
    /// unit and format.
    /// </summary>
    [Export(typeof(IMeasurements))]
    internal sealed class Measurements : IMeasurements
    {
        private readonly Dictionary<Measurement, IMarkup> _markups = new Dictionary<Measurement, IMarkup>();

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(IMeasurementGraphicsFactory))]
        public IMeasurementGraphicsFactory MeasurementGraphicsFactory { private get; set; }

        public event EventHandler<ChangedEventArgs> Changed;

        public int Count { get { return _markups.Count; } }

        public bool IsReadOnly { get { return false; } }

        public Measurement GetMeasurement(IMarkup markup)
        {
            // A linear search over all entries; a markup that is not found yields null, the
            // default key.
            return markup == null ? null : _markups.FirstOrDefault(i => i.Value.Equals(markup)).Key;
        }

        /// <summary>
        /// A measurement whose points give no graphics is not added; one with no format of its
        /// own gets the factory's.
        /// </summary>
        public void Add(Measurement item)
        {
            // Null and already added measurements are ignored without raising Changed.
            if (item == null || _markups.ContainsKey(item))
                return;

            // Decimal formats are searched before fraction formats; with no name match, null is
            // passed to the factory.
            var format = QuantityUnitFormat.Decimals.Concat(QuantityUnitFormat.Fractions).Where(f => f.Name == item.QuantityUnitFormat).Select(f => f.FormatString).FirstOrDefault();
            var graphics = MeasurementGraphicsFactory.CreateGraphics(item.Start.ToPickResult(), item.End.ToPickResult(), MeasurementGraphicsState.Committed, item.UnitType, format);
            if (graphics == null)
                return;

            var markup = Workspace.Markups.Add(PresentationStyles.Measurement, graphics);
            // DataObject links the markup back to its measurement, in the same way issue markups
            // carry their issue.
            markup.DataObject = item;
            _markups.Add(item, markup);
            Changed.Raise(this, new MarkupsChangedEventArgs());
        }

        public bool Remove(Measurement item)
        {
            IMarkup markup;
            if (item == null || !_markups.TryGetValue(item, out markup))
                return false;

            _markups.Remove(item);
            Workspace.Markups.Remove(markup);
            Changed.Raise(this, new MarkupsChangedEventArgs());
            return true;
        }

        public void Clear()
        {
            if (_markups.Count == 0)
                return;

            // One call removes all the markups; Changed is raised only when there was something to
            // remove.
            Workspace.Markups.Remove(_markups.Values.ToArray());
            _markups.Clear();
            Changed.Raise(this, new MarkupsChangedEventArgs());
        }

        public bool Contains(Measurement item)
        {
            return item != null && _markups.ContainsKey(item);
        }

        public void CopyTo(Measurement[] array, int arrayIndex)
        {
            // Only the measurements are copied, in the map's key order.
            _markups.Keys.CopyTo(array, arrayIndex);
        }

        public IEnumerator<Measurement> GetEnumerator()
        {
            // Returns a copy, so the collection can change while it is being enumerated.
            return _markups.Keys.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
