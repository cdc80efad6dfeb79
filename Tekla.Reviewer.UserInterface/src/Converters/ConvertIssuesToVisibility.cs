/*
 * Computes a three-state value for a multi-binding whose values may mix issue groups and issue
 * wrappers. Every wrapper, whether found inside a group or given directly, is unwrapped to its
 * underlying issue. The issues go into one set, so a duplicate counts once. The set is then tested
 * with the imported indicators' IsHidden, which MEF must inject before Convert runs.
 */
namespace Tekla.Reviewer.UserInterface.Converters {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Globalization;
	using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
	using System.Windows.Data;
	using Tekla.Reviewer.UserInterface.ProjectWorkspace;
	using Tekla.Reviewer.Primitives;
	using Tekla.Reviewer.ViewModel.Issues;

    [Export(typeof(ConvertIssuesToVisibility))]
    class ConvertIssuesToVisibility : IMultiValueConverter {
        
        /// <summary>
        /// Returns <c>false</c> when all of the issues are hidden,
        /// <c>true</c> when none of the issues is hidden,
        /// and <c>null</c> when some of the issues are hidden.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // The set holds unwrapped issues, not wrappers, so two wrappers around the same issue
            // add one entry; values of other types are ignored.
            HashSet<Issue> irrelevantItems = new HashSet<Issue>();
            irrelevantItems.UnionWith(((IEnumerable<object>)values).OfType<IssueGroup>().SelectMany(
                (IssueGroup issueGroup) => { return issueGroup.Issues; },
                (IssueGroup issueGroup, IssueWrapper issueWrapper) => { return issueWrapper.WrappedIssue; }
            ));
            irrelevantItems.UnionWith(((IEnumerable<object>)values).OfType<IssueWrapper>().Select((IssueWrapper issueItem) => { return issueItem.WrappedIssue; }));

            // All is checked before Any, so an empty set returns false. Example: two issues, both
            // hidden, gives false; one of two hidden gives null.
            if (irrelevantItems.All(IssueIndicators.IsHidden))
                return false;
            if (irrelevantItems.Any(IssueIndicators.IsHidden))
                return null;
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return new object[] { };
        }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }
    }
}
