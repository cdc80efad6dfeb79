/*
 * Dispatches key presses from registered WPF elements to the actions registered per subscriber,
 * keyed by shortcut. Each subscriber holds one dictionary, so registering again replaces its whole
 * set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Tekla.Reviewer.ViewModel.KeyboardShortcuts
{
    /// <summary>
    /// Runs the actions of registered shortcuts on the key presses of the registered elements.
    /// </summary>
    [Export(typeof(IKeyboardShortcutManager))]
    public class KeyboardShortcutManager : IKeyboardShortcutManager
    {
        private readonly Dictionary<object, Dictionary<KeyboardShortcut, Action>> _subscribers = new Dictionary<object, Dictionary<KeyboardShortcut, Action>>();

        public void RegisterFrameworkElement(FrameworkElement frameworkElement)
        {
            // Removing the handler first keeps it attached only once when an element is registered
            // twice.
            frameworkElement.KeyDown -= OnKeyDown;
            frameworkElement.KeyDown += OnKeyDown;
        }

        public void UnregisterFrameworkElement(FrameworkElement frameworkElement)
        {
            frameworkElement.KeyDown -= OnKeyDown;
        }

        public void RegisterShortcuts(object subscriber, Dictionary<KeyboardShortcut, Action> shortcuts)
        {
            _subscribers[subscriber] = shortcuts;
        }

        public void UnregisterShortcuts(object subscriber)
        {
            _subscribers.Remove(subscriber);
        }

        /// <summary>
        /// Runs every action registered for the shortcut; false when there is none.
        /// </summary>
        public bool Execute(KeyboardShortcut shortcut)
        {
            // Every subscriber with the shortcut contributes its action, so one key press can run
            // several actions. The list is built before any action runs, so an action that changes
            // registrations does not disturb the enumeration.
            var actions = _subscribers.Values.Select(s => { Action a; return s.TryGetValue(shortcut, out a) ? a : null; }).Where(a => a != null).ToList();
            actions.ForEach(a => a());
            return actions.Count > 0;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled)
                e.Handled = Execute(new KeyboardShortcut(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers));
        }
    }
}
