namespace Tekla.Reviewer.UserInterface.Notes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Shell;

    /// <summary>
    ///  Dialog for defining a password for export note.
    /// </summary>
    public class ExportNoteDialog : Window
    {
        /// <summary>
        /// Identificator used by controller request password again box.
        /// </summary>
        private const string RepeatPasswordName = "PART_RepeatPassword";

        /// <summary>
        /// Initializes the <see cref="ExportNoteDialog"/> class.
        /// </summary>
        static ExportNoteDialog()
        {
            // Points the default style key at this window type so its themed template is used.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ExportNoteDialog),
                new FrameworkPropertyMetadata(typeof(ExportNoteDialog)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportNoteDialog" /> class.
        /// </summary>
        public ExportNoteDialog()
        {
            // The validation handler is attached when a view model is assigned, whichever way it
            // is set.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Is called when we apply template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The close request is wired only if the DataContext is already set when the template
            // is applied; a later view model is not wired to Close.
            var dialog = this.DataContext as DialogViewModel;
            if (dialog != null)
            {
                dialog.RequestClose += (s, e) => this.Close();
            }
        }

        /// <summary>
        /// Is called when data context is changed.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Changed property change values</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dialog = e.NewValue as DialogViewModel;
            if (dialog != null)
            {
                // Validation errors raised by child bindings bubble up to the window and are
                // passed to the view model; a handler is added for each new view model and never
                // removed.
                this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(dialog.OnValidationError));
            }
        }
    }
}
