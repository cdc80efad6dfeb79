/*
 * Gives the zoom part of the joystick keyboard shortcuts: the numeric keypad plus and minus keys
 * press its top and bottom repeat buttons. After the template is applied, both buttons are found
 * by template part name. The shortcuts are registered with KeyboardShortcutManager for this
 * control only if both buttons exist. Each action is ignored unless ModelViewPresentation reports
 * full-screen mode; otherwise it stops the slide show before raising a click on its button.
 */
namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;


    /// <summary>
    /// Represents the zoom sub menu of the <see cref="Joystick"/> control.
    /// </summary>
    public class ZoomJoystickButton : JoystickButton
    {
        /// <summary>
        /// Initializes static members of the <see cref="ZoomJoystickButton"/> class.
        /// </summary>
        static ZoomJoystickButton()
        {
            // Makes WPF use the default style keyed by ZoomJoystickButton rather than the one for
            // JoystickButton.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ZoomJoystickButton), new FrameworkPropertyMetadata(typeof(ZoomJoystickButton)));
        }

        /// <summary>
        /// Registers the zoom keyboard shortcuts once the template has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var topButton = Template.FindName("PART_TopButton", this) as RepeatButton;
            var bottomButton = Template.FindName("PART_BottomButton", this) as RepeatButton;

            // If either part is missing or is not a RepeatButton, no zoom shortcuts are
            // registered.
            if (topButton != null && bottomButton != null)
            {
                // Key.Add and Key.Subtract are the keypad keys; the plus and minus keys on the
                // main row are separate Key values and are not mapped.
                var shortcuts = new Dictionary<ViewModel.KeyboardShortcuts.KeyboardShortcut, Action>
                                    {
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.Add, ModifierKeys.None), 
                                            () =>
                                            {
                                                // Outside full-screen mode the key press changes
                                                // nothing.
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                ViewManagement.StopSlideShow();
                                                topButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        },
                                        { 
                                            new ViewModel.KeyboardShortcuts.KeyboardShortcut(Key.Subtract, ModifierKeys.None), 
                                            () =>
                                            {
                                                if (!ModelViewPresentation.IsFullScreen)
                                                {
                                                    return;
                                                }

                                                ViewManagement.StopSlideShow();
                                                bottomButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                            }
                                        }
                                    };

                KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
            }
        }
    }
}
