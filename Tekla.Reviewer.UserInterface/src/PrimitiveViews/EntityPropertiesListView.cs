/*
 * An ItemsControl for entity properties that adds no behaviour; its appearance comes from the
 * default style keyed to its type.
 */
namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
	using System.Windows;
	using System.Windows.Controls;

	internal class EntityPropertiesListView : ItemsControl
	{
		static EntityPropertiesListView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EntityPropertiesListView), new FrameworkPropertyMetadata(typeof(EntityPropertiesListView)));
		}

		public EntityPropertiesListView()
		{
		}
	}
}
