/*
 * A templated control that shows views in a list and keeps the list's selection and scroll
 * position in step with ViewManagement events.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Tekla.Reviewer.ViewModel.Snapshots;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.Snapshots
{

    [TemplatePart(Name = "PART_ViewName", Type = typeof(TextBoxBlock))]
    [TemplatePart(Name = "PART_ViewList", Type = typeof(ListView))]
    [Export(typeof(ViewStrip))]
    class ViewStrip : Control
    {
        [Import(typeof(ViewManagement))]
        public ViewManagement ViewManagement { private get; set; }

        static ViewStrip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewStrip), new FrameworkPropertyMetadata(typeof(ViewStrip)));
        }

        public override void OnApplyTemplate()
        {
            // The list is looked up once here and captured by both handlers; if the template lacks
            // it, they do nothing.
            var list = this.Template.FindName("PART_ViewList", this) as ListView;

            base.OnApplyTemplate();

            ViewManagement.ScrollIntoView += (_, e) =>
            {
                if (list != null)
                {
                    list.ScrollIntoView(e.Value);
                }
            };

            ViewManagement.ViewStripItemActivated += (_, e) =>
            {
                if (list != null)
                {
                    // Activation replaces the selection with a single item; a null event or value
                    // leaves nothing selected.
                    list.SelectedItems.Clear();
                    if (e != null && e.Value != null)
                    {
                        list.SelectedItems.Add(e.Value);
                    }
                }
            };
        }

        [WPF.Composition.CommandHandler("RenameViewStripItem", typeof(ViewStripItem))]
        public void RenameViewStripItem(ViewStripItem item)
        {
            // Renaming selects the item in the list and then focuses the name box; it does nothing
            // if either template part is missing.
            var list = this.Template.FindName("PART_ViewList", this) as ListView;
            var textBox = this.Template.FindName("PART_ViewName", this) as TextBoxBlock;

            if (list != null && textBox != null)
            {
                list.SelectedItem = item;
                textBox.Focus();
            }
        }
    }
}
