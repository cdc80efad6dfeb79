/*
 * Wraps a constraint with a model-parts lookup, exposing analysis progress, the referenced model
 * objects and edit transactions. BeginEdit clones the constraint as a backup, CancelEdit copies
 * the backup's name and criteria back, and EndEdit discards the backup. Calls made outside a
 * transaction do nothing. A progress change raises notifications for both the progress value and
 * the derived analysing flag.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Tekla.ModelSharingFoundation.Data;

using S = Tekla.Reviewer.Primitives;

#endregion

namespace Tekla.Reviewer.ViewModel.Issues
{
    internal sealed class ConstraintInfo : IConstraintInfo
    {
        #region Implementation

        readonly IModelParts _modelParts;
        readonly S.Constraint _constraint;

        S.Constraint _backupConstraint;
        bool _inTxn;

        /// <summary>
        /// A second BeginEdit while already editing keeps the first backup, so CancelEdit restores
        /// the state from the start of the outer edit.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            if (!_inTxn)
            {
                _backupConstraint = (S.Constraint)_constraint.Clone();
                _inTxn = true;
            }
        }

        void IEditableObject.CancelEdit()
        {
            if (_inTxn)
            {
                _constraint.Name = _backupConstraint.Name;
                _backupConstraint.Criteria.CopyTo(_constraint.Criteria);
                _inTxn = false;
            }
        }

        void IEditableObject.EndEdit()
        {
            if (_inTxn)
            {
                _backupConstraint = null;
                _inTxn = false;
            }
        }

        #endregion

        public ConstraintInfo(S.Constraint constraint, IModelParts modelParts)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            if (modelParts == null)
                throw new ArgumentNullException("modelParts");

            _constraint = constraint;
            _modelParts = modelParts;
        }

        #region IConstraintInfo implementation

        /// <summary>
        /// Starts at 100, so a new instance reports that it is not analysing. Any other value, for
        /// example 40, makes IsAnalysing true.
        /// </summary>
        int _progressPercentage = 100;
        public bool IsAnalysing { get { return ProgressPercentage != 100; } }

        public int ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                if (_progressPercentage != value)
                {
                    _progressPercentage = value;
                    PropertyChanged.Raise(_ => ProgressPercentage);
                    PropertyChanged.Raise(_ => IsAnalysing);
                }
            }
        }

        public S.Constraint Constraint { get { return _constraint; } }

        public IEnumerable<ReferenceObject> Entities
        {
            // Gathers the entity ids from every issue and removes duplicate ids. It then looks up
            // the parts for each id and yields their reference objects, and this is evaluated
            // afresh on each enumeration.
            get { return _constraint.Issues.SelectMany(issue => issue.Entities).Distinct().SelectMany(id => _modelParts.GetParts(id)).Select(part => part.ReferenceObject); }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
