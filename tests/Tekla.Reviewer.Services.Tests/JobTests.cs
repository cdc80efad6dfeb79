/*
 * Runs the services' jobs end to end through a composed Session. The sample IFC is recognised and
 * loaded as a model, and a project is packed with its manifest but without its cache. Notes with
 * comments, snapshots and redlines are written to a BCF zip, and a file that is not a zip is
 * refused by every importer. Associations are created and looked up, and a BCF viewpoint is turned
 * into a note's snapshot.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Tekla.Bcf;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services.ProjectPackaging;
using Moq;
using Xunit;
using Camera = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera;
using Comment = Tekla.Reviewer.Primitives.Comment;
using Point = Tekla.Bcf.Point;

namespace Tekla.Reviewer.Services.Tests
{
  /// <summary>
  /// The jobs of the services as far as they run without WPF: the import half of each job calls
  /// Application.Current in the same method, and Mono has no PresentationFramework.
  /// </summary>
  public class JobTests
  {
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so every test gets its own Session
    /// and container; the data folder is still shared through Session's static DataHome.
    /// </summary>
    private readonly Session session = new Session();

    [Fact]
    public void SampleIfcIsTakenAsANewProjectAndItsModelLoads()
    {
      // The sample file is recognised as a project import from the file alone, before any project
      // is open.
      Assert.Equal(typeof(Project), session.Get<IImporting>().GetImportedType(Session.Sample));

      session.OpenNewProject("Sample");
      var modelFile = new ModelFile(Session.Sample) { Owner = Session.UserId };
      session.Data.ModelFiles.Add(modelFile);
      var parts = session.Get<IModelParts>();
      var cache = session.Get<IReferenceObjects>();
      // Load blocks, pumping the dispatcher until the model parts service raises Ready or 20
      // seconds pass; the assertions below assume the load finished.
      session.Load(modelFile);

      var model = parts.LoadedModels.Single();
      Assert.Same(modelFile, model.ModelFile);
      Assert.NotEmpty(model.Parts);
      // GetParts looks parts up by identifier, so the first part's identifier must resolve to at
      // least one part.
      Assert.NotEmpty(parts.GetParts(model.Parts.First().Identifier));
      // This is the only loaded model, so the reference object cache must hold exactly as many
      // objects as the model has.
      Assert.Equal(model.ReferenceObjects.Count(), cache.ReferenceObjects.Count());
    }

    [Fact]
    public void ProjectIsExportedToAPackageWithItsManifestAndWithoutItsCache()
    {
      var project = session.OpenNewProject("Packed");
      var note = new Note { Type = "Issue", Text = "Beam too short", Owner = Session.UserId };
      session.Data.Notes.Add(note);
      // Saving writes the note into the project folder, so the packager finds it on disk.
      session.Projects.Save(project);
      // A cache folder with a file in it is created so the test can show that the export leaves it
      // out.
      Directory.CreateDirectory(Path.Combine(project.DirectoryPath, Project.CacheFolder));
      File.WriteAllText(Path.Combine(project.DirectoryPath, Project.CacheFolder, "model.cache"), "x");
      var path = Session.Temp(TbpPackage.PackageExtension);
      var progress = 0;

      // Export reports progress through the callback; the last value it reports must be 100.
      TbpPackage.Export(project.DirectoryPath, path, e => progress = e.ProgressPercentage, CancellationToken.None);

      Assert.Equal(100, progress);
      using (var zip = ZipFile.OpenRead(path))
      {
        var names = zip.Entries.Select(e => e.FullName).ToList();
        // A note's entry is its library folder and short identifier joined by a forward slash, as
        // zip entry names are.
        Assert.Contains(Note.LibraryName + "/" + note.ShortIdentifier, names);
        Assert.DoesNotContain(names, n => n.StartsWith(Project.CacheFolder));
        // The Identifier element of the manifest ties the package to its project.
        using (var manifest = zip.GetEntry("Manifest.info").Open())
          Assert.Equal(project.Identifier, XDocument.Load(manifest).Root.Element("Identifier").Value);
      }
    }

    [Fact]
    public void NotesWithCommentsAndAViewAreExportedToBcf()
    {
      var project = session.OpenNewProject("Noted");
      var data = session.Data;
      var first = new Note { Type = "Clash", Text = "Beam hits duct", Tags = "Open", Owner = Session.UserId };
      var second = new Note { Type = "Question", Text = "Which level?", Owner = Session.UserId };
      var reply = new Comment { Text = "Level 2", Owner = Session.UserId };
      foreach (var note in new[] { first, second })
        data.Notes.Add(note);
      data.Comments.Add(reply);
      // The reply is linked to the second note under the Comments link type; the exporter writes
      // it as that topic's second comment, after the note's own text.
      data.AddLink(LinkTypeNames.Comments, second.Identifier, reply.Identifier);
      // Coordinates are in millimetres and come out of the exporter divided by 1000: location Z
      // 3000 becomes 3, the clip plane at 1500 becomes 1.5, and the 500 long redline ends at 0.5.
      // ViewScale 5 is written unchanged as ViewToWorldScale.
      var camera = new Camera { Location = new Vector3(1000, 2000, 3000), Direction = new UnitVector3(1, 0, 0), Up = new UnitVector3(0, 0, 1), ProjectionType = ProjectionType.Orthogonal, ViewScale = 5 };
      var snapshot = new Snapshot { Camera = camera, ClippingPlanes = new[] { new ClipPlane { Location = new Vector3(0, 0, 1500), Direction = new UnitVector3(0, 0, -1) } }, PreviewImage = new Bitmap(8, 6) };
      var redline = new Redline { Camera = camera, Marks = new[] { new Segment3(new Vector3(0, 0, 0), new Vector3(500, 0, 0)) } };
      data.Snapshots.Add(snapshot);
      data.Redlines.Add(redline);
      data.SetRedlines(snapshot, new[] { redline });
      // The redline hangs off the snapshot and the snapshot off the first note only, so just the
      // first topic gets a viewpoint and a 8 pixel wide image.
      data.SetSnapshots(first, new[] { snapshot });
      var path = Session.Temp(".bcfzip");

      // Exactly one exporter must accept this pair of notes; Single throws if there are none or
      // several.
      var exporter = session.Get<IExporting>().GetSupportedExporters(new object[] { first, second }).Single();
      exporter.Export(new[] { first, second }, project, path);

      // The written file is recognised for import as notes.
      Assert.Equal(typeof(Note), session.Get<IImporting>().GetImportedType(path));
      using (var stream = File.OpenRead(path))
      {
        // The exporter uses each note's ShortIdentifier as the topic guid, so the topics are keyed
        // by it here.
        var topics = BcfFile.Read(stream, null, CancellationToken.None).ToDictionary(t => t.Markup.Topic.Guid);
        var clash = topics[first.ShortIdentifier];
        var question = topics[second.ShortIdentifier];
        Assert.Equal(project.Identifier, clash.Markup.Topic.ReferenceLink);
        Assert.Equal("Clash", clash.Markup.Topic.Title);
        // The first note's Tags value "Open" becomes the VerbalStatus of its only comment.
        Assert.Equal("Open", clash.Markup.Comment.Single().VerbalStatus);
        Assert.Equal(new[] { "Which level?", "Level 2" }, question.Markup.Comment.Select(c => c.Comment1));
        // The author is the display name of the signed-in identity, not its identifier.
        Assert.Equal("Ann", question.Markup.Comment[1].Author);
        // 3000 mm comes out as 3; the precision of 9 decimals absorbs floating error from the
        // division.
        Assert.Equal(3, clash.VisualizationInfo.OrthogonalCamera.CameraViewPoint.Z, 9);
        Assert.Equal(5, clash.VisualizationInfo.OrthogonalCamera.ViewToWorldScale);
        Assert.Equal(1.5, clash.VisualizationInfo.ClippingPlanes.Single().Location.Z, 9);
        Assert.Equal(0.5, clash.VisualizationInfo.Lines.Single().EndPoint.X, 9);
        Assert.Equal(8, clash.Snapshot.Width);
        Assert.Null(question.VisualizationInfo);
      }
    }

    [Fact]
    public void PackageThatIsNotAZipReportsThatNoImporterTakesIt()
    {
      // A file with the package extension but plain text content.
      var path = Session.Temp(TbpPackage.PackageExtension);
      File.WriteAllText(path, "not a zip");
      var importer = session.Get<IImporting>();

      // No importer takes the file, so GetImportedType returns null, and Import throws
      // ImportException with this fixed message.
      Assert.Null(importer.GetImportedType(path));
      var error = Assert.Throws<ImportException>(() => importer.Import(path, null, null, CancellationToken.None));
      Assert.Equal("A valid importer could not be found!", error.Message);
    }

    [Fact]
    public void CommentUnderANoteAndDocumentLinkedToAnObjectAreFoundThroughTheirAssociations()
    {
      session.OpenNewProject("Linked");
      var manager = session.Get<IAssociationManager>();
      var note = new Note { Type = "Issue", Text = "Beam too short", Owner = Session.UserId };
      // The reply names the note through ParentId alone, with no link added, and the manager still
      // finds each from the other.
      var reply = new Comment { Text = "Agreed", Owner = Session.UserId, ParentId = note.Identifier };
      var document = new DocumentFile(Session.Sample) { Owner = Session.UserId };
      // The beam is a mocked selectable entity with only an identifier set.
      var beam = Mock.Of<ISelectableEntity>(e => e.Identifier == "project://modelreferences/m1/beam");
      session.Data.Notes.Add(note);
      session.Data.Comments.Add(reply);
      session.Data.DocumentFiles.Add(document);

      Assert.True(manager.CreateAssociation(document, new[] { beam }));
      // Creating the same association a second time returns false and adds nothing, as the single
      // association checked below shows.
      Assert.False(manager.CreateAssociation(document, new[] { beam }));

      Assert.Same(reply, manager.GetAssociations<Comment>(note).Single());
      Assert.Same(note, manager.GetAssociations<Note>(reply).Single());
      Assert.Same(document, manager.GetAssociations<DocumentFile>(beam).Single());
      // The association's items are the document's identifier followed by the entity's, in that
      // order.
      Assert.Equal(new[] { document.Identifier, beam.Identifier }, session.Get<IAssociations>().Single().Items);
    }

    [Fact]
    public void BcfTopicWithACameraButNoSnapshotImageGivesTheNoteAView()
    {
      var project = session.OpenNewProject("Viewed");
      var note = new Note { Owner = Session.UserId };
      session.Data.Notes.Add(note);
      // The view point X of 2 becomes 2000 once imported, the inverse of the division by 1000 on
      // export.
      var camera = new PerspectiveCamera { CameraViewPoint = new Point { X = 2 }, CameraDirection = new Direction { X = 1 }, CameraUpVector = new Direction { Z = 1 }, FieldOfView = 60 };
      // The topic guid is the note's ShortIdentifier, and the snapshot image is null, so only the
      // camera carries the view.
      var topic = new BcfTopic(new Markup { Topic = new Topic { Guid = note.ShortIdentifier } }, new VisualizationInfo { PerspectiveCamera = camera }, null);
      // The BCF importer is picked by its class name among every IFileImporter export in the
      // container.
      var importer = session.Container.GetExportedValues<Importers.IFileImporter>().Single(i => i.GetType().Name == "BcfZipFileImporter");

      // The import entry point also reads Application.Current, which Mono lacks; the topic's view is taken by this step.
      importer.GetType().GetMethod("UpdateNote", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { note, topic, project });

      // Even without an image, the note gets exactly one snapshot whose camera is at X 2000.
      Assert.Equal(2000, session.Data.GetSnapshots(note).Single().Camera.Location.X);
    }

    [Fact]
    public void NotesAreExportedWhileTheProjectModelIsNotLoaded()
    {
      var project = session.OpenNewProject("Unloaded");
      var note = new Note { Type = "Issue", Text = "Check the slab", Owner = Session.UserId };
      // The model file is added but never loaded, so the exporter has no loaded model to take a
      // header from.
      session.Data.ModelFiles.Add(new ModelFile(Session.Sample) { Owner = Session.UserId });
      session.Data.Notes.Add(note);
      var path = Session.Temp(".bcfzip");

      session.Get<IExporting>().GetSupportedExporters(new object[] { note }).Single().Export(new[] { note }, project, path);

      using (var stream = File.OpenRead(path))
        Assert.Empty(BcfFile.Read(stream, null, CancellationToken.None).Single().Markup.Header.Single().IfcProject ?? "");
    }
  }
}
