/*
 * Gives the pan part of the joystick keyboard shortcuts: W, S, A and D press its top, bottom, left
 * and right repeat buttons. When the template is applied, the four buttons are found by their
 * template part names. A map from shortcut to action is registered with KeyboardShortcutManager
 * for this control only if all four are present. Each action does nothing unless
 * ModelViewPresentation reports full-screen mode; otherwise it stops the slide show and then
 * raises a click on its button.
 */
namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;


    /// <summary>
    /// Represents the pan sub menu of the <see cref="Joystick"/> control.
    /// </summary>
    public class PanJoystickButton : JoystickButton
    {
        /// <summary>
        /// Initializes static members of the <see cref="PanJoystickButton"/> class.
        /// </summary>
        static PanJoystickButton()
        {
            // Makes WPF look up a style keyed by PanJoystickButton instead of the base
            // JoystickButton style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PanJoystickButton), new FrameworkPropertyMetadata(typeof(PanJoystickButton)));
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate().
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Runs the base class's template handling before this class adds its shortcuts.
            base.OnApplyTemplate();

            // FindName returns null when the template has no element of that name, and the as cast
            // gives null when the element is not a RepeatButton.
            var topButton = Template.FindName("PART_TopButton", this) as RepeatButton;
            var bottomButton = Template.FindName("PART_BottomButton", this) as RepeatButton;
            var rightButton = Template.FindName("PART_RightButton", this) as RepeatButton;
            var leftButton = Template.FindName("PART_LeftButton", this) as RepeatButton;

            // A template that lacks any of the four parts gets no pan shortcuts at all, not even
            // for the parts it does have.
            if (topButton != null && bottomButton != null && rightButton != null && leftButton != null)
            {
                // Each lambda captures a button found in this template pass, so its shortcut
                // clicks that instance.
                var shortcuts = new Dictionary<ViewModel.KeyboardShortcuts.KeyboardShortcut, Action>
                                    {
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.W, ModifierKeys.None), 
                                            () =>
                                            {
                                                // Outside full-screen mode the W key does nothing
                                                // here.
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                // The slide show is stopped first, so it has ended
                                                // before the button's click handlers run.
                                                ViewManagement.StopSlideShow();
                                                // Raising ButtonBase.ClickEvent by hand runs the
                                                // routed Click handlers on the button and on the
                                                // ancestors its bubbling route reaches. It does not
                                                // go through the button's own OnClick.
                                                topButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        },
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.S, ModifierKeys.None), 
                                            () =>
                                            {
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                ViewManagement.StopSlideShow();
                                                bottomButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        },
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.A, ModifierKeys.None), 
                                            () =>
                                            {
                                                // A maps to the left button, and D, below, maps to
                                                // the right one.
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                ViewManagement.StopSlideShow();
                                                leftButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        },
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.D, ModifierKeys.None), 
                                            () =>
                                            {
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                ViewManagement.StopSlideShow();
                                                rightButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        }
                                    };

                // The shortcuts are registered with this control as their owner, each keyed by a
                // letter with no modifier keys.
                KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
            }
        }
    }
}
