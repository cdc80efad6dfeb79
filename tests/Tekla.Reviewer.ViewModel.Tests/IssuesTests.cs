/*
 * Tests IssueList and IssueIndicators over two issues of one rule, served by a mocked issue store.
 * The list test drives hidden markers, selection and model readiness through mock events. The
 * indicator test composes IssueIndicators by type name with mocked project data, workspace and
 * model parts, and counts the markups added.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.ObservableCollections;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Issues;
    using Xunit;

    /// <summary>
    /// The issue list and the issue markers over the issues of one clash rule.
    /// </summary>
    public sealed class IssuesTests
    {
        /// <summary>
        /// Two issues with one entity each, both placed in the rule built by the constructor.
        /// </summary>
        private readonly Issue first = new Issue { Id = 1, Entities = new[] { "a" } };
        private readonly Issue second = new Issue { Id = 2, Entities = new[] { "b" } };
        private readonly Mock<Tekla.Reviewer.IIssues> issues = new Mock<Tekla.Reviewer.IIssues>();
        private readonly Mock<IModelParts> parts = new Mock<IModelParts>();

        public IssuesTests()
        {
            var rule = new Constraint { Name = "Ducts", Issues = new[] { first, second } };
            // A factory is passed so each call gets a fresh enumerator over the rule's current
            // array; a single enumerator could be walked only once.
            issues.Setup(i => i.GetEnumerator()).Returns(() => ((IEnumerable<Issue>)rule.Issues).GetEnumerator());
            // Every issue maps to the same rule, so the list shows a single group.
            issues.Setup(i => i.GetConstraint(It.IsAny<Issue>())).Returns(rule);
        }

        [Fact]
        public void RowsFollowHiddenMarkersAndAClearedSelectionAndAreReadAgainOnceTheModelsAreIn()
        {
            var hidden = new HashSet<Issue>();
            var indicators = new Mock<IIssueIndicators>();
            // Hidden state is read live from the set, so the set is updated before the change
            // event is raised.
            indicators.Setup(i => i.IsHidden(It.IsAny<Issue>())).Returns<Issue>(hidden.Contains);
            var list = new IssueList { ProjectData = Mock.Of<IProjectData>(d => d.Issues == issues.Object), ModelParts = parts.Object, IssueIndicators = indicators.Object };
            list.OnImportsSatisfied();
            var group = list.IssueGroups.Single();
            Assert.True(group.IsVisible);

            hidden.Add(first);
            // Raised by hand after hiding the first issue; the list must re-read visibility for
            // the issues named in the event.
            indicators.Raise(i => i.HiddenCollectionChanged += null, new CollectionModifiedEventArgs<Issue>(new[] { first }, null));

            Assert.False(list[first].IsVisible);
            Assert.True(list[second].IsVisible);
            // One row hidden and one shown makes the group's visibility mixed, which is reported
            // as null.
            Assert.Null(group.IsVisible);

            list.SelectIssues(new[] { second });
            Assert.True(list[second].IsSelected);
            // Clearing the selected-items collection must also clear the row's own IsSelected.
            list.IssueListSelectedItems.Clear();
            Assert.False(list[second].IsSelected);

            var refreshed = 0;
            list.Items.CollectionChanged += (s, e) => refreshed++;
            // When the model parts report Ready, the list must rebuild its items in exactly one
            // collection change.
            parts.Raise(p => p.Ready += null, EventArgs.Empty);
            Assert.Equal(1, refreshed);
        }

        [Fact]
        public void MarkersAreDrawnAgainInTheNewViewWhenTheModelsOfAnotherProjectAreIn()
        {
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            var data = Mock.Of<IProjectData>(d => d.Issues == issues.Object && d.ActiveProject == new Project());
            var container = new CompositionContainer(new TypeCatalog(typeof(IssueList).Assembly.GetType("Tekla.Reviewer.ViewModel.Issues.IssueIndicators", true)));
            container.ComposeExportedValue(data);
            container.ComposeExportedValue(workspace.Object);
            container.ComposeExportedValue(parts.Object);
            var indicators = container.GetExportedValue<IIssueIndicators>();
            // Enabling draws one marker per issue, so Add is called twice.
            indicators.IsEnabled = true;
            var markups = Mock.Get(workspace.Object.Markups);
            markups.Verify(m => m.Add(It.IsAny<MarkupEntityType>(), It.IsAny<MarkupEntity>(), It.IsAny<VisualState?>()), Times.Exactly(2));
            // Recorded calls are dropped so the next check counts only the redraw.
            markups.Invocations.Clear();

            // Ready must draw both markers again.
            parts.Raise(p => p.Ready += null, EventArgs.Empty);

            markups.Verify(m => m.Add(It.IsAny<MarkupEntityType>(), It.IsAny<MarkupEntity>(), It.IsAny<VisualState?>()), Times.Exactly(2));
        }
    }
}
