/*
 * Checks the viewport services against real workspace objects, markups and clip planes. These are
 * built by reflection from internal graphics types around one View and exposed through a mocked
 * IWorkspace. Visibility, selection, dynamic clipping planes and temporary graphics set through
 * the services must show up in the workspace and the view. A second test checks the world bounding
 * box of an entity whose model file is rotated and moved.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Moq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using View = Tekla.ModelSharingFoundation.GeometricModel.View;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class WorkspaceViewportTests
  {
    /// <summary>
    /// Looks the type up by name in the graphics namespace of the workspace assembly and calls a
    /// constructor that may be non-public; GetType with true throws for a wrong name.
    /// </summary>
    private static object Create(string type, params object[] arguments)
    {
      return Activator.CreateInstance(typeof(IWorkspace).Assembly.GetType("Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics." + type, true),
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
    }

    [Fact]
    public void SelectionVisibilityClipPlanesAndTemporaryGraphicsGoThroughTheWorkspace()
    {
      var session = new Session();
      session.OpenNewProject("Viewed");
      var modelFile = new ModelFile(Session.Sample) { Owner = Session.UserId };
      session.Data.ModelFiles.Add(modelFile);
      var model = session.Load(modelFile);
      using (var view = new View())
      {
        var style = Create("WorkspacePresentationStyle");
        var objects = (IWorkspaceObjects)Create("WorkspaceObjects", view, style);
        // Only the properties set up below return real objects; any other member returns the Moq
        // default.
        var workspace = new Mock<IWorkspace>();
        workspace.SetupGet(w => w.Objects).Returns(objects);
        workspace.SetupGet(w => w.Markups).Returns((IWorkspaceMarkups)Create("WorkspaceMarkups", view, style));
        workspace.SetupGet(w => w.ClipPlanes).Returns((IWorkspaceClipPlanes)Create("WorkspaceClipPlanes", view, style));
        workspace.SetupGet(w => w.Camera).Returns(new Camera());
        // The model's reference file is added with the identity transform before the workspace is
        // exported, so the objects exist when the viewport context is built.
        objects.Add(model.ReferenceFile, Matrix4.Identity.AsAffineTransform3());
        // The workspace is composed into the container after the session was built;
        // IViewportContext is fetched only after this, so it is created with this workspace.
        session.Container.ComposeExportedValue(workspace.Object);
        var context = session.Get<IViewportContext>();
        var all = model.ReferenceObjects.ToArray();

        // At the start every reference object of the model is visible.
        Assert.Equal(all.Length, context.VisibleEntities.Count);
        var entity = context.VisibleEntities.First(e => e.ReferenceObject == all[0]);
        Assert.Same(entity, session.Get<ISelectableItemIndex>().GetSelectableEntity(entity.Identifier));
        // Adding an entity to SelectedItems selects its reference object in the workspace objects.
        context.SelectedItems.Add(entity);
        Assert.Equal(new[] { all[0] }, objects.Selected);

        objects.Hide(new[] { all[1] });
        // Hiding straight on the workspace objects changes the context only once the workspace
        // raises Changed, here raised by the mock with null arguments.
        workspace.Raise(w => w.Changed += null, (ChangedEventArgs)null);
        Assert.Equal(all.Length - 1, context.VisibleEntities.Count);
        // Clearing VisibleEntities hides every object in the workspace.
        context.VisibleEntities.Clear();
        Assert.Empty(objects.Visible);

        var clipping = session.Get<IClippingPlanes>();
        // One plane at height 1000 facing +Z must appear among the view's dynamic clipping planes,
        // and clearing removes it.
        clipping.AddDynamicClippingPlane(new DynamicClippingPlane(new Vector3(0, 0, 1000), UnitVector3.UnitZ));
        Assert.Single(view.DynamicClippingPlanes);
        clipping.ClearDynamicClippingPlanes();
        Assert.Empty(view.DynamicClippingPlanes);

        var graphics = session.Get<ITemporaryGraphics>();
        // The markup is built with a null argument; it only serves as an object to add and remove.
        var markup = new MarkupEntityMultiMaterial(null);
        graphics.AddTemporaryGraphics(markup);
        Assert.Single(workspace.Object.Markups);
        graphics.ClearTemporaryGraphics();
        Assert.Empty(workspace.Object.Markups);
      }
    }

    [Fact]
    public void EntityBoxOfARotatedModelEnclosesTheRotatedObject()
    {
      var box = new AxisAlignedBox3(0, 10, 0, 20, 0, 5);
      var part = new ReferenceObject(0, new ReferenceObjectClassIfc(ReferenceObjectTypeIfc.Beam), box, null, new ReferenceObjectGuid(Guid.NewGuid()), new GeometryClassification(box.Max - box.Min));
      var modelFile = new ModelFile();
      // The transform flips the X and Y axes, keeps Z, moves by (100, 0, 0) and scales by 1. The
      // box's x 0..10 becomes -10..0 then 90..100, y 0..20 becomes -20..0, and z 0..5 stays,
      // giving the expected box (90, 100, -20, 0, 0, 5).
      modelFile.SetTransform(new AffineTransform3(-UnitVector3.UnitX, -UnitVector3.UnitY, UnitVector3.UnitZ, new Vector3(100, 0, 0), 1));

      // The entity takes the model file, and so the transform, from the mocked model info.
      var entity = new SelectableEntity(part, Mock.Of<IModelInfo>(m => m.ModelFile == modelFile));

      Assert.Equal(new AxisAlignedBox3(90, 100, -20, 0, 0, 5), entity.BoundingBox);
    }
  }
}
