/*
 * Exported through MEF both as itself and as an IResetToDefault; a reset selects the first tab of
 * the template's PART_ModelTabControl. The tab control is looked up each time the template is
 * applied. If the template lacks that part, or no template has been applied yet, ResetToDefault
 * does nothing.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Tekla.Reviewer.UserInterface
{
    [Export(typeof(ContentFilterView))]
    [Export(typeof(Tekla.Reviewer.ViewModel.ProjectWorkspace.IResetToDefault))]
		[TemplatePart(Name = ModelTabControl, Type = typeof(TabControl))]
    class ContentFilterView : Control, Tekla.Reviewer.ViewModel.ProjectWorkspace.IResetToDefault
    {
			private const string ModelTabControl = "PART_ModelTabControl";

			private TabControl _viewTabControl;

        static ContentFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentFilterView), new FrameworkPropertyMetadata(typeof(ContentFilterView)));
        }

				public override void OnApplyTemplate()
				{
					base.OnApplyTemplate();

					_viewTabControl = Template.FindName(ModelTabControl, this) as TabControl;
				}

        public void ResetToDefault()
        {
					if (_viewTabControl != null)
					{
						_viewTabControl.SelectedIndex = 0;
					}
        }
    }
}
