using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface.Online
{
    /// <summary>
    /// Window to guide Evaluation Code to TRC.
    /// </summary>
    [SuppressMessage("Microsoft.Hungarian", "HN03:SpuriousEventNames", Justification = "This is a dialog, controller triggers EventArgs")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification="This is a dialog")]
    public class EvaluationDialog : Window
    {
        // <summary>
        /// Static constructor to set the DefaultStyleKey for this control.
        /// </summary>
        static EvaluationDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EvaluationDialog), new FrameworkPropertyMetadata(typeof(EvaluationDialog)));
        }

        /// <summary>
        /// Close window after button press
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The close handler is attached only if the DataContext is already a DialogViewModel
            // when the template is applied; one set later is not wired.
            var dialogVM = this.DataContext as DialogViewModel;
            if (dialogVM != null)
            {
                // Lets the view model close the dialog without a reference to the window.
                dialogVM.RequestClose += (s, e) => Close();
            }
        }
    }
}
