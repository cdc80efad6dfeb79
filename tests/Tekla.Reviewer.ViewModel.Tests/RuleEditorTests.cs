/*
 * Loads a small IFC model and builds a mocked workspace in which the first two parts are selected
 * and the first three are visible. A clash-rule side is defined from its own set of identifiers,
 * holding only the fourth part. EntitySelectorControlVM edits that side: choosing Selected or
 * Visible writes the identifiers of the matching parts into the side's single In filter. Switching
 * back to the original choice restores the Primary origin and the own set.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Analysis;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Primitives.Logic;
    using Tekla.Reviewer.ViewModel.Issues;
    using Xunit;

    /// <summary>
    /// One side of a clash rule edited in the rule editor, over a small model selected in a 3D
    /// view stand-in.
    /// </summary>
    public sealed class RuleEditorTests : IDisposable
    {
        /// <summary>
        /// Owns the loaded reference file; disposed after the test.
        /// </summary>
        private readonly ReferenceFileManager manager = new ReferenceFileManager();

        public void Dispose()
        {
            manager.Dispose();
        }

        [Fact]
        public void ChoosingSelectedOrVisibleObjectsPutsTheirPartIdentifiersInTheRuleAndTheRulesOwnSetStaysAChoice()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "objects.ifc");
            var model = new Model(new ModelFile(path));
            manager.AddPlugInsFromRegistry();
            ((IReferenceFileInfo)model).Loaded(manager.LoadReferenceFile(path), CancellationToken.None);
            var parts = model.Parts.ToList();
            var modelParts = new Mock<IModelParts>();
            // The third object stands for one shown in the view that is no part (a grid): the model parts do not know it.
            modelParts.Setup(p => p.GetPart(It.IsAny<ReferenceObject>())).Returns<ReferenceObject>(o => parts.SingleOrDefault(p => p.ReferenceObject == o && p != parts[2]));
            // With DefaultValue.Mock, workspace.Object.Objects is a mock, which Mock.Get can then
            // set up.
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            Mock.Get(workspace.Object.Objects).Setup(o => o.Selected).Returns(parts.Take(2).Select(p => p.ReferenceObject).ToList());
            Mock.Get(workspace.Object.Objects).Setup(o => o.Visible).Returns(parts.Take(3).Select(p => p.ReferenceObject).ToList());
            var ownSet = new[] { parts[3].Identifier };
            // The rule side starts defined from its own set, with one In filter on the part
            // identifier.
            var side = new CompositeFilterDescriptor
            {
                DefinedFrom = DefinedFrom.Primary,
                FilterDescriptors = new[] { new FilterDescriptor { Property = ModelPartProperties.Identifier, Operator = FilterOperator.In, Value = ownSet } }
            };

            using (var selector = new EntitySelectorControlVM(side, new ProjectData { ModelParts = modelParts.Object }, workspace.Object))
            {
                // Kept so the test can switch back to this exact choice later.
                var own = selector.Choice;
                selector.Choice = selector.Choices.Single(c => c.DefinedFrom == DefinedFrom.Selected);

                Assert.Equal(DefinedFrom.Selected, side.DefinedFrom);
                Assert.Equal(parts.Take(2).Select(p => p.Identifier), (string[])side.FilterDescriptors.Single().Value);
                Assert.Equal(FilterOperator.In, side.FilterDescriptors.Single().Operator);

                selector.Choice = selector.Choices.Single(c => c.DefinedFrom == DefinedFrom.Visible);
                Assert.Equal(DefinedFrom.Visible, side.DefinedFrom);
                // Three objects are visible but the third is not a part, so only the first two
                // identifiers end up in the filter.
                Assert.Equal(parts.Take(2).Select(p => p.Identifier), (string[])side.FilterDescriptors.Single().Value);

                selector.Choice = own;
                Assert.Same(own, selector.Choice);
                Assert.Equal(DefinedFrom.Primary, side.DefinedFrom);
                // The own set comes back as the filter value once its choice is picked again.
                Assert.Equal(ownSet, side.FilterDescriptors.Single().Value);
            }
        }
    }
}
