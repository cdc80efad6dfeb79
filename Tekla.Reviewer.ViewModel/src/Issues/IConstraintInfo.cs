/*
 * Editable, change-notifying contract wrapping a Constraint, with a read-only analysing flag and
 * settable progress percentage.
 */
using System.ComponentModel;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    public interface IConstraintInfo : IObjectContainer, IEditableObject, INotifyPropertyChanged
    {
        bool IsAnalysing { get; }

        int ProgressPercentage { get; set; }

        Constraint Constraint { get; }
    }
}
