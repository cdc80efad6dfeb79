/*
 * Holds a key and its modifier keys as one value; with default struct equality, two shortcuts
 * match as dictionary keys when both fields are equal.
 */
using System.Windows.Input;

namespace Tekla.Reviewer.ViewModel.KeyboardShortcuts
{
    /// <summary>
    /// A key with its modifier keys.
    /// </summary>
    public struct KeyboardShortcut
    {
        public KeyboardShortcut(Key key, ModifierKeys modifiers) : this()
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; private set; }

        public ModifierKeys Modifiers { get; private set; }
    }
}
