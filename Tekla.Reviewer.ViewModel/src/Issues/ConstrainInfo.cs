/*
 * Wraps a Constrain for the view, exposing a flat read-only list of the entity identifiers of all
 * its issues and an analysis progress value. The list is rebuilt at construction and whenever the
 * rule reports an Issues property change, through a handler that Dispose detaches. Edits follow
 * the IEditableObject pattern: BeginEdit clones the rule, CancelEdit copies the backup's Name and
 * Criteria back, and EndEdit discards the backup.
 */
namespace Tekla.Reviewer.ViewModel.Issues
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Tekla.Reviewer.Primitives;
    using Tekla.WPF;

    internal sealed class ConstrainInfo : IConstrainInfo, IEntityContainer, INotifyPropertyChanged, IEditableObject, IDisposable
    {
        private readonly ObservableCollection<String> _entitiesWithIssues = new ObservableCollection<String>();
        private readonly Constrain _constrain;
        private readonly ReadOnlyObservableCollection<String> _entitiesWithIssuesReadOnlyView;
        /// <summary>
        /// Starts at 100, so a new wrapper is not reported as analysing.
        /// </summary>
        private int _progressPercentage = 100;
        private Constrain _backupConstrain;
        private Boolean _inTxn;

        public ConstrainInfo(Constrain constrain, ISearch search)
        {
            if (constrain == null)
            {
                throw new ArgumentNullException("constrain");
            }

            _constrain = constrain;
            _entitiesWithIssuesReadOnlyView = new ReadOnlyObservableCollection<string>(_entitiesWithIssues);
            // Fills the list once up front; later refreshes come only from Issues change
            // notifications.
            this.SynchronizeEntitiesCollection(this, EventArgs.Empty);

            _constrain.AddPropertyChangedHandler(this.OnConstrainPropertyChanged);
        }

        void IDisposable.Dispose()
        {
            _constrain.RemovePropertyChangedHandler(OnConstrainPropertyChanged);
        }

        private void OnConstrainPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if ("Issues".Equals(e.PropertyName))
            {
                this.SynchronizeEntitiesCollection(sender, e);
            }
        }

        private void SynchronizeEntitiesCollection(Object sender, EventArgs e)
        {
            // Rebuilds the list from scratch, so an entity shared by two issues appears twice.
            _entitiesWithIssues.Clear();
            foreach (String entity in _constrain.Issues.SelectMany(issue => issue.Entities))
            {
                _entitiesWithIssues.Add(entity);
            }
        }

        void IEditableObject.BeginEdit()
        {
            // Nested BeginEdit calls are ignored, so the first snapshot is the one kept.
            if (!_inTxn)
            {
                _backupConstrain = (Constrain)_constrain.Clone();
                _inTxn = true;
            }
        }

        void IEditableObject.CancelEdit()
        {
            if (_inTxn)
            {
                // Only Name and Criteria are restored; any other changes made during the edit
                // remain.
                _constrain.Name = _backupConstrain.Name;
                _backupConstrain.Criteria.CopyTo(_constrain.Criteria);
                _inTxn = false;
            } 
        }

        void IEditableObject.EndEdit()
        {
            if (_inTxn)
            {
                _backupConstrain = null;
                _inTxn = false;
            }
        }

        public IEnumerable Entities
        {
            get { return _entitiesWithIssuesReadOnlyView; }
        }

        public Boolean IsAnalysing
        {
            // Any value other than 100 counts as running: 40 gives true and 100 gives false.
            get { return ProgressPercentage != 100; }
        }

        public Int32 ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                if (_progressPercentage != value)
                {
                    _progressPercentage = value;
                    // IsAnalysing is derived from this value, so its change is announced as well.
                    PropertyChanged.Raise(this, "ProgressPercentage");
                    PropertyChanged.Raise(this, "IsAnalysing");
                }
            }
        }

        public Constrain Constrain
        {
            get { return _constrain; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
