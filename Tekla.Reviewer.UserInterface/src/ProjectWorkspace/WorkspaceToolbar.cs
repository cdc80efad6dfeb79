/*
 * A toolbar control composed through MEF and exported both as itself and as IResetToDefault, so a
 * reset pass can return it to its first view tab. After the template is applied it looks up its
 * tab control part; every later tab selection change deactivates the current tool through the
 * imported ITools. Keyboard focus that lands on a tab selects that tab.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    [TemplatePart(Name = ViewTabControl, Type = typeof(TabControl))]
    [Export(typeof(WorkspaceToolbar))]
    [Export(typeof(IResetToDefault))]
    public class WorkspaceToolbar : Control, IResetToDefault
    {
        static WorkspaceToolbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkspaceToolbar),
                new FrameworkPropertyMetadata(typeof(WorkspaceToolbar)));
        }

        private const string ViewTabControl = "PART_ViewTabControl";
        private TabControl _viewTabControl;

        [Import(typeof(ITools))]
        public ITools ITools { private get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _viewTabControl = Template.FindName(ViewTabControl, this) as TabControl;
            if (_viewTabControl != null)
            {
                // Relies on ITools having been imported before the template is applied. A new
                // handler is subscribed each time the template is applied.
                _viewTabControl.SelectionChanged += (s, e) => { ITools.Deactivate(); };
            }
        }

        /// <summary>
        /// Does nothing if the template part was not found; otherwise selects the first tab, which
        /// in turn deactivates the current tool through the handler above.
        /// </summary>
        public void ResetToDefault()
        {
            if (_viewTabControl != null)
                _viewTabControl.SelectedIndex = 0;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is TabItem item)
            {
                item.IsSelected = true;
            }
        }
    }
}
