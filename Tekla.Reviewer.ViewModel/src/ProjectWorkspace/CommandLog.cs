/*
 * Exposes the workspace undo and redo history to bindings, to keyboard shortcuts and to named
 * commands. Ctrl+Z and Ctrl+Y are registered after imports are satisfied and call the same Undo
 * and Redo methods as the commands. CanUndo and CanRedo are read from the workspace on demand. For
 * that reason, every path that may change them raises notifications for both, including workspace
 * change events. The command observer callbacks have empty bodies.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;

using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.KeyboardShortcuts;
using Tekla.WPF.Composition;

using Key = System.Windows.Input.Key;

namespace Tekla.Reviewer.ViewModel.ProjectWorkspace
{
    [Export(typeof(CommandLog))]
    [Export(typeof(ICommandObserver))]
    public class CommandLog : BindingSource, ICommandObserver, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        [Import]
        IKeyboardShortcutManager KeyboardShortcutManager { get; set; }

        [Import]
        public IWorkspace Workspace { private get; set; }

        [Import]
        public ITools Tools { private get; set; }

        public void OnImportsSatisfied()
        {
            // Each shortcut deactivates any active tool before moving through the history.
            var keyboardShortcuts = new Dictionary<KeyboardShortcut, System.Action>
            {
                { new KeyboardShortcut(Key.Z, ModifierKeys.Control), () => 
                    { 
                        if (Tools.ActiveTool != null) Tools.Deactivate(); this.Undo(); } },
                { new KeyboardShortcut(Key.Y, ModifierKeys.Control), () => 
                    { if (Tools.ActiveTool != null) Tools.Deactivate(); this.Redo(); } }
            };
            // Workspace changes can alter the history without going through this class, so they
            // refresh both flags too.
            Workspace.Changed += WorkspaceChanged;
            KeyboardShortcutManager.RegisterShortcuts(this, keyboardShortcuts);
        }
        
        private void WorkspaceChanged(object sender, ChangedEventArgs changedEventArgs)
        {
            RaisePropertyChanged("CanUndo", "CanRedo");
        }

        #region ICommandObserver Members

        void ICommandObserver.Executing(string commandName, System.Type parameterType, object parameter)
        {
        }

        void ICommandObserver.Executed(string commandName, System.Type parameterType, object parameter)
        {
        }

        void ICommandObserver.HandlerMissing(string commandName, System.Type parameterType)
        {
        }

        /// <summary>
        /// Passes 0 to the workspace history trim, then notifies bindings, since the result may
        /// change both flags.
        /// </summary>
        public void Clear()
        {
            Workspace.TrimUndoHistory(0);
            RaisePropertyChanged("CanUndo", "CanRedo");
        }

        private const string UndoCommandName = "Visibility.Undo";
        [Tekla.WPF.Composition.CommandHandler(UndoCommandName)]
        public void Undo()
        {
            // With nothing to undo, the call does nothing and raises no notification.
            if (Workspace.CanUndo)
            {
                Workspace.Undo();
                RaisePropertyChanged("CanUndo", "CanRedo");
            }
        }

        private const string RedoCommandName = "Visibility.Redo";
        [Tekla.WPF.Composition.CommandHandler(RedoCommandName)]
        public void Redo()
        {
            // Mirrors Undo: nothing happens unless the workspace can redo.
            if (Workspace.CanRedo)
            {
                Workspace.Redo();
                RaisePropertyChanged("CanUndo", "CanRedo");
            }
        }

        /// <summary>
        /// Not stored; each read asks the workspace, so bindings only need the change
        /// notifications.
        /// </summary>
        public bool CanUndo { get { return Workspace.CanUndo; } }
        public bool CanRedo { get { return Workspace.CanRedo; } }
        #endregion
    }
}
