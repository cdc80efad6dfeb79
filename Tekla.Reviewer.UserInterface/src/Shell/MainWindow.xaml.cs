/*
 * Hosts the application's shell window and gives it window-chrome behaviour. The constructor binds
 * the standard system commands (system menu, minimize, maximize, restore, close) to handlers that
 * act on the Window passed as the command parameter. MEF sets the imported properties and then
 * calls OnImportsSatisfied. That method registers the window with the shortcut manager and adds
 * two Ctrl+Shift shortcuts: G forces a garbage collection, and R writes every model part and its
 * sorted attributes to a text file in the active project's folder. OnApplyTemplate makes a
 * double-click on the template's system-menu icon close the window.
 */
namespace Tekla.Reviewer.UserInterface.Shell
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Shell;
    using Primitives;
    using ViewModel.Entities;
    using ViewModel.KeyboardShortcuts;
    using ViewModel.Shell;
    using WPF.Composition;
    using DataFoundation = Tekla.ModelSharingFoundation.Data;
    using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

    [Export(typeof(MainWindow))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Do not have f2 right now to fix the issues.")]
    [TemplatePart(Name = SystemMenuIconButton, Type = typeof(Button))]
    public class MainWindow : Window, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Name of the template part looked up in OnApplyTemplate; it has to match both the
        /// TemplatePart attribute and the name used in the control template.
        /// </summary>
        private const string SystemMenuIconButton = "PART_SystemMenuIcon";

        /// <summary>
        /// Makes WPF look up the default style keyed by MainWindow, so the theme's template is used
        /// instead of the plain Window template.
        /// </summary>
        static MainWindow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MainWindow),
                new FrameworkPropertyMetadata(typeof(MainWindow)));
        }

        public MainWindow()
        {
            // Each handler ignores a command whose parameter is not a Window, so the template has
            // to pass the window itself as CommandParameter.
            this.CommandBindings.AddRange(new[]
            {
                new CommandBinding(SystemCommands.ShowSystemMenuCommand, OnShowSystemMenuCommandExecuted),
                new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindowCommandExecuted),
                new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindowCommandExecuted),
                new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindowCommandExecuted),
                new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindowCommandExecuted),
            });
        }

        [Import(typeof(IKeyboardShortcutManager))]
        public IKeyboardShortcutManager KeyboardShortcutManager { get; set; }

        [Import(typeof(EntityList))]
        public EntityList EntityList { get; set; }

        /// <summary>
        /// Supplies the active project and the model parts that DumpObjectData reads.
        /// </summary>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { get; set; }
        
        [CommandHandler("DoNothing")]
        public void DoNothing()
        {
            // Used for disabling keyboard and mouse binding actions.
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no such button, no double-click handler is attached and template
            // application goes on without error.
            if (this.Template.FindName(SystemMenuIconButton, this) is Button systemMenuButton)
                systemMenuButton.MouseDoubleClick += (s, e) => this.Close();
        }

        /// <summary>
        /// Opens the system menu just below the caption of the window that arrives as the command
        /// parameter.
        /// </summary>
        private void OnShowSystemMenuCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Window window)
            {
                var chrome = WindowChrome.GetWindowChrome(window);

                Point showPoint;
                // With WindowChrome the point sits below the top resize border plus the caption
                // height; for example, 4 + 30 puts it at Y 34. Without chrome the system
                // non-client frame thickness is used instead.
                if (chrome != null)
                    showPoint = new Point(0, chrome.ResizeBorderThickness.Top + chrome.CaptionHeight);
                else
                    showPoint = new Point(SystemParameters.WindowNonClientFrameThickness.Left, SystemParameters.WindowNonClientFrameThickness.Top);

                if (window.WindowState == WindowState.Maximized)
                {
                    // the non-client frame thickness appears to be included in Left and Top when in the Maximized visual state but is not included in Right and Bottom
                    // compensate by adding Left twice so that the menu is shifted to the left and down so it won't overlap with the title bar text
                    showPoint.X += SystemParameters.WindowNonClientFrameThickness.Left;
                    showPoint.Y += SystemParameters.WindowNonClientFrameThickness.Left;
                }

                // Converts the point from window to screen coordinates, then clamps negative
                // values to zero so the point never lies left of or above the screen origin.
                showPoint = window.PointToScreen(showPoint);
                showPoint.X = Math.Max(0, showPoint.X);
                showPoint.Y = Math.Max(0, showPoint.Y);
                SystemCommands.ShowSystemMenu(window, showPoint);
            }
        }

        private void OnMinimizeWindowCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Window window)
                SystemCommands.MinimizeWindow(window);
        }

        private void OnMaximizeWindowCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Window window)
                SystemCommands.MaximizeWindow(window);
        }

        private void OnRestoreWindowCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Window window)
                SystemCommands.RestoreWindow(window);
        }

        private void OnCloseWindowCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Window window)
                SystemCommands.CloseWindow(window);
        }

        /// <summary>
        /// Returns a new Win32WindowWrapper around this window on every call, typed as the Windows
        /// Forms IWin32Window.
        /// </summary>
        public System.Windows.Forms.IWin32Window GetIWin32Window()
        {
            var thisWindow = this;
            return new Win32WindowWrapper(thisWindow);
        }

        /// <summary>
        /// Does nothing without an active project. Otherwise it writes ObjectDump.txt in the
        /// project directory with one line per model part, followed by that part's attributes as
        /// name: value lines.
        /// </summary>
        private void DumpObjectData()
        {
            if (ProjectData.ActiveProject is { } project)
            {
                var filePath = Path.Combine(project.DirectoryPath, "ObjectDump.txt");
                // The file is deleted first because the writer below opens in append mode; without
                // the delete, repeated dumps would pile up in one file.
                if (File.Exists(filePath))
                    File.Delete(filePath);

                using (var writer = new StreamWriter(filePath, true))
                {
                    foreach (var part in ProjectData.ModelParts.Parts)
                    {
                        // The labels are single letters, and C appears twice: first for the custom
                        // colour, then for the conflicts.
                        writer.WriteLine("{0}({1}): V:{2}, S:{3}, C:{4}, N:{5}, D:{6}, C:{7}", 
                            part.Name, 
                            part.Identifier, 
                            part.IsVisible, 
                            part.IsSelected,
                            part.CustomColor,
                            part.Notes,
                            part.Documents,
                            part.Conflicts);

                        // Copies the attributes into a new list so they can be sorted by name
                        // without changing the part's own collection.
                        var attributes = part.Attributes.ToList();
                        var comparer = new AttributeNameComparer();
                        attributes.Sort(comparer);
                        foreach (var attribute in attributes)
                        {
                            writer.WriteLine("{0}: {1}", attribute.Name, attribute.Value);
                        }
                    }

                    writer.Flush();
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// MEF calls this once the imports are set, so KeyboardShortcutManager is available here;
        /// the window is registered before its shortcuts are.
        /// </summary>
        public void OnImportsSatisfied()
        {
            KeyboardShortcutManager.RegisterFrameworkElement(this);

            // Ctrl+Shift+G forces a full collection and confirms it in an info message box;
            // Ctrl+Shift+R runs DumpObjectData.
            var shortcuts = new Dictionary<KeyboardShortcut, Action>
                                {
                                    {
                                        new KeyboardShortcut(Key.G, ModifierKeys.Control | ModifierKeys.Shift), ()=> 
                                            {
                                                GC.Collect();
                                                MessageBox.ShowInfo("Garbage collected.", null);
                                            }
                                    }
                                };

            shortcuts.Add(new KeyboardShortcut(
                                Key.R,
                                ModifierKeys.Control | ModifierKeys.Shift),
                                () =>
                                {
                                    DumpObjectData();
                                });

            KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
        }
    }
}
