/*
 * Runs clash rules through the model checker exactly as MEF composes it from the analysis
 * assembly. Mocked IModelParts and IProjectData exports feed in the sample model and one model
 * group. The constructor loads the IFC file through the reference file manager and hands it to
 * Model through IReferenceFileInfo.Loaded. The two Rule overloads build ClashCriteria from
 * identifier sets or from a single filter. Run checks that the rule is supported and pumps the
 * dispatcher until the task ends. Clashes then sorts the resulting issues by clash type, so tests
 * can compare them in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Moq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Xunit;
using View = Tekla.ModelSharingFoundation.GeometricModel.View;

namespace Tekla.Reviewer.Analysis.Tests
{
    /// <summary>
    /// Clash rules run by the model checker as the application composes it, over a sample model loaded through the data
    /// layer: a wall, columns C1 through it, C2 300 mm from it and C3 far off, a beam B1 within it, a bar R1 through it,
    /// a slab S1 that C3 passes through and a grid G1.
    /// </summary>
    public sealed class ModelCheckerTests : IDisposable
    {
        private readonly ReferenceFileManager manager = new ReferenceFileManager();
        private readonly Model model;
        private readonly IModelParts parts;
        private readonly IModelChecker checker;

        public ModelCheckerTests()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "walls-and-columns.ifc");
            // The Model is built over the same file that the manager loads, so its parts are
            // backed by that reference file.
            model = new Model(new ModelFile(path));
            manager.AddPlugInsFromRegistry();
            ((IReferenceFileInfo)model).Loaded(manager.LoadReferenceFile(path), CancellationToken.None);
            // Exposes only this model and its parts to the checker.
            parts = Mock.Of<IModelParts>(p => p.Parts == model.Parts && p.Models == new[] { model });
            // Forwards reference objects to the model's own part lookup, which is how the checker
            // and the visible-object test turn objects back into parts.
            Mock.Get(parts).Setup(p => p.GetPart(It.IsAny<ReferenceObject>())).Returns((ReferenceObject o) => model.GetPart(o));
            // The catalog covers the assembly that defines IModelChecker, so the checker and its
            // own imports come from there. Only parts and project data are supplied from outside.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(IModelChecker).Assembly));
            container.ComposeExportedValue(parts);
            // Only Group is set up to resolve to this model file, so a rule naming any other group
            // has no model file to draw parts from.
            container.ComposeExportedValue(Mock.Of<IProjectData>(d => d.FindLinkTargets(LinkTypeNames.ModelFiles, Group) == new[] { model.ModelFile.Identifier }));
            checker = container.GetExportedValue<IModelChecker>();
        }

        public void Dispose()
        {
            manager.Dispose();
        }

        /// <summary>
        /// These global ids form the tail of part identifiers, and Id looks parts up by that
        /// suffix.
        /// </summary>
        private const string Wall = "1WALLA0000000000000000", C1 = "0COL100000000000000000", C2 = "0COL200000000000000000";
        private const string Group = "project://modelgroups/g";
        private const string B1 = "0BEAM10000000000000000", R1 = "0BAR100000000000000000";

        private string Id(string globalId)
        {
            // Single throws unless exactly one part identifier ends with the given id.
            return model.Parts.Single(p => p.Identifier.EndsWith(globalId)).Identifier;
        }

        private string[] Ids(string type)
        {
            // Matches the part's Type string exactly, for example "WallStandardCase" or "Column".
            return model.Parts.Where(p => p.Type == type).Select(p => p.Identifier).ToArray();
        }

        /// <summary>A rule as the rule editor writes it: a primary and a secondary set of part identifiers.</summary>
        private static ClashCriteria Rule(string[] primary, string[] secondary)
        {
            // The first array becomes the Primary set and the second the Secondary set. Each set
            // is one In filter on Identifier.
            return new ClashCriteria
            {
                CompositeFilterDescriptors = new[] { primary, secondary }.Select((ids, i) => new CompositeFilterDescriptor
                {
                    DefinedFrom = i == 0 ? DefinedFrom.Primary : DefinedFrom.Secondary,
                    FilterDescriptors = new[] { new FilterDescriptor { Property = ModelPartProperties.Identifier, Operator = FilterOperator.In, Value = ids } }
                }).ToArray()
            };
        }

        /// <summary>
        /// Builds a single composite filter with no primary or secondary side. The tests rely on
        /// the parts it selects being checked against each other.
        /// </summary>
        private static ClashCriteria Rule(string property, FilterOperator filterOperator, object value)
        {
            var filter = new FilterDescriptor { Property = property, Operator = filterOperator, Value = value };
            return new ClashCriteria { CompositeFilterDescriptors = new[] { new CompositeFilterDescriptor { FilterDescriptors = new[] { filter } } } };
        }

        /// <summary>Runs the check on this thread's dispatcher, as the application does, until its task ends.</summary>
        private Task<IEnumerable<Issue>> Run(ClashCriteria rule)
        {
            Assert.True(checker.Supports(rule));
            // The progress callback discards its events.
            return Pump(checker.StartNew(rule, e => { }));
        }

        /// <summary>
        /// Pushes a nested dispatcher frame, which processes dispatcher work while the test waits.
        /// A 20 ms timer ends the frame and stops itself once the task has completed. The same task
        /// is returned, so its Result can be read without blocking.
        /// </summary>
        private static Task<IEnumerable<Issue>> Pump(Task<IEnumerable<Issue>> task)
        {
            var frame = new DispatcherFrame();
            var poll = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
            poll.Tick += (s, e) =>
            {
                if (task.IsCompleted)
                {
                    poll.Stop();
                    frame.Continue = false;
                }
            };
            poll.Start();
            Dispatcher.PushFrame(frame);
            return task;
        }

        private static Clash[] Clashes(Task<IEnumerable<Issue>> task)
        {
            // Result rethrows if the task faulted, and Cast throws if an issue is not a Clash.
            // Ordering by the ClashType value puts MinimumDistance before ClashWithTolerance and
            // ClashWithTolerance before Containment, as the tests expect.
            return task.Result.Cast<Clash>().OrderBy(c => c.ClashType).ToArray();
        }

        private static IWorkspaceObjects CreateObjects()
        {
            var assembly = typeof(IWorkspaceObjects).Assembly;
            // Both types are looked up by name with throwOnError set. The style's default
            // constructor may be non-public, since true is passed.
            var style = Activator.CreateInstance(assembly.GetType("Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WorkspacePresentationStyle", true), true);
            // The binding flags allow a non-public constructor taking a View and the style.
            return (IWorkspaceObjects)Activator.CreateInstance(assembly.GetType("Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WorkspaceObjects", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { new View(), style }, null);
        }

        [Fact]
        public void WallsAgainstColumnsGiveTheClashAndWithAClearanceRuleTheColumnTooNear()
        {
            var rule = Rule(Ids("WallStandardCase"), Ids("Column"));

            // With no distance set, only C1 crosses the wall, by its thickness of 200, and the
            // markup lies at x 3000.
            var clash = Assert.Single(Clashes(Run(rule)));
            Assert.Equal(ClashType.ClashWithTolerance, clash.ClashType);
            Assert.Equal(new[] { Id(Wall), Id(C1) }, clash.Entities);
            Assert.Equal(200, clash.Distance, 6);
            Assert.Equal(3000, clash.MarkupPosition.X, 6);

            // The same rule object is changed and run again. A 500 mm limit adds C2, which is 300
            // away, but not the far-off C3.
            rule.MinimumDistance = new DistanceParameter { IsEnabled = true, Millimeters = 500 };
            var clashes = Clashes(Run(rule));
            Assert.Equal(new[] { ClashType.MinimumDistance, ClashType.ClashWithTolerance }, clashes.Select(c => c.ClashType).ToArray());
            Assert.Equal(new[] { Id(Wall), Id(C2) }, clashes[0].Entities);
            Assert.Equal(300, clashes[0].Distance, 6);
        }

        [Fact]
        public void CancellingARunningCheckCancelsItsTask()
        {
            using (var cancellation = new CancellationTokenSource())
            {
                var progress = new List<ModelCheckerProgressChangedEventArgs>();
                var task = checker.StartNew(Rule(Ids("WallStandardCase"), Ids("Column")), progress.Add, cancellation.Token);
                // The token is cancelled before the dispatcher is pumped, so the task ends as
                // Canceled instead of with results. The last progress event is FinishedEmpty.
                cancellation.Cancel();
                Pump(task);

                Assert.True(task.IsCanceled);
                Assert.Same(ModelCheckerProgressChangedEventArgs.FinishedEmpty, progress.Last());
            }
        }

        [Fact]
        public void ARuleWithNoMatchingObjectsGivesNoClash()
        {
            // An empty primary set still completes normally, with an empty result rather than a
            // fault.
            var task = Run(Rule(new string[0], Ids("Column")));

            Assert.Equal(TaskStatus.RanToCompletion, task.Status);
            Assert.Empty(task.Result);
        }

        [Fact]
        public void PartsAreSelectedByIdentifierListOrValueOrByModelFileOrGroup()
        {
            var wallAndC1 = new[] { Id(Wall), Id(C1) };
            Assert.Single(Run(Rule(ModelPartProperties.Identifier, FilterOperator.Contains, wallAndC1)).Result);
            Assert.Single(Run(Rule(ModelPartProperties.Identifier, FilterOperator.In, wallAndC1)).Result);
            // The rule editor's first rule: the same parts as primary and secondary set; no part clashes with itself.
            Assert.Single(Run(Rule(wallAndC1, wallAndC1)).Result);
            // Equal on one identifier selects only the wall, which leaves nothing for it to clash
            // with.
            Assert.Empty(Run(Rule(ModelPartProperties.Identifier, FilterOperator.Equal, Id(Wall))).Result);
            // The whole model against itself: C1, B1 and R1 in the wall, C3 through the slab; a new rule checks slabs and
            // walls and leaves the bar out.
            Assert.Equal(3, Run(Rule(ModelPartProperties.ModelFileIdentifier, FilterOperator.Equal, model.ModelFile.Identifier)).Result.Count());
            // A new rule as the rule list makes it from the model's visible objects in the 3D view; the grid has none there.
            var objects = CreateObjects();
            objects.Add(model);
            // Each visible object is mapped to its part through the mocked GetPart, giving the
            // same three results as the whole model file.
            var visible = objects.Visible.Select(obj => parts.GetPart(obj)).Select(part => part.Identifier).ToArray();
            Assert.Equal(3, Run(Rule(visible, visible)).Result.Count());
            // Hiding the model's reference objects leaves nothing visible.
            objects.Hide(model.ReferenceObjects);
            Assert.Empty(objects.Visible);
            // A model group holds the model files the project links to it; a removed model or group selects nothing.
            Assert.Equal(3, Run(Rule(ModelPartProperties.ModelGroupIdentifier, FilterOperator.Equal, Group)).Result.Count());
            Assert.Empty(Run(Rule(ModelPartProperties.ModelGroupIdentifier, FilterOperator.Equal, "project://modelgroups/other")).Result);
            Assert.Empty(Run(Rule(ModelPartProperties.ModelFileIdentifier, FilterOperator.Equal, "project://modelfiles/removed")).Result);

            // Wait would wrap a task fault in an AggregateException, so these
            // NotSupportedException checks pass only if StartNew throws directly. The rules use an
            // unsupported operator and an unknown property, and the progress callback is null.
            Assert.IsType<NotSupportedException>(Record.Exception(() => checker.StartNew(Rule(ModelPartProperties.Identifier, FilterOperator.StartsWith, "x"), null).Wait()));
            Assert.IsType<NotSupportedException>(Record.Exception(() => checker.StartNew(Rule("Name", FilterOperator.Equal, "C1"), null).Wait()));
        }

        [Fact]
        public void EachResultKindIsKeptUnderItsClashTypeWithinTheRulesDistances()
        {
            var rule = Rule(Ids("WallStandardCase"), new[] { Id(C1), Id(B1), Id(R1) });
            // Both flags are on so that the bar R1 is part of the check.
            rule.IncludeRebars = rule.IncludeFasteners = true;
            var clashes = Clashes(Run(rule));
            Assert.Equal(new[] { ClashType.ClashWithTolerance, ClashType.ClashWithTolerance, ClashType.Containment }, clashes.Select(c => c.ClashType).ToArray());
            // Containment lists the contained beam first and the wall second.
            Assert.Equal(new[] { Id(B1), Id(Wall) }, clashes[2].Entities);

            rule.OverlapTolerance = new DistanceParameter { IsEnabled = true, Millimeters = 20 };
            // With a 20 mm overlap tolerance, only the first clash's pair is asserted.
            Assert.Equal(new[] { Id(Wall), Id(C1) }, Clashes(Run(rule))[0].Entities);

            rule.IncludeRebars = false;
            rule.OverlapTolerance.IsEnabled = false;
            // With rebars excluded and the tolerance off again, one of the earlier three results
            // drops out.
            Assert.Equal(2, Clashes(Run(rule)).Length);

            var clearance = Rule(Ids("WallStandardCase"), new[] { Id(C2) });
            clearance.MinimumDistance = new DistanceParameter { IsEnabled = true, Millimeters = 300 };
            // C2 is exactly 300 away, so a limit of 300 reports nothing: a gap equal to the limit
            // is not reported.
            Assert.Empty(Run(clearance).Result);
        }
    }
}
