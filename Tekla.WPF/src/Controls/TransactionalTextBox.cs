using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Extends <see cref="TextBox" /> to add the ability to keep track of transactions.
    /// </summary>
    public class TransactionalTextBox : TextBox
    {
        #region Dependency Properties

        /// <summary>
        ///     This is used to allow explicit support for empty text.
        /// </summary>
        public static readonly DependencyProperty AllowEmptyTextProperty =
            DependencyProperty.Register("AllowEmptyText", typeof(bool), typeof(TransactionalTextBox),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        ///     This is used to specify whether to automatically commit the new value once the control loses focus.
        /// </summary>
        public static readonly DependencyProperty AutoAcceptProperty =
            DependencyProperty.Register("AutoAccept", typeof(bool), typeof(TransactionalTextBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        ///     This is used to specify whether text is automatically selected when the control obtains focus.
        /// </summary>
        public static readonly DependencyProperty AutoSelectOnFocusProperty =
            DependencyProperty.Register("AutoSelectOnFocus", typeof(bool), typeof(TransactionalTextBox),
                new FrameworkPropertyMetadata(false, (target, valueEvent) =>
                {
                    // The handlers below are attached only when the value changes to true, and
                    // only to a TransactionalTextBox.
                    var textBox = target as TransactionalTextBox;
                    var setValue = (bool)valueEvent.NewValue;
                    if (!setValue || textBox == null)
                    {
                        return;
                    }

                    // A click on an unfocused box would place the caret and clear the selection
                    // made on focus. Taking focus here and handling the click keeps the whole text
                    // selected.
                    textBox.PreviewMouseLeftButtonDown +=
                        (s, e) =>
                        {
                            if (!textBox.IsKeyboardFocusWithin)
                            {
                                textBox.Focus();
                                e.Handled = true;
                            }
                        };

                    textBox.GotKeyboardFocus +=
                        (s, e) => textBox.SelectAll();

                    // A double click selects the whole text instead of a single word.
                    textBox.MouseDoubleClick +=
                        (s, e) => textBox.SelectAll();

                }));

        /// <summary>
        ///     This is used to specify a command that is executed when a value is explicitly committed by TB.
        /// </summary>
        public static readonly DependencyProperty EditAcceptedCommandProperty =
            DependencyProperty.Register("EditAcceptedCommand", typeof(ICommand), typeof(TransactionalTextBox),
                new PropertyMetadata(null));

        /// <summary>
        ///     This is used to specify the parameter the edit accepted command (defined in
        ///     <see cref="EditAcceptedCommandProperty" />).
        /// </summary>
        public static readonly DependencyProperty EditAcceptedCommandParameterProperty =
            DependencyProperty.Register("EditAcceptedCommandParameter", typeof(object), typeof(TransactionalTextBox),
                new PropertyMetadata(null));

        /// <summary>
        ///     This is used to specify a command that is executed when transaction is cancelled by TB.
        /// </summary>
        public static readonly DependencyProperty EditCancelledCommandProperty =
            DependencyProperty.Register("EditCancelledCommand", typeof(ICommand), typeof(TransactionalTextBox),
                new PropertyMetadata(null));

        /// <summary>
        ///     This is used to specify the parameter the edit cancelled command (defined in
        ///     <see cref="EditCancelledCommandProperty" />).
        /// </summary>
        public static readonly DependencyProperty EditCancelledCommandParameterProperty =
            DependencyProperty.Register("EditCancelledCommandParameter", typeof(object), typeof(TransactionalTextBox),
                new PropertyMetadata(null));

        #endregion

        #region Routed Events

        /// <summary>
        ///     Raised when the TB has been edited.
        /// </summary>
        public event RoutedEventHandler Editing
            {
            add { AddHandler(EditingEvent, value); }
            remove { RemoveHandler(EditingEvent, value); }
            }

        /// <summary>
        ///     Raised when the TB value has been accepted via editing.
        /// </summary>
        public event RoutedEventHandler EditAccepted
            {
            add { AddHandler(EditAcceptedEvent, value); }
            remove { RemoveHandler(EditAcceptedEvent, value); }
            }

        /// <summary>
        ///     Raised when the TB value has been cancelled via editing.
        /// </summary>
        public event RoutedEventHandler EditCancelled
            {
            add { AddHandler(EditCancelledEvent, value); }
            remove { RemoveHandler(EditCancelledEvent, value); }
            }

        /// <summary>
        ///     Identifies the <see cref="EditingEvent" /> routed event.
        /// </summary>
        public static readonly RoutedEvent EditingEvent
            =
            EventManager.RegisterRoutedEvent("Editing", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(TransactionalTextBox));

        /// <summary>
        ///     Identifies the <see cref="EditAcceptedEvent" /> routed event.
        /// </summary>
        public static readonly RoutedEvent EditAcceptedEvent
            =
            EventManager.RegisterRoutedEvent("EditAccepted", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(TransactionalTextBox));

        /// <summary>
        ///     Identifies the <see cref="EditCancelledEvent" /> routed event.
        /// </summary>
        public static readonly RoutedEvent EditCancelledEvent
            =
            EventManager.RegisterRoutedEvent("EditCancelled", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(TransactionalTextBox));

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets whether an empty text is seen as an acceptable value when committed.
        /// </summary>
        public bool AllowEmptyText
        {
            get { return (bool)GetValue(AllowEmptyTextProperty); }
            set { SetValue(AllowEmptyTextProperty, value); }
        }

        /// <summary>
        ///     Gets or sets whether text committment occurs automatically when losing focus.
        /// </summary>
        public bool AutoAccept
        {
            get { return (bool)GetValue(AutoAcceptProperty); }
            set { SetValue(AutoAcceptProperty, value); }
        }

        /// <summary>
        ///     Gets or sets whether text entry selection is automatically applied when obtaining focus.
        /// </summary>
        public bool AutoSelectOnFocus
        {
            get { return (bool)GetValue(AutoSelectOnFocusProperty); }
            set { SetValue(AutoSelectOnFocusProperty, value); }
        }

        /// <summary>
        ///     Gets or sets a command that is executed when an edited value is explicitly committed by TB.
        /// </summary>
        public ICommand EditAcceptedCommand
        {
            get { return (ICommand)GetValue(EditAcceptedCommandProperty); }
            set { SetValue(EditAcceptedCommandProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the parameter of the command defined by the <see cref="EditAcceptedCommandProperty" />.
        /// </summary>
        public object EditAcceptedCommandParameter
        {
            get { return GetValue(EditAcceptedCommandParameterProperty); }
            set { SetValue(EditAcceptedCommandParameterProperty, value); }
        }

        /// <summary>
        ///     Gets or sets a command that is executed when an edited value is cancelled by TB.
        /// </summary>
        public ICommand EditCancelledCommand
        {
            get { return (ICommand)GetValue(EditCancelledCommandProperty); }
            set { SetValue(EditCancelledCommandProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the parameter of the command defined by the <see cref="EditCancelledCommandProperty" />.
        /// </summary>
        public object EditCancelledCommandParameter
        {
            get { return GetValue(EditCancelledCommandParameterProperty); }
            set { SetValue(EditCancelledCommandParameterProperty, value); }
        }

        #endregion

        #region Members

        /// <summary>
        ///     Stores the value the TB had prior to any changes
        /// </summary>
        private string previousValue;

        public TransactionalTextBox()
        {
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The snapshot is taken before the base handling, so every focus gain opens a new
            // edit.
            BeginEdit();
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Note: we only commit if the TB was edited; if it simply lost focus, we don't want to
            // commit any potential valid changes, which is what we want to reserve EditAccept to.
            if (AutoAccept && previousValue != null && previousValue != Text)
            {
                // Empty text with AllowEmptyText off reverts to the snapshot instead of being
                // committed.
                if (Text.Length > 0 || AllowEmptyText)
                    AcceptEdit();
                else
                    CancelEdit();
            }
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Enter with a modifier, or in a box that accepts returns, falls through to
                    // normal TextBox handling.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None && !AcceptsReturn)
                    {
                        if (Text.Length > 0 || AllowEmptyText)
                            AcceptEdit();
                        else
                            CancelEdit();

                        // Moving focus forward acts like Tab. The LostKeyboardFocus that follows
                        // sees previousValue as null and does nothing.
                        if (IsFocused
                         || IsKeyboardFocused
                         )
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                        // Marking the key handled stops the TextBox from acting on Enter itself.
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // Escape always reverts, whatever AllowEmptyText says, and then moves
                        // focus backward.
                        CancelEdit();

                        if (IsFocused
                         || IsKeyboardFocused
                         )
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));

                        e.Handled = true;
                    }
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        ///     Raises the <see cref="EditingEvent" /> event.
        /// </summary>
        protected virtual void BeginEdit()
        {
            // Editing handlers run first. The target is then refreshed from the source, so the
            // snapshot holds the source's current value rather than stale text.
            RaiseEvent(new RoutedEventArgs(EditingEvent, this));

            BindingExpression be = GetBindingExpression(TextBox.TextProperty);
            if (be != null)
                be.UpdateTarget();

            previousValue = Text;
        }

        /// <summary>
        ///     Raises the <see cref="EditAcceptedEvent" /> event.
        /// </summary>
        protected virtual void AcceptEdit()
        {
            // Cleared first, so a focus loss raised by the command or event handlers below is not
            // treated as another open edit.
            previousValue = null;

            BindingExpression be = GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                // Default is included because TextBox.Text binds two-way by default, so the text
                // is pushed to the source. OneWay and OneTime bindings are left untouched.
                switch (be.ParentBinding.Mode)
                {
                    case BindingMode.TwoWay:
                    case BindingMode.OneWayToSource:
                    case BindingMode.Default:
                        be.UpdateSource();
                        break;
                }
            }

            // The command runs only if CanExecute passes with the same parameter. It always runs
            // before the routed event.
            if (EditAcceptedCommand != null && EditAcceptedCommand.CanExecute(EditAcceptedCommandParameter))
                EditAcceptedCommand.Execute(EditAcceptedCommandParameter);

            RaiseEvent(new RoutedEventArgs(EditAcceptedEvent, this));
        }

        /// <summary>
        ///     Raises the <see cref="EditCancelledEvent" /> event.
        /// </summary>
        protected virtual void CancelEdit()
        {
            // The text is restored from the snapshot before the binding is written.
            Text = previousValue ?? Text;
            previousValue = null;

            BindingExpression be = GetBindingExpression(TextBox.TextProperty);
            // Only bindings that are explicitly TwoWay or OneWayToSource get the restored text
            // written back.
            if (be != null
             && (be.ParentBinding.Mode == BindingMode.TwoWay
              || be.ParentBinding.Mode == BindingMode.OneWayToSource)
             )
                be.UpdateSource();

            // The command runs only if CanExecute passes with the same parameter. It always runs
            // before the routed event.
            if (EditCancelledCommand != null && EditCancelledCommand.CanExecute(EditCancelledCommandParameter))
                EditCancelledCommand.Execute(EditCancelledCommandParameter);

            RaiseEvent(new RoutedEventArgs(EditCancelledEvent, this));
        }

        #endregion
    }
}
