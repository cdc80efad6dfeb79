/*
 * Provides a window for creating or editing the constraint that is passed in as DataContext. When
 * DataContext changes, the window picks New or Edit mode depending on whether the project's
 * constraint library already holds that identifier, and for clash criteria it hosts an
 * InterObjectsConstrainView. OK commits the view's edit. On success it marks the constraint
 * modified, adds it to the library if it is absent, and closes; on failure it copies the collected
 * binding errors into ValidationErrors and restarts the edit. The window hides while the main
 * window is minimized, closes when an edited constraint leaves the library, and detaches its
 * handlers on closing and closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Tekla.Reviewer.UserInterface.Issues
{
    [TemplatePart(Name = ElementNameOkButton, Type = typeof(Button))]
    [TemplatePart(Name = ElementNameCancelButton, Type = typeof(Button))]

    public class EditConstrainDialog : Window
    {
        private const string EditRuleAutomationId = "EditRuleWindow";
        /// <summary>
        /// Holds the errors currently reported by bindings inside the window. OnValidationError
        /// keeps this set up to date, and it drives HasValidationErrors.
        /// </summary>
        private readonly HashSet<ValidationError> _validationErrors = new HashSet<ValidationError>();
        /// <summary>
        /// Holds the errors shown to the user. It is cleared on each OK press and refilled only
        /// when the commit fails.
        /// </summary>
        private readonly ObservableCollection<ValidationError> _validationErrorsToShow = new ObservableCollection<ValidationError>();

        static EditConstrainDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditConstrainDialog), new FrameworkPropertyMetadata(typeof(EditConstrainDialog)));
        }

        /// <summary>
        /// Registered as a dependency property so the template can bind to it. It starts false and
        /// is recomputed after every validation event.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorsProperty = DependencyProperty.Register("HasValidationErrors", typeof(bool), typeof (EditConstrainDialog), new UIPropertyMetadata(false));

        private readonly IProjectData _projectData;
        private readonly IWorkspace _workspace;

        private const string ElementNameOkButton = "PART_OkButton";
        private const string ElementNameCancelButton = "PART_CancelButton";

        /// <summary>
        /// Only Edit mode makes the window close when its constraint disappears from the library.
        /// </summary>
        private EditConstrainDialogMode _mode;

        public EditConstrainDialog(IProjectData projectData, IWorkspace workspace)
        {
            if(projectData == null)
            {
                throw new ArgumentException("projectData");
            }

            if (workspace == null)
            {
                throw new ArgumentException("workspace");
            }

            _projectData = projectData;
            _workspace = workspace;

            // Validation.ErrorEvent bubbles up from child bindings that have
            // NotifyOnValidationError set, so registering on the window catches errors from the
            // hosted content.
            DataContextChanged += OnDataContextChanged;
            _projectData.Constraints.AddCollectionChangedHandler(OnConstrainsLibraryChanged);
            AddHandler(System.Windows.Controls.Validation.ErrorEvent, new RoutedEventHandler(OnValidationError));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Either button may be missing from the template; a missing button is simply left
            // unwired.
            if (Template.FindName(ElementNameOkButton, this) is Button button)
            {
                button.Click += OnOkButtonPressed;
            }

            if (Template.FindName(ElementNameCancelButton, this) is Button cancelButton)
            {
                cancelButton.Click += OnCancelButtonPressed;
            }
            AutomationProperties.SetAutomationId(this, EditRuleAutomationId);
            // This subscription is removed in OnClosed.
            Application.Current.MainWindow.StateChanged += ApplicationWindowStateChanged;
        }

        void ApplicationWindowStateChanged(object sender, EventArgs e)
        {
            // Normal and Maximized show the window and Minimized hides it; any other state leaves
            // Visibility as it is.
            switch (Application.Current.MainWindow.WindowState)
            {
                case WindowState.Normal:
                case WindowState.Maximized:
                    Visibility = System.Windows.Visibility.Visible;
                    break;
                case WindowState.Minimized:
                    Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Adds or removes errors as bindings report them. Since the store is a HashSet, the same
        /// error added twice counts once. For example, two errors added and then one removed leave
        /// one error, so HasValidationErrors stays true.
        /// </summary>
        private void OnValidationError(object sender, RoutedEventArgs e)
        {
            var args = e as ValidationErrorEventArgs;

            if (args == null)
            {
                throw new Exception("Unexpected event args");
            }

            switch (args.Action)
            {
                case ValidationErrorEventAction.Added:
                    _validationErrors.Add(args.Error);
                    break;

                case ValidationErrorEventAction.Removed:
                    _validationErrors.Remove(args.Error);
                    break;

                // Any action other than Added or Removed throws.
                default:
                    throw new Exception("Unknown action");
            }

            HasValidationErrors =  _validationErrors.Any();
        }

        /// <summary>
        /// Clearing DataContext, as OnClosing does, lands in the else branch and clears Content. A
        /// constraint whose criteria are not ClashCriteria sets the mode but leaves Content as it
        /// was.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var constraint = e.NewValue as IConstraintInfo;
            if (constraint != null)
            {
                _mode = _projectData.Constraints[constraint.Constraint.Identifier] != null
                            ? EditConstrainDialogMode.Edit
                            : EditConstrainDialogMode.New;
                if (constraint.Constraint.Criteria is ClashCriteria)
                {
                    Content = new InterObjectsConstrainView(_projectData, _workspace) {DataContext = constraint};
                } 
            }
            else
            {
                Content = null;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            Application.Current.MainWindow.StateChanged -= ApplicationWindowStateChanged;
            base.OnClosed(e);
        }

        private void OnCancelButtonPressed(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// In New mode the constraint is not yet in the library, so its absence there is expected.
        /// Only in Edit mode does a missing identifier close the window.
        /// </summary>
        private void OnConstrainsLibraryChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var constraint = DataContext as IConstraintInfo;
            if (constraint != null)
            {
                if (_mode == EditConstrainDialogMode.Edit && _projectData.Constraints[constraint.Constraint.Identifier] == null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// When Content is not an InterObjectsConstrainView, editSucceeded stays true and the
        /// constraint is committed as it stands.
        /// </summary>
        private void OnOkButtonPressed(object sender, RoutedEventArgs e)
        {
            _validationErrorsToShow.Clear();
            var constraint = DataContext as IConstraintInfo;
            if (constraint != null)
            {
                var editSucceeded = true;

                var view = Content as InterObjectsConstrainView;
                if (view != null)
                {
                    editSucceeded = view.CommitEdit();
                }

                if (editSucceeded)
                {
                    constraint.Constraint.Modified();
                    // An edited constraint is already in the library, so only a new one is added.
                    // The library change this triggers finds the identifier, so
                    // OnConstrainsLibraryChanged does not close the window a second time.
                    if (_projectData.Constraints[constraint.Constraint.Identifier] == null)
                    {
                        _projectData.Constraints.Add(constraint.Constraint);
                    }
                    Close();
                }
                else
                {
                    foreach (var error in _validationErrors)
                    {
                        _validationErrorsToShow.Add(error);
                    }

                    view.BeginEdit();
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The library handler is detached before anything else is torn down.
            _projectData.Constraints.RemoveCollectionChangedHandler(OnConstrainsLibraryChanged);
            var view = Content as InterObjectsConstrainView;
            if (view != null)
            {
                view.CancelEdit();
                // The hosted view's edit is cancelled and its context cleared. Setting the
                // window's DataContext to null then runs OnDataContextChanged, which clears
                // Content.
                view.DataContext = null;

            }

            DataContext = null;
            base.OnClosing(e);
        }

        /// <summary>
        /// Returns the list captured at the last failed OK press, not the live set.
        /// </summary>
        public ObservableCollection<ValidationError> ValidationErrors
        {
            get { return _validationErrorsToShow; }
        }

        public bool HasValidationErrors
        {
            get { return (bool)GetValue(HasValidationErrorsProperty); }
            set { SetValue(HasValidationErrorsProperty, value); }
        }

        private enum EditConstrainDialogMode
        {
            New,

            Edit
        }
    }
}
