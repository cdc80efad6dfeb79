/*
 * Writes notes to a BCF file. The MEF-exported instance acts as a factory: it reports support when
 * every item is exactly a Note, and it hands out new exporters that share its imported project
 * services. Export with a path turns each note into a BCF topic. A topic holds a markup with a
 * title, comments and one header entry per project model file. When the note has a snapshot, the
 * topic also gets visualization info and the snapshot image, and then all topics are saved to the
 * path. Point coordinates are divided by 1000 on the way out, and the stream overload always
 * throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using Tekla.Bcf;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Comment = Tekla.Bcf.Comment;
using Point = Tekla.Bcf.Point;
using ProjectionType = Tekla.BIM.UI.Wpf.Simple3DWorkspace.ProjectionType;

namespace Tekla.Reviewer.Services.Exporters
{
  [Export(typeof(IExporterFactory))]
  public class NoteExporter : IExporter, IExporterFactory
  {
    #region Constructor
    /// <summary>
    /// Code outside this class cannot call this constructor; GetNewInstance uses it to build
    /// working copies.
    /// </summary>
    private NoteExporter() { }
    #endregion

    [Import(typeof(IProjects))]
    public IProjects Projects { private get; set; }

    [Import(typeof(IProjectData))]
    public IProjectData ProjectData { private get; set; }

    #region IExporterFactory Members

    public IExporter GetNewInstance()
    {
      // Copies the imported services across, so the new instance works without being composed
      // itself.
      return new NoteExporter { Projects = Projects, ProjectData = ProjectData };
    }

    public bool IsSupported(IEnumerable<object> items)
    {
      // The type comparison is exact, so subclasses of Note do not count. An empty sequence gives
      // true because All is vacuously true; ExporterProvider rejects empty input before it asks.
      return items.All(item => item.GetType().Equals(typeof(Note)));
    }

    #endregion

    #region IExporter Members
    public string Export(IEnumerable items, Project project, string path)
    {
      ExportNotes(items, project, path);
      // Returns the given path unchanged as the location written.
      return path;
    }

    public MemoryStream Export(IEnumerable items, Project project)
    {
      // Only file output is possible; an in-memory export is refused with NotSupportedException
      // wrapped in ExportException.
      throw new ExportException(new NotSupportedException());
    }

    public string Description
    {
      get { return string.Empty; }
    }

    public string Extension
    {
      get { return string.Empty; }
    }
    #endregion

    private void ExportNotes(IEnumerable notes, Project project, string outputFile)
    {
      // The query is deferred: snapshots are fetched and markups built only while BcfFile.Save
      // enumerates the topics. OfType skips items that are not Notes. For each note, the let
      // clause builds the visualization tuple before CreateMarkup runs.
      var topics = from note in notes.OfType<Note>()
        let c = new { note, topicVisualizationTuple = CreateVisualizationInfo(project, note) }
          select new BcfTopic(CreateMarkup(project, c.note), null, null)
          {
            // Both the visualization info and the snapshot image are null when the note has no
            // snapshot.
            VisualizationInfo = c.topicVisualizationTuple.Item1,
            Snapshot = c.topicVisualizationTuple.Item2
          };

      // Save receives the lazy query, so failures from the data services surface during this call.
      BcfFile.Save(outputFile, topics, null);
    }

    private Tuple<VisualizationInfo, Bitmap> CreateVisualizationInfo(Project project, Note note)
    {
      // Only the first snapshot of a note is exported; any later snapshots are ignored.
      var snapshot = ProjectData.GetSnapshots(note).FirstOrDefault();

      if (snapshot == null)
      {
        return new Tuple<VisualizationInfo, Bitmap>(null, null);
      }

      var topicVisualizationInfo = new VisualizationInfo
      {
        ClippingPlanes = GetClippingPlanes(snapshot.ClippingPlanes).ToArray(),
        Lines = GetLines(ProjectData.GetRedlines(snapshot)).ToArray(),
        Components = GetComponents(note, project).ToArray()
      };

      // Adds the snapshot camera to the same object that already holds the planes, lines and
      // components.
      UpdateTopicVisualizationInfo(snapshot.Camera, topicVisualizationInfo);

      return new Tuple<VisualizationInfo, Bitmap>(topicVisualizationInfo, snapshot.PreviewImage);
    }

    private Markup CreateMarkup(Project project, Note note)
    {
      // The topic Guid and every comment Guid use the note's ShortIdentifier, and ReferenceLink
      // carries the project identifier. Header lists every model file in the project library, not
      // only the files the note links to.
      var markup = new Markup
      {
        Topic = new Topic
        {
          Title = note.Type,
          Guid = note.ShortIdentifier,
          ReferenceLink = project.Identifier
        },
        Comment = CreateComments(note).ToArray(),
        Header = CreateHeaderFiles(Projects.GetLibrary<ModelFile>(project)).ToArray()
      };

      if (markup.Comment.Any())
      {
        // The first comment is the note's own text; its VerbalStatus is given the note's tags.
        markup.Comment.First().VerbalStatus = note.Tags;
      }

      return markup;
    }

    private IEnumerable<HeaderFile> CreateHeaderFiles(IEnumerable<ModelFile> modelFilesLibrary)
    {
      foreach (var modelFile in modelFilesLibrary)
      {
        // If the original file still exists, its full path becomes the filename and its date is
        // read from it. Otherwise the library name is shown and the date comes from the library
        // copy at Location.
        var file = File.Exists(modelFile.OriginalLocation);
        var filename = file ? modelFile.OriginalLocation : modelFile.Name;
        // This is the fallback when no file can be read. DateSpecified then stays false, so the
        // date is marked as not given.
        var modifiedDateUtc = DateTime.UtcNow;
        var dateSpecified = false;

        try
        {
          var fileLocation = file ? modelFile.OriginalLocation : modelFile.Location;

          if (File.Exists(fileLocation))
          {
            modifiedDateUtc = File.GetLastWriteTimeUtc(fileLocation);
            dateSpecified = true;
          }
        }
        catch (Exception ex)
        {
          // File-system errors are only logged; the header is still emitted with the fallback
          // date.
          DebugOutput.WriteLine(this, "Failed to get model file date: {0}", ex);
        }

        // GetLastWriteTimeUtc and UtcNow both give UTC-kind values, so ToUniversalTime leaves the
        // date unchanged.
        yield return new HeaderFile
        {
          IfcProject = GetIfcProject(modelFile),
          Filename = filename,
          Date = modifiedDateUtc.ToUniversalTime(),
          DateSpecified = dateSpecified
        };
      }
    }

    private string GetIfcProject(ModelFile modelFile)
    {
      // Returns, in IFC string form, the GUID of the first reference object whose class format
      // type is "Project". The result is an empty string when the model, its object list or such
      // an entry is missing.
      var modelPart = ProjectData.ModelParts.GetModel(modelFile);

      if (modelPart != null && modelPart.ReferenceObjects != null)
      {
        foreach (var referenceObject in modelPart.ReferenceObjects)
        {
          var referenceObjectClass = referenceObject.ReferenceObjectClass;

          if (referenceObjectClass != null && referenceObjectClass.TypeInFormat.ToString() == "Project")
          {
            return referenceObject.ReferenceObjectGuid.AsIfcString();
          }
        }
      }

      return string.Empty;
    }

    private IEnumerable<Comment> CreateComments(Note note)
    {
      // A capacity of 1 covers the main comment; AddRange grows the list for replies.
      var comments = new List<Comment>(1);

      //1st is the main comment
      comments.Add(new Comment
      {
        Author = ProjectData.GetOwner(note).DisplayName,
        Date = note.Created,
        Comment1 = note.Text,
        Guid = note.ShortIdentifier,
        VerbalStatus = note.Tags,
        Topic = new CommentTopic
        {
          Guid = note.ShortIdentifier
        }
      });

      // Replies keep their own text, author, date and Guid. They take the parent note's tags and
      // point their topic at the note's ShortIdentifier, so every comment lands in one topic.
      comments.AddRange(from comment in ProjectData.GetChildComments(note)
                        select new Comment
                        {
                          Comment1 = comment.Text,
                          Author = ProjectData.GetOwner(comment).DisplayName,
                          Date = comment.Created,
                          Guid = comment.ShortIdentifier,
                          VerbalStatus = note.Tags,
                          Topic = new CommentTopic
                          {
                            Guid = note.ShortIdentifier
                          }
                        });


      return comments;
    }

    private static void UpdateTopicVisualizationInfo(ICamera camera, VisualizationInfo topicVisualizationInfo)
    {
      // An orthographic camera maps to OrthogonalCamera, with ViewScale as ViewToWorldScale. Every
      // other projection type becomes a PerspectiveCamera, with ViewAngle as FieldOfView. Only one
      // of the two is set.
      if (camera.ProjectionType == ProjectionType.Orthographic)
      {
        topicVisualizationInfo.OrthogonalCamera = new OrthogonalCamera
        {
          CameraDirection = new Direction(),
          CameraUpVector = new Direction(),
          CameraViewPoint = new Point()
        };

        CopyUnitVector3ToDirection(topicVisualizationInfo.OrthogonalCamera.CameraDirection, camera.Direction);
        CopyUnitVector3ToDirection(topicVisualizationInfo.OrthogonalCamera.CameraUpVector, camera.Up);
        CopyVector3ToPoint(topicVisualizationInfo.OrthogonalCamera.CameraViewPoint, camera.Location);
        topicVisualizationInfo.OrthogonalCamera.ViewToWorldScale = camera.ViewScale;
      }
      else
      {
        topicVisualizationInfo.PerspectiveCamera = new PerspectiveCamera
        {
          CameraDirection = new Direction(),
          CameraUpVector = new Direction(),
          CameraViewPoint = new Point()
        };

        CopyUnitVector3ToDirection(topicVisualizationInfo.PerspectiveCamera.CameraDirection, camera.Direction);
        CopyUnitVector3ToDirection(topicVisualizationInfo.PerspectiveCamera.CameraUpVector, camera.Up);
        CopyVector3ToPoint(topicVisualizationInfo.PerspectiveCamera.CameraViewPoint, camera.Location);
        topicVisualizationInfo.PerspectiveCamera.FieldOfView = camera.ViewAngle;
      }
    }

    private static IEnumerable<ClippingPlane> GetClippingPlanes(IList<ClipPlane> clipPlanes)
    {
      // Null or empty input gives an empty sequence, so the caller's ToArray yields an empty
      // array.
      if (clipPlanes == null || !clipPlanes.Any())
      {
        return Enumerable.Empty<ClippingPlane>();
      }

      var clippingPlanes = new List<ClippingPlane>();

      foreach (var clipPlane in clipPlanes)
      {
        var clippingPlane = new ClippingPlane { Direction = new Direction(), Location = new Point() };

        CopyUnitVector3ToDirection(clippingPlane.Direction, clipPlane.Direction);
        CopyVector3ToPoint(clippingPlane.Location, clipPlane.Location);

        clippingPlanes.Add(clippingPlane);
      }

      return clippingPlanes;
    }

    /// <summary>
    /// Every mark of every redline becomes one Line, so the grouping by redline is lost in the flat
    /// list.
    /// </summary>
    private static IEnumerable<Line> GetLines(IEnumerable<Redline> redlines)
    {
      var lines = new List<Line>();

      foreach (var redline in redlines)
      {
        foreach (var mark in redline.Marks)
        {
          var line = new Line();

          CopySegment3ToLine(line, mark);

          lines.Add(line);
        }
      }

      return lines;
    }

    private IEnumerable<Component> GetComponents(Tekla.Reviewer.Primitives.Comment note, Project project)
    {
      // Each part link target of the note becomes a component. Targets whose form TryGetGuid does
      // not recognize are skipped without notice.
      foreach (var linkedGuid in ProjectData.FindLinkTargets(LinkTypeNames.Parts, note.Identifier))
      {
        string guid;

        if (!TryGetGuid(linkedGuid, out guid))
        {
          continue;
        }

        // IfcGuid holds the extracted tail, and AuthoringToolId keeps the full link string.
        yield return new Component
        {
          IfcGuid = guid,
          AuthoringToolId = linkedGuid,
          OriginatingSystem = "Tekla BIMsight"
        };
      }
    }

    /// <summary>
    /// Accepts only strings that start with the prefix and have one of two exact lengths. It
    /// returns what follows the prefix, a 36-character block and one separator. Example: with a
    /// prefix of length P and a total length of P+59, the result is the last 22 characters.
    /// </summary>
    private static bool TryGetGuid(string identifier, out string guid)
    {
      var prefix = "project://" + ModelFile.LibraryName + "/";

      //GUID
      if (identifier.Length == prefix.Length + 36 + 1 + 22 /*old URI length*/ && identifier.StartsWith(prefix))
      {
        guid = identifier.Substring(prefix.Length + 36 + 1); //+"-"
        return true;
      }

      //IFC GUID
      if (identifier.Length == 95 && identifier.StartsWith(prefix))
      {
        // Uses the same offset as the case above; only the total length differs, leaving 58 minus
        // P characters.
        guid = identifier.Substring(prefix.Length + 36 + 1); //+"-"
        return true;
      }

      guid = null;
      return false;
    }

    private static void CopyUnitVector3ToDirection(Direction destination, UnitVector3 source)
    {
      // Direction components are copied unscaled, unlike point coordinates.
      destination.X = source.X;
      destination.Y = source.Y;
      destination.Z = source.Z;
    }

    private static void CopyVector3ToPoint(Point destination, Vector3 source)
    {
      // Each coordinate is divided by 1000; for example, 2500 becomes 2.5.
      destination.X = source.X / 1000d;
      destination.Y = source.Y / 1000d;
      destination.Z = source.Z / 1000d;
    }

    private static void CopySegment3ToLine(Line destination, Segment3 source)
    {
      // Reuses points already on the line and creates only the missing ones; NegativeEnd becomes
      // the start and PositiveEnd the end.
      if (destination.StartPoint == null)
      {
        destination.StartPoint = new Point();
      }

      CopyVector3ToPoint(destination.StartPoint, source.NegativeEnd);

      if (destination.EndPoint == null)
      {
        destination.EndPoint = new Point();
      }

      CopyVector3ToPoint(destination.EndPoint, source.PositiveEnd);
    }
  }
}
