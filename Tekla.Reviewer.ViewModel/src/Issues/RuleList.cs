/*
 * Keeps a read-only, observable list of ConstraintInfo wrappers in step with the imported
 * constraints collection. Once MEF has set Constraints and ModelParts, OnImportsSatisfied
 * subscribes to change notifications and then runs one reset pass, so constraints that already
 * existed also get wrappers. A reset reconciles the whole list: it adds wrappers for constraints
 * without one, then removes and disposes wrappers whose constraint is gone. Other change kinds
 * remove the wrappers for old items and add wrappers for new items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Issues
{
    [Export(typeof(RuleList))]
    public class RuleList : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Backing store that only this class changes. Outside code sees it through
        /// ConstraintInfos.
        /// </summary>
        private readonly ObservableCollection<IConstraintInfo> _constraintInfos = new ObservableCollection<IConstraintInfo>();

        public RuleList()
        {
            ConstraintInfos = _constraintInfos.AsReadOnly();
        }

        [Import(typeof(IConstraints))]
        public IConstraints Constraints { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        public IEnumerable<IConstraintInfo> ConstraintInfos { get; private set; }

        /// <summary>
        /// Called when all import parts are loaded.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Constraints.AddCollectionChangedHandler(OnConstrainsCollectionChanged);

            // The subscription comes before this manual reset, so a change made right after the
            // initial pass is still delivered.
            OnConstrainsCollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }


        private void OnConstrainsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            using (new PerformanceTracer("RuleList.OnConstrainsCollectionChanged"))
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        // Adds a wrapper only for constraints that have none yet, matched with
                        // Equals, so repeated resets never duplicate an entry.
                        _constraintInfos.AddRange(Constraints.Where(constraint => !ConstraintInfos.ToArray().Any(constrainInfo => constrainInfo.Constraint.Equals(constraint))).Select(constraint => new ConstraintInfo(constraint, ModelParts)));
                        // ToArray snapshots the list, so removing items inside the loop does not
                        // change the sequence being enumerated.
                        foreach (var item in ConstraintInfos.ToArray().Where(constrainInfo => !Constraints.Any(issueType => issueType.Equals(constrainInfo.Constraint))))
                        {
                            _constraintInfos.Remove(item);
                            (item as IDisposable)?.Dispose();
                        }
                        break;
                    default:
                        // Non-reset changes handle only items of type Constraint. Every wrapper
                        // equal to an old item is removed and disposed.
                        if (e.OldItems != null)
                        {
                            foreach (var item in e.OldItems.OfType<Constraint>().SelectMany(element => ConstraintInfos.ToArray().Where(constrainInfo => constrainInfo.Constraint.Equals(element))))
                            {
                                _constraintInfos.Remove(item);
                                (item as IDisposable)?.Dispose();
                            }
                        }
                        if (e.NewItems != null)
                        {
                            // New items are added without the duplicate check that the reset path
                            // uses.
                            _constraintInfos.AddRange(e.NewItems.OfType<Constraint>().Select(constraint => new ConstraintInfo(constraint, ModelParts)));
                        }
                        break;
                }
            }
        }
    }
}
