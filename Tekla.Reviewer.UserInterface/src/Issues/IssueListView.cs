/*
 * A WPF templated control that turns input on its inner list view into actions on the 3D
 * workspace. Left clicks and Up/Down keys select the issues of the item under the input, Ctrl and
 * Shift change how, and pointer movement highlights them. A right click opens a properties popup.
 * Each Issue is mapped to its workspace markup through IssueIndicators, and lastClickIndex carries
 * the Shift-range anchor from one click to the next. All handlers are attached in OnApplyTemplate,
 * which already reads IssueList, so the imports must be set before the template is applied.
 * Accepted text edits and state menu clicks mark the issue's constraint modified and then refresh
 * the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using Issue = Tekla.Reviewer.Primitives.Issue;

namespace Tekla.Reviewer.UserInterface.Issues
{
   /// <summary>
   /// Exported through MEF under its own type. The template must contain a ListView named
   /// PART_ListView, or no input handlers are attached.
   /// </summary>
   [Export(typeof (IssueListView))]
   [TemplatePart(Name = ElementNameListView, Type = typeof (ListView))]
   internal class IssueListView : Control
   {
      #region Private constants

      /// <summary>
      /// Looked up by name in OnApplyTemplate; if it does not match the template, nothing is wired
      /// and no error is raised.
      /// </summary>
      private const string ElementNameListView = "PART_ListView";
      /// <summary>
      /// Set on the inner list view so UI automation can find the list by this id.
      /// </summary>
      private const string IssueListAutomationId = "ConflictsList";

      #endregion

      #region Private fields

      /// <summary>
      /// Index of the last item clicked without Shift, or -1 when there is none. It is the fixed
      /// end of Shift ranges, so Shift clicks leave it unchanged.
      /// </summary>
      private int lastClickIndex = -1;

      #endregion

      #region Constructors

      static IssueListView()
      {
         // Makes the theme style keyed by this type, and with it the template holding
         // PART_ListView, apply to the control.
         DefaultStyleKeyProperty.OverrideMetadata(typeof (IssueListView), new FrameworkPropertyMetadata(typeof (IssueListView)));
      }

      public IssueListView()
      {
         // Registered on the control, so these routed events reach it as they bubble up from text
         // boxes and menu items inside it.
         AddHandler(TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(EditAccepted));

         AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuClicked));
      }

      #endregion

      #region Overriden Methods

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         var listView = Template.FindName(ElementNameListView, this) as ListView;
         if (listView == null)
            return;

         // Selection happens when the button is released, not when it is pressed.
         listView.MouseLeftButtonUp += (s, e) => SelectIssues(e, listView);
         // KeyUp's original source is the focused element, so selection follows the item that
         // arrow-key navigation moved focus to. Other keys are ignored.
         listView.KeyUp += (s, e) =>
                           {
                              switch (e.Key)
                              {
                                 case Key.Up:
                                 case Key.Down:
                                    SelectIssues(e, listView);
                                    break;
                              }
                           };

         listView.MouseRightButtonUp += (s, e) =>
                                        {
                                           // The row under the pointer can hold either a single
                                           // issue or a whole group.
                                           var item = (e.OriginalSource).FindParent<ListViewItem>();
                                           var wrapper = item.GetDataContext() as IssueWrapper;
                                           var group = item.GetDataContext() as IssueGroup;

                                           var selected = new HashSet<IssueWrapper>(IssueList.IssueItems.Where(i => i.IsSelected));
                                           // && binds tighter than ||. If the clicked issue, or
                                           // any member of the clicked group, is not selected yet,
                                           // the click first reselects as a left click would, and
                                           // the set is rebuilt afterwards.
                                           if (wrapper != null && !selected.Contains(wrapper) ||
                                               group != null && group.Issues.Any(p => !selected.Contains(p)))
                                           {
                                              SelectIssues(e, listView);
                                              selected = new HashSet<IssueWrapper>(IssueList.IssueItems.Where(i => i.IsSelected));
                                           }

                                           // The clicked issues are added even if SelectIssues
                                           // left them out. For example, a Shift click with no
                                           // anchor selects nothing, yet the popup still shows the
                                           // clicked row.
                                           if (wrapper != null)
                                              selected.Add(wrapper);
                                           else if (group != null)
                                              selected.UnionWith(group.Issues);

                                           // No popup is shown when the pointer is not over an
                                           // issue or a group.
                                           if (selected.Count > 0)
                                              PropertiesPopup.ShowPopup(item, selected);
                                        };

         // The single issue is checked first. A group row highlights all of its members, and empty
         // space clears all highlighting.
         listView.MouseMove += (s, e) =>
                               {
                                  var wrapper = e.OriginalSource.FindParentDataContext<ListViewItem, IssueWrapper>();
                                  var group = e.OriginalSource.FindParentDataContext<ListViewItem, IssueGroup>();

                                  if (wrapper != null)
                                     ReplaceHighlighted(new[] { wrapper.WrappedIssue });
                                  else if (group != null)
                                     ReplaceHighlighted(group.Issues.Select(i => i.WrappedIssue));
                                  else
                                     UnhighlightAll();
                               };

         // Lets the view model ask the list to scroll a given item into view.
         IssueList.ScrollIntoView += (s, e) => listView.ScrollIntoView(e.Value);

         listView.MouseLeave += (s, e) => UnhighlightAll();

         AutomationProperties.SetAutomationId(listView, IssueListAutomationId);
      }

      #endregion

      #region Private properties

      [Import(typeof (IWorkspace))]
      public IWorkspace Workspace { private get; set; }

      [Import(typeof (IModelParts))]
      public IModelParts ModelParts { private get; set; }

      [Import(typeof (IIssues))]
      public IIssues Issues { private get; set; }

      [Import]
      public IssueList IssueList { private get; set; }

      [Import]
      public IIssueIndicators IssueIndicators { private get; set; }

      [Import(typeof (IssueCommands))]
      public IssueCommands IssueCommands { private get; set; }

      #endregion

      #region Private methods

      /// <summary>
      /// Turns the item under the input into a list of issues, then applies it with the held
      /// modifiers. The first switch collects the issues and the second applies them. Combinations
      /// not listed, such as Alt, do nothing.
      /// </summary>
      private void SelectIssues(InputEventArgs inputEventArgs, ListView listView)
      {
         var item = (inputEventArgs.OriginalSource).FindParent<ListViewItem>();
         var wrapper = item.GetDataContext() as IssueWrapper;
         var group = item.GetDataContext() as IssueGroup;
         // -1 when the input was not over a row. With Shift held, that case selects nothing.
         int index = item != null ? listView.ItemContainerGenerator.IndexFromContainer(item) : -1;
         var issues = new List<Issue>();

         switch (Keyboard.Modifiers)
         {
            case ModifierKeys.None:
            case ModifierKeys.Control:
               if (wrapper != null)
                  issues.Add(wrapper.WrappedIssue);
               else if (group != null)
                  issues.AddRange(group.Issues.Select(i => i.WrappedIssue));
               break;
            case ModifierKeys.Shift:
            case ModifierKeys.Shift | ModifierKeys.Control:
               // A range needs a valid clicked index and a valid anchor. The anchor must also
               // still be inside the list, which may have shrunk since it was stored.
               if (-1 < index && -1 < lastClickIndex && lastClickIndex < listView.Items.Count)
               {
                  // Get range of issues between the new issue and the last issue that was clicked.
                  int min = Math.Min(index, lastClickIndex);
                  int max = Math.Max(index, lastClickIndex);
                  // Both ends are included. For example, a click at index 5 with the anchor at 2
                  // gathers rows 2 to 5, and each group row adds all of its members.
                  for (int i = min; i <= max; i++)
                  {
                     var iWrapper = listView.Items[i] as IssueWrapper;
                     var iGroup = listView.Items[i] as IssueGroup;
                     if (iWrapper != null)
                        issues.Add(iWrapper.WrappedIssue);
                     else if (iGroup != null)
                        issues.AddRange(iGroup.Issues.Select(ii => ii.WrappedIssue));
                  }
               }

               break;
         }
         switch (Keyboard.Modifiers)
         {
            case ModifierKeys.None:
               SelectSingle(issues);
               // Only plain and Ctrl clicks move the anchor, so repeated Shift clicks all extend
               // from the same row.
               lastClickIndex = index;
               break;
            case ModifierKeys.Control:
               ToggleSelected(issues);
               lastClickIndex = index;
               break;
            case ModifierKeys.Shift:
               ReplaceSelected(issues);
               break;
            case ModifierKeys.Shift | ModifierKeys.Control:
               Select(issues);
               break;
         }
      }

      // Unselect all and select the given collection.
      private void SelectSingle(IEnumerable<Issue> issues)
      {
         // Model objects are unselected too, so only the given issue markups remain selected.
         Workspace.Objects.UnselectAll();
         Workspace.Markups.UnselectAll();
         Workspace.Markups.Select(issues.Select(issue => IssueIndicators[issue]));
      }

      // Mark the issues as selected, but don't affect previously selected issues.
      private void Select(IEnumerable<Issue> issues)
      {
         Workspace.Markups.Select(issues.Select(issue => IssueIndicators[issue]));
      }

      // Toggle issues marking them as selected/unselected individually.
      private void ToggleSelected(IEnumerable<Issue> issues)
      {
         // Builds the set of currently selected issues by enumerating IssueIndicators. The
         // symmetric difference then flips each given issue: with {A,B} selected and {B,C}
         // clicked, the result is {A,C}.
         var toggleIssues = IssueIndicators.Where(issue => Workspace.Markups.IsSelected(IssueIndicators[issue])).ToHashSet();
         toggleIssues.SymmetricExceptWith(issues);
         Workspace.Markups.ReplaceSelected(toggleIssues.Select(issue => IssueIndicators[issue]));
      }

      // Replace selection with the given issues.
      private void ReplaceSelected(IEnumerable<Issue> issues)
      {
         Workspace.Markups.ReplaceSelected(issues.Select(issue => IssueIndicators[issue]));
      }

      // Replace highlighted issues with the given issues.
      private void ReplaceHighlighted(IEnumerable<Issue> issues)
      {
         Workspace.Markups.ReplaceHighlighted(issues.Select(issue => IssueIndicators[issue]));
      }

      // Unhighlight all issues and model objects.
      private void UnhighlightAll()
      {
         Workspace.Markups.UnhighlightAll();
         Workspace.Objects.UnhighlightAll();
      }

      /// <summary>
      /// The issue's constraint is marked modified only when the edited control's DataContext is an
      /// Issue. The list is refreshed for any edit whose source is a Control.
      /// </summary>
      private void EditAccepted(object sender, RoutedEventArgs e)
      {
         var textBox = e.OriginalSource as Control;
         if (textBox != null)
         {
            var issue = textBox.DataContext as Issue;
            if (issue != null)
            {
               var constraint = Issues.GetConstraint(issue);
               constraint.Modified();
               e.Handled = true;
            }

            RefreshList();
         }
      }

      private void OnMenuClicked(object sender, RoutedEventArgs e)
      {
         var menuItem = e.OriginalSource as MenuItem;
         if (menuItem != null)
         {
            var itemOrigin = menuItem.GetParent() as FrameworkElement;
            // Walks up the parent chain to the nearest element bound to an Issue. The walk stops
            // at the first parent that is not a FrameworkElement.
            while (itemOrigin != null && !(itemOrigin.DataContext is Issue))
            {
               itemOrigin = itemOrigin.GetParent() as FrameworkElement;
            }

            if (itemOrigin != null)
            {
               var issue = itemOrigin.DataContext as Issue;
               if (issue != null)
               {
                  // The menu item's DataContext is cast directly to IssueState. A value of another
                  // type makes the cast throw.
                  issue.State = (IssueState)menuItem.DataContext;
                  var constraint = Issues.GetConstraint(issue);
                  constraint.Modified();
                  e.Handled = true;
               }
            }

            // Runs for every MenuItem click that reaches this control, even when no issue was
            // found.
            RefreshList();
         }
      }

      private void RefreshList()
      {
         // Uses the control's DataContext, not the imported IssueList. If the DataContext is not
         // an IssueList, nothing is refreshed.
         var controller = DataContext as IssueList;
         if (controller != null)
         {
            controller.Refresh();
         }
      }

      #endregion

      /// <summary>
      /// Activates an issue or issue group react state
      /// If item is issue groups, activation toggles expanded state.
      /// Otherwise, if item is an issue or an IEnumerable of issues, <see cref="IssueCommands"/> are used to pan into correct place.
      /// </summary>
      public bool ActivateIssueItem(object item)
      {
         // IssueGroup is tested first because a group is itself an enumerable of issues, as
         // IssuePopupProvider's UnionWith shows. Activating a group therefore toggles it instead
         // of zooming to it.
         if (item is IssueGroup)
         {
            var group = item as IssueGroup;
            IssueList.ToggleGroupExpandedState(group);
            return true;
         }
         if (item is Issue || item is IEnumerable<Issue>)
         {
            IssueCommands.ZoomToIssue(item);
            return true;
         }
         // False tells the caller that the item was neither a group nor issues.
         return false;
      }

      /// <summary>
      /// Activates the Content of a ListViewItem. Any other argument, or an empty item, is ignored,
      /// and the bool result is dropped.
      /// </summary>
      [CommandHandler("ActivateIssueListViewItem", typeof (object))]
      public void ActivateIssueListViewItem(object item)
      {
         var parent = item as ListViewItem;
         if (parent == null)
         {
            return;
         }
         var dataContex = parent.Content;
         if (dataContex == null)
         {
            return;
         }
         ActivateIssueItem(dataContex);
      }
   }
}
