/*
 * Asks the user to confirm every rule removal announced through the constraint controller's
 * Removing event. Any answer other than OK sets Cancel, which vetoes the removal. If an earlier
 * handler has already cancelled, no dialog is shown.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.UserInterface.Issues
{
    [SystemComponent]
    internal sealed class ConfirmConstraintRemoval : IPartImportsSatisfiedNotification
    {
        [Import(typeof(ConstraintController))]
        public ConstraintController ConstraintController { get; set; }

        public void OnImportsSatisfied()
        {
            // The subscription is made here because ConstraintController is only available once
            // the composition container has filled the import.
            ConstraintController.Removing += (s, e) =>
                                       {
                                           if (e.Cancel)
                                           {
                                               return;
                                           }

                                           if (ShowConfirmRemoveDialog(e.Value) != WpfMessageBoxResult.OK)
                                           {
                                               e.Cancel = true;
                                           }
                                       };
        }

        /// <summary>
        /// The question text is the RemoveRule format string from the application resources with
        /// the constraint's name substituted in. The caption is a fixed product-name prefix
        /// followed by the RemoveRuleHeader resource.
        /// </summary>
        private static WpfMessageBoxResult ShowConfirmRemoveDialog(IConstraintInfo constraint)
        {
            return MessageBox.ShowQuestion(
                string.Format(
                     Application.Current.FindStringResource("ConfirmConstraintRemoval.RemoveRule"),
                     constraint.Constraint.Name),
                "Tekla BIMsight - " + Application.Current.FindStringResource("ConfirmConstraintRemoval.RemoveRuleHeader"),
                 MessageBoxButton.OKCancel);

        }
    }
}
