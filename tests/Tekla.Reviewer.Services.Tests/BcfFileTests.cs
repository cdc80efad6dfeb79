/*
 * Exercises BcfFile, the BCF zip writer and reader. A topic with header, comments, a viewpoint and
 * a snapshot is saved next to a bare topic, then checked for validity, for its reference link and
 * for each field read back. A stream that is not a zip must be rejected and give no topics.
 */
using System;
using Bitmap = System.Drawing.Bitmap;
using System.IO;
using System.Linq;
using System.Threading;
using Tekla.Bcf;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class BcfFileTests
  {
    [Fact]
    public void TopicWithMarkupViewpointAndSnapshotReadsBack()
    {
      var guid = Guid.NewGuid().ToString();
      // The topic and its first comment share one guid, which is how this topic is found again
      // among the topics read back.
      var markup = new Markup
      {
        Header = new[] { new HeaderFile { IfcProject = "0YvctVUKr0kugbFTf53O9L", Filename = "a.ifc" } },
        Topic = new Topic { Guid = guid, ReferenceLink = "project://p1", Title = "Clash" },
        Comment = new[]
        {
          new Comment { Guid = guid, Author = "Ann", Comment1 = "Move the beam", Date = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), VerbalStatus = "Open", Topic = new CommentTopic { Guid = guid } },
          new Comment { Guid = Guid.NewGuid().ToString(), Author = "Bob", Comment1 = "Done", Date = DateTime.UtcNow, Topic = new CommentTopic { Guid = guid } }
        }
      };
      // Only a perspective camera is set, so the read-back viewpoint must have a null orthogonal
      // camera; the line and the clipping plane check that geometry survives the round trip.
      var view = new VisualizationInfo
      {
        Components = new[] { new Component { IfcGuid = "2O2Fr$t4X7Zf8NOew3FLOH", AuthoringToolId = "x" } },
        PerspectiveCamera = new PerspectiveCamera
        {
          CameraViewPoint = new Point { X = 1, Y = 2, Z = 3 }, CameraDirection = new Direction { X = 1 },
          CameraUpVector = new Direction { Z = 1 }, FieldOfView = 60
        },
        Lines = new[] { new Line { StartPoint = new Point(), EndPoint = new Point { X = 2.5 } } },
        ClippingPlanes = new[] { new ClippingPlane { Location = new Point { Z = 1 }, Direction = new Direction { Z = -1 } } }
      };
      // GetTempFileName creates an empty file; Save writes over it, and the finally block deletes
      // it whether or not an assertion fails.
      var path = Path.GetTempFileName();

      try
      {
        // The second topic has no viewpoint and no snapshot, so Save must accept nulls for both,
        // and that topic's viewpoint reads back as null.
        BcfFile.Save(path, new[] { new BcfTopic(markup, view, new Bitmap(4, 3)), new BcfTopic(new Markup { Topic = new Topic { Guid = Guid.NewGuid().ToString() } }, null, null) }, null);

        Assert.True(BcfFile.IsValid(path));
        // Reading from an in-memory copy lets the test check the stream position after
        // GetReferenceLinks and reuse the same stream for Read.
        using (var stream = new MemoryStream(File.ReadAllBytes(path)))
        {
          Assert.Equal("project://p1", BcfFile.GetReferenceLinks(stream).Single());
          // GetReferenceLinks must leave the stream at position 0, otherwise the Read call below
          // would start mid-archive.
          Assert.Equal(0, stream.Position);

          var topics = BcfFile.Read(stream, null, CancellationToken.None).ToList();
          var topic = topics.Single(t => t.Markup.Topic.Guid == guid);

          Assert.Equal(2, topics.Count);
          Assert.Equal("Clash", topic.Markup.Topic.Title);
          Assert.Equal(new[] { "Move the beam", "Done" }, topic.Markup.Comment.Select(c => c.Comment1));
          // The saved date is UTC; the read date is converted to universal time before comparing,
          // so the check holds whatever DateTimeKind Read returns.
          Assert.Equal(markup.Comment[0].Date, topic.Markup.Comment[0].Date.ToUniversalTime());
          Assert.Equal("0YvctVUKr0kugbFTf53O9L", topic.Markup.Header[0].IfcProject);
          Assert.Equal(3, topic.VisualizationInfo.PerspectiveCamera.CameraViewPoint.Z);
          Assert.Null(topic.VisualizationInfo.OrthogonalCamera);
          Assert.Equal(2.5, topic.VisualizationInfo.Lines[0].EndPoint.X);
          Assert.Equal(-1, topic.VisualizationInfo.ClippingPlanes[0].Direction.Z);
          Assert.Equal("2O2Fr$t4X7Zf8NOew3FLOH", topic.VisualizationInfo.Components[0].IfcGuid);
          // The 4 by 3 bitmap given to the first topic comes back as its snapshot, 4 pixels wide.
          Assert.Equal(4, topic.Snapshot.Width);
          Assert.Null(topics.Single(t => t != topic).VisualizationInfo);
        }
      }
      finally
      {
        File.Delete(path);
      }
    }

    [Fact]
    public void NonZipStreamIsNotValidAndReadsNoTopics()
    {
      // Three bytes cannot form a zip archive: IsValid returns false, and Read yields an empty
      // sequence rather than throwing.
      var stream = new MemoryStream(new byte[] { 1, 2, 3 });

      Assert.False(BcfFile.IsValid(stream));
      Assert.Empty(BcfFile.Read(stream, null, CancellationToken.None));
    }
  }
}
