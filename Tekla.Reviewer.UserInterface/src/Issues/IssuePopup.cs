/*
 * A templated items control edits the assignee and state of the issues given as ItemsSource. On
 * load, and when ItemsSource changes after loading, SetCommonValues fills in the assignee text box
 * and checks the matching state item when the issues agree. An accepted text edit writes the text
 * as assignee to every issue. A click on a menu item bound to an IssueState sets that state on
 * every issue. Both paths then notify each distinct constraint once, refresh the issue list and
 * close the enclosing popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF;
using Tekla.WPF.Controls;
using Tekla.WPF.Shell;

namespace Tekla.Reviewer.UserInterface.Issues
{
    
    /// <summary>
    /// Both parts are looked up by name and may be absent; each use checks for null.
    /// </summary>
    [TemplatePart(Name = ElementAssignTo, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementStateItems, Type = typeof(ItemsControl))]
    internal class IssuePopup : ItemsControl
    {
        private const string ElementAssignTo = "PART_AssignTo";
        private const string ElementStateItems = "PART_StateItems";
        /// <summary>
        /// Set to the shared IssueState only when all issues have one assignee and one state;
        /// otherwise it keeps its previous value.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(object), typeof(IssuePopup), new PropertyMetadata(null));
        
        static IssuePopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IssuePopup), new FrameworkPropertyMetadata(typeof(IssuePopup)));
        }

        public IssuePopup()
        {
            // Routed events from template children bubble up to these handlers, so the text box
            // and menu items need no subscriptions of their own.
            this.AddHandler(TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(EditAccepted));
            this.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuClicked));
            this.Loaded += (s, e) => SetCommonValues();
        }

        /// <summary>
        /// Template is ready to be applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            {
                base.OnApplyTemplate();

                // Focus is handled only when the control sits in PropertiesPopupContent whose
                // parent is a Popup.
                var popupContent = this.FindParent<PropertiesPopupContent>();
                var textBox = Template.FindName(ElementAssignTo, this) as TextBox;
                if (textBox != null && popupContent != null && popupContent.Parent is Popup)
                {
                    textBox.GotKeyboardFocus += ((s, e) =>
                        {
                            // Set popup focusable true explicitly
                            Tekla.WPF.Shell.Shell.SetFocusToPopup((Popup)popupContent.Parent);
                            // Set focus explicitly to child in order for caret to appear
                            textBox.Focus();
                        });
                }
            }
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Before loading, the Loaded handler fills the values; this covers later changes.
            if (this.IsLoaded)
                SetCommonValues();
        }

        private void SetCommonValues()
        {
            if (this.Template != null && ItemsSource != null)
            {
                // Sets keep distinct values. Three issues assigned A, A and B give {A, B}, count
                // 2, so the text box is left untouched.
                HashSet<string> values = new HashSet<string>();
                HashSet<IssueState> state = new HashSet<IssueState>();
                IEnumerable<Issue> items = ItemsSource.OfType<Issue>();
                foreach (Issue issue in items)
                {
                    values.Add(issue.AssignedTo);
                    state.Add(issue.State);
                }

                TextBox textBox = Template.FindName(ElementAssignTo, this) as TextBox;
                // An empty ItemsSource gives count 0, so nothing is written.
                if (textBox != null && values.Count == 1)
                {
                    textBox.Text = values.First();
                    if (state.Count == 1)
                        State = state.First();
                }

                ItemsControl stateItems = Template.FindName(ElementStateItems, this) as ItemsControl;
                // Mixed states leave the check marks as they were.
                if (stateItems != null && state.Count == 1)
                {
                    IssueState currentState = state.First();
                    foreach (IssueState item in stateItems.Items.OfType<IssueState>())
                    {
                        // Items whose containers are not generated yet return null and are
                        // skipped.
                        MenuItem i = stateItems.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
                        if (i != null)
                            i.IsChecked = item == currentState;
                    }
                }
            }
        }

        private void CloseParentPopup()
        {
            PropertiesPopupContent popupContent = this.FindParent<PropertiesPopupContent>();
            if (popupContent != null && popupContent.Parent is Popup)
            {
                Popup popup = popupContent.Parent as Popup;
                popup.IsOpen = false;
            }
        }

        private void EditAccepted(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null && ItemsSource != null && Constraints != null)
            {
                string text = textBox.Text;
                // A set, so a constraint shared by several issues is notified once; five issues
                // under two constraints give two Modified calls.
                HashSet<Constraint> usedConstraints = new HashSet<Constraint>();
                foreach (Issue issue in ItemsSource.OfType<Issue>())
                {
                    issue.AssignedTo = text;
                    usedConstraints.Add(Issues.GetConstraint(issue));
                }

                foreach (Constraint c in usedConstraints)
                {
                    c.Modified();
                }

                if (IssueList != null)
                    IssueList.Refresh();

                CloseParentPopup();
                // Marks the event handled so it stops bubbling past this control.
                e.Handled = true;
            }
        }

        private void OnMenuClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = e.OriginalSource as MenuItem;
            // Other menu clicks pass through unhandled.
            if (menuItem != null && menuItem.DataContext is IssueState && ItemsSource != null && Constraints != null)
            {
                IssueState state = (IssueState)menuItem.DataContext;
                HashSet<Constraint> usedConstraints = new HashSet<Constraint>();
                IEnumerable<Issue> issues = ItemsSource.OfType<Issue>();
                foreach (Issue issue in issues)
                {
                    issue.State = state;
                    usedConstraints.Add(Issues.GetConstraint(issue));
                }

                // Indicators are updated after every state is set and before constraints are
                // notified.
                IssueList.IssueIndicators.UpdateIndicators();

                foreach (Constraint c in usedConstraints)
                {
                    c.Modified();
                }

                if (IssueList != null)
                    IssueList.Refresh();

                CloseParentPopup();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set by whoever creates the popup; edits are ignored while Constraints is null.
        /// </summary>
        public IConstraints Constraints { private get; set; }

        public IIssues Issues { private get; set; }

        public IssueList IssueList { private get; set; }

        public object State
        {
            get { return GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
    }
}
