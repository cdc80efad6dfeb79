/*
 * Covers projects that are published to a shared folder and the export of packages. A closed
 * project given a shared folder is set up and reopened; its note must be read back and exist as a
 * file in the shared data folder. A published project must export its note as one entry, though
 * the note also lives in the shared folder. A file name outside ASCII must keep its name in the
 * zip.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services.ProjectPackaging;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class ProjectPublishingTests
  {
    private readonly Session session = new Session();

    [Fact]
    public void ClosedProjectPublishedToACommonFolderKeepsItsNoteThere()
    {
      var project = session.OpenNewProject("Closed");
      var note = new Note { Topic = "Beam too short", Owner = Session.UserId };
      session.Data.Notes.Add(note);
      // The project is closed before the shared folder is set, so the note exists only on disk in
      // the local project when the shared folder is set up.
      session.Projects.SaveAndClose(project, null, CancellationToken.None);

      project.SharedProjectFolder = Directory.CreateDirectory(Session.Temp("common")).FullName;
      session.Projects.SetupProjectFolder(project, null);
      session.Projects.Open(project, null, CancellationToken.None);

      Assert.Equal("Beam too short", session.Data.Notes.Single().Topic);
      // By the time the project is reopened, the note's file must exist under the shared folder's
      // data folder, so setup carries the existing data over.
      Assert.True(File.Exists(Path.Combine(project.SharedProjectFolder, project.DataFolderName, Note.LibraryName, note.ShortIdentifier)));
    }

    [Fact]
    public void PublishedProjectIsExportedWithItsNoteOnce()
    {
      var project = session.OpenNewProject("Published");
      var note = new Note { Topic = "Duct clash", Owner = Session.UserId };
      session.Data.Notes.Add(note);
      project.SharedProjectFolder = Directory.CreateDirectory(Session.Temp("common")).FullName;
      session.Projects.SetupProjectFolder(project, null);
      session.Projects.SaveAndClose(project, null, CancellationToken.None);
      var path = Session.Temp(TbpPackage.PackageExtension);

      // The shared folder is passed as an extra source, yet the note must appear in the zip only
      // once.
      TbpPackage.Export(project.DirectoryPath, path, null, CancellationToken.None, project.SharedProjectFolder);

      using (var zip = ZipFile.OpenRead(path))
        Assert.Single(zip.Entries, e => e.FullName == Note.LibraryName + "/" + note.ShortIdentifier);
    }

    [Fact]
    public void ExportedFileNamesOutsideAsciiReadBack()
    {
      var project = session.OpenNewProject("Named");
      session.Projects.SaveAndClose(project, null, CancellationToken.None);
      // The file name is a character outside ASCII, so the entry name must be stored in a form
      // that ZipFile reads back unchanged.
      File.WriteAllText(Path.Combine(project.DirectoryPath, "\u6881.txt"), "beam");
      var path = Session.Temp(TbpPackage.PackageExtension);

      TbpPackage.Export(project.DirectoryPath, path, null, CancellationToken.None);

      using (var zip = ZipFile.OpenRead(path))
        Assert.Single(zip.Entries, e => e.FullName == "\u6881.txt");
    }
  }
}
