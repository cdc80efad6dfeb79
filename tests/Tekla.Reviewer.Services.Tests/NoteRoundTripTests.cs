/*
 * Sends a note with a perspective snapshot through BCF and back. The note is exported to a bcfzip
 * and the one topic is read. The BCF importer's private UpdateNote then rebuilds the note's view,
 * which must keep the perspective projection, the 60 degree view angle and the 5000 height of the
 * location.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Tekla.Bcf;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives;
using Xunit;
using Camera = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera;

namespace Tekla.Reviewer.Services.Tests
{
  public class NoteRoundTripTests
  {
    [Fact]
    public void PerspectiveViewOfANoteKeepsItsFieldOfViewThroughBcf()
    {
      var session = new Session();
      var project = session.OpenNewProject("Round trip");
      var note = new Note { Text = "Look here", Owner = Session.UserId };
      // The location Z 5000 is written to BCF as 5 and must come back as 5000; ProjectionType is
      // not set here, and after the round trip it must read as perspective.
      var snapshot = new Snapshot { Camera = new Camera { Location = new Vector3(0, 0, 5000), Direction = new UnitVector3(1, 0, 0), Up = new UnitVector3(0, 0, 1), ViewAngle = 60 } };
      session.Data.Notes.Add(note);
      session.Data.Snapshots.Add(snapshot);
      // The snapshot linked to the note is what the exporter turns into the topic's viewpoint.
      session.Data.SetSnapshots(note, new[] { snapshot });
      var path = Session.Temp(".bcfzip");
      session.Get<IExporting>().GetSupportedExporters(new object[] { note }).Single().Export(new[] { note }, project, path);
      BcfTopic topic;
      using (var stream = File.OpenRead(path))
        topic = BcfFile.Read(stream, null, CancellationToken.None).Single();
      var importer = session.Container.GetExportedValues<Importers.IFileImporter>().Single(i => i.GetType().Name == "BcfZipFileImporter");

      // The import entry point also reads Application.Current, which Mono lacks; the topic's view is taken by this step.
      importer.GetType().GetMethod("UpdateNote", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { note, topic, project });

      // After UpdateNote the note must have exactly one snapshot.
      var camera = session.Data.GetSnapshots(note).Single().Camera;
      Assert.Equal(ProjectionType.Perspective, camera.ProjectionType);
      Assert.Equal(60, camera.ViewAngle);
      Assert.Equal(5000, camera.Location.Z, 6);
    }
  }
}
