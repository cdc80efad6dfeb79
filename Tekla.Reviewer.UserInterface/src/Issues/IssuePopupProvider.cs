/*
 * A MEF popup provider that accepts issues in many shapes: an Issue, a wrapper, a group, a markup
 * whose DataObject is an Issue, or a collection of any of these. CanProvidePopup decides whether
 * an item fits, and GetPopup throws for anything it rejects. GetPopup gathers the issues into one
 * set and builds an IssuePopup that shares the imported Constraints, Issues and IssueList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.ViewModel.Issues;

namespace Tekla.Reviewer.UserInterface.Issues
{
   [Export(typeof (IPopupProvider))]
   class IssuePopupProvider : IPopupProvider
   {
      [Import(typeof (IConstraints))]
      public IConstraints Constraints { private get; set; }

      [Import(typeof (IIssues))]
      public IIssues Issues { private get; set; }

      [Import]
      public IssueList IssueList { private get; set; }

      public bool CanProvidePopup(object item)
      {
         // && binds tighter than ||, so a markup qualifies only when its DataObject is an Issue.
         if (item is Issue || item is IssueWrapper || item is IssueGroup ||
             item is IMarkup && ((IMarkup) item).DataObject is Issue)
         {
            return true;
         }
         var enumerable = item as IEnumerable;
         if (enumerable != null)
         {
            // A collection is accepted if any one element fits. A collection of only other types
            // is rejected.
            if (enumerable.OfType<IssueWrapper>().Any() ||
                enumerable.OfType<IssueGroup>().Any() ||
                enumerable.OfType<Issue>().Any())
               return true;
            return enumerable.OfType<IMarkup>().Where(markup => markup.DataObject is Issue).Any() ? true : false;
         }
         return false;
      }

      public UIElement GetPopup(object item)
      {
         if (!CanProvidePopup(item))
         {
            throw new NotSupportedException("Cannot convert argument to the issue.");
         }

         // The HashSet removes duplicates. A group or wrapper is also enumerable, so it passes
         // through the single-item test and the collection block below, which can add the same
         // issues twice.
         var issueCollection = new HashSet<Issue>();
         if (item is Issue)
            issueCollection.Add((Issue) item);
         if (item is IssueWrapper)
            issueCollection.Add(((IssueWrapper) item).WrappedIssue);
         if (item is IssueGroup)
            issueCollection.UnionWith((IssueGroup) item);
         if (item is IMarkup && ((IMarkup) item).DataObject is Issue)
            issueCollection.Add((Issue) ((IMarkup) item).DataObject);
         var enumerable = item as IEnumerable;
         if (enumerable != null)
         {
            foreach (var issueWrapper in enumerable.OfType<IssueWrapper>())
            {
               issueCollection.UnionWith(issueWrapper);
            }
            foreach (var issueGroup in enumerable.OfType<IssueGroup>())
            {
               issueCollection.UnionWith(issueGroup);
            }
            issueCollection.UnionWith(enumerable.OfType<Issue>());
            // The cast to object lets OfType drop markups whose DataObject is not an Issue.
            issueCollection.UnionWith(enumerable.OfType<IMarkup>().Select(markup => (object) markup.DataObject).OfType<Issue>());
         }

         if (issueCollection.Any())
         {
            return new IssuePopup
            {
               ItemsSource = issueCollection,
               Constraints = Constraints,
               Issues = Issues,
               IssueList = IssueList
            };
         }

         // Reached, for example, for an empty group, which CanProvidePopup accepts but which
         // yields no issues.
         return null;
      }
   }
}
