/*
 * Contract for registering framework elements and, per subscriber object, a dictionary mapping
 * shortcuts to actions; unregistering shortcuts takes only that subscriber.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Tekla.Reviewer.ViewModel.KeyboardShortcuts
{
    public interface IKeyboardShortcutManager
    {
        void RegisterFrameworkElement(FrameworkElement frameworkElement);

        void UnregisterFrameworkElement(FrameworkElement frameworkElement);

        void RegisterShortcuts(object subscriber, Dictionary<KeyboardShortcut, Action> shortcuts);

        void UnregisterShortcuts(object subscriber);
    }
}
