/*
 * Base for rule criteria that raises PropertyChanged and gives typed cloning through CopyTo.
 * ClashCriteria copies its filters, distances and flags into another ClashCriteria, copying the
 * filter descriptors and distance parameters through their own Clone. Its setters raise
 * PropertyChanged only when the new value differs from the old one.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// What a rule checks; each checker supports its own criteria type.
    /// </summary>
    public abstract class ConstraintCriteria : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Writes this instance's values into the given criteria; ClashCriteria ignores a target of
        /// any other type.
        /// </summary>
        public abstract void CopyTo(ConstraintCriteria criteria);

        public abstract ConstraintCriteria Clone();

        /// <summary>
        /// ICloneable callers receive the typed Clone result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Criteria of the clash check: the parts to check against each other, given as filters,
    /// and the distances that count as a clash.
    /// </summary>
    public sealed class ClashCriteria : ConstraintCriteria
    {
        /// <summary>
        /// Never null: the setter turns a null array into an empty one.
        /// </summary>
        private CompositeFilterDescriptor[] compositeFilterDescriptors = new CompositeFilterDescriptor[0];
        private DistanceParameter minimumDistance = new DistanceParameter();
        private DistanceParameter overlapTolerance = new DistanceParameter();
        // A new rule checks the building elements; only reinforcing bars are left out, as fasteners are not included.
        private bool includeRebars = true;
        private bool includeFasteners;

        public override void CopyTo(ConstraintCriteria criteria)
        {
            var target = criteria as ClashCriteria;
            if (target != null)
            {
                // Each descriptor is cloned into a new array. Because the array setter compares
                // references, it raises PropertyChanged on the target every time.
                target.CompositeFilterDescriptors = CompositeFilterDescriptors.Select(i => i.Clone()).ToArray();
                target.MinimumDistance = MinimumDistance.Clone();
                target.OverlapTolerance = OverlapTolerance.Clone();
                target.IncludeRebars = IncludeRebars;
                target.IncludeFasteners = IncludeFasteners;
            }
        }

        public override ConstraintCriteria Clone()
        {
            // Starts from a default instance and overwrites every field through CopyTo, so the two
            // stay in step.
            var clone = new ClashCriteria();
            CopyTo(clone);
            return clone;
        }

        public CompositeFilterDescriptor[] CompositeFilterDescriptors
        {
            get { return compositeFilterDescriptors; }
            // Reference comparison: a different array with the same content still raises the
            // event, and assigning null replaces an existing array with an empty one.
            set { if (compositeFilterDescriptors != value) { compositeFilterDescriptors = value ?? new CompositeFilterDescriptor[0]; RaisePropertyChanged("CompositeFilterDescriptors"); } }
        }

        public DistanceParameter MinimumDistance
        {
            get { return minimumDistance; }
            // Compared with Equals, so a value equal to the current one raises no event.
            set { if (!Equals(minimumDistance, value)) { minimumDistance = value; RaisePropertyChanged("MinimumDistance"); } }
        }

        public DistanceParameter OverlapTolerance
        {
            get { return overlapTolerance; }
            set { if (!Equals(overlapTolerance, value)) { overlapTolerance = value; RaisePropertyChanged("OverlapTolerance"); } }
        }

        public bool IncludeRebars
        {
            get { return includeRebars; }
            set { if (includeRebars != value) { includeRebars = value; RaisePropertyChanged("IncludeRebars"); } }
        }

        public bool IncludeFasteners
        {
            get { return includeFasteners; }
            set { if (includeFasteners != value) { includeFasteners = value; RaisePropertyChanged("IncludeFasteners"); } }
        }
    }
}
