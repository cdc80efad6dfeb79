/*
 * Shows one model entity through two template parts, a properties list and an associations list,
 * each given its own view model as DataContext once the template is applied. The view also catches
 * routed events bubbling up from its content: a menu click sets the state of the issue found above
 * the clicked item, and an accepted text edit marks an issue's constraint modified and refreshes
 * the associations. Both paths reach the constraint through the project data's issue collection.
 */
namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.UserInterface.Entities.Entity;
	using Tekla.Reviewer.ViewModel.Entities.Entity;
	using Tekla.WPF;
	using Tekla.WPF.Controls;

	[TemplatePart(Name = ElementAttributesList, Type = typeof(ItemsControl))]
	[TemplatePart(Name = ElementAssociationsList, Type = typeof(EntitysAssociationsListView))]
	internal class EntityView : Control
	{
		static EntityView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(EntityView), new FrameworkPropertyMetadata(typeof(EntityView)));
		}

		public EntityView(EntityAssociationsListViewModel entityAssociationsListViewModel, EntityPropertiesViewModel entityPropertiesViewModel,
			IProjectData projectData)
		{
			if (entityAssociationsListViewModel == null)
			{
				throw new ArgumentNullException("entityAssociationsListViewModel");
			}

			if (projectData == null)
			{
				throw new ArgumentNullException("projectData");
			}

			if (entityPropertiesViewModel == null)
			{
				throw new ArgumentNullException("entityPropertiesViewModel");
			}

			_projectData = projectData;
			_entityAssociationsListViewModel = entityAssociationsListViewModel;
			_entityPropertiesViewModel = entityPropertiesViewModel;
			// Registered on the view so clicks and accepted edits anywhere inside the template
			// reach it as they bubble up, without wiring each child.
			AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuClicked));
			AddHandler(TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(EditAccepted));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A template lacking either named part is tolerated; that list simply gets no view
			// model assigned.
			var attributesList = Template.FindName(ElementAttributesList, this) as ItemsControl;

			if (attributesList != null)
			{
				attributesList.DataContext = _entityPropertiesViewModel;
			}

			var associatesList = Template.FindName(ElementAssociationsList, this) as EntitysAssociationsListView;

			if (associatesList != null)
			{
				associatesList.DataContext = _entityAssociationsListViewModel;
			}
		}

		private void EditAccepted(object sender, RoutedEventArgs e)
		{
			var control = e.OriginalSource as Control;
			if (control != null)
			{
				var issue = control.DataContext as Issue;
				if (issue != null)
				{
					var constraint = _projectData.Issues.GetConstraint(issue);
					constraint.Modified();
					e.Handled = true;
				}
				// Runs even when the edited item is not an issue, so every accepted edit refreshes
				// the associations; only issue edits mark the event handled.
				_entityAssociationsListViewModel.Refresh();
			}
		}

		private void OnMenuClicked(object sender, RoutedEventArgs e)
		{
			var menuItem = e.OriginalSource as MenuItem;
			if (menuItem != null)
			{
				var parent = menuItem.GetParent() as FrameworkElement;
				// Walks up from the menu item to the nearest element whose DataContext is an
				// Issue; if none is found the walk ends at null and nothing changes.
				for (; parent != null && !(parent.DataContext is Issue); parent = parent.GetParent() as FrameworkElement) ;
				if (parent != null)
				{
					var issue = parent.DataContext as Issue;
					if (issue != null)
					{
						// The menu item's DataContext must be an IssueState value; the state is
						// set before the constraint is marked modified.
						issue.State = (IssueState)menuItem.DataContext;
						var constraint = _projectData.Issues.GetConstraint(issue);
						constraint.Modified();
						e.Handled = true;
					}
				}
			}
		}

		private const string ElementAttributesList = "PART_EntityPropertiesView";
		private const string ElementAssociationsList = "PART_AssociatesList";
		private readonly IProjectData _projectData;
		private readonly EntityAssociationsListViewModel _entityAssociationsListViewModel;
		private readonly EntityPropertiesViewModel _entityPropertiesViewModel;
	}
}
