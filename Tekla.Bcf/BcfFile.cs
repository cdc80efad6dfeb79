/*
 * Turns BCF zip archives into BcfTopic objects and back, with one zip folder per topic. Reading
 * goes through ReadZip, which opens the stream without taking ownership, maps a stream that is not
 * a zip to the default result, and restores the position. This lets IsValid check a stream that
 * Read or GetReferenceLinks then reads again. A topic's markup file marks its folder, and the
 * viewpoint and snapshot found beside it are null when missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Tekla.Bcf
{
  /// <summary>
  /// Reads and writes BCF 1.0 files: a zip with one folder per topic GUID holding markup.bcf,
  /// viewpoint.bcfv and snapshot.png.
  /// </summary>
  public static class BcfFile
  {
    private const string MarkupFile = "markup.bcf";
    private const string ViewpointFile = "viewpoint.bcfv";
    private const string SnapshotFile = "snapshot.png";

    public static bool IsValid(string path)
    {
      if (!File.Exists(path))
        return false;

      using (var stream = File.OpenRead(path))
        return IsValid(stream);
    }

    public static bool IsValid(Stream stream)
    {
      // The stream must be seekable because ReadZip restores its position; a stream that is not a
      // zip makes ReadZip return false.
      return stream != null && stream.CanSeek && ReadZip(stream, zip => zip.Entries.Any(IsMarkup));
    }

    public static IEnumerable<string> GetReferenceLinks(Stream stream)
    {
      if (!IsValid(stream))
        return Enumerable.Empty<string>();

      // Markups without a Topic element or a reference link are skipped.
      return ReadZip(stream, zip => zip.Entries.Where(IsMarkup)
        .Select(entry => Deserialize<Markup>(entry))
        .Where(markup => markup.Topic != null && markup.Topic.ReferenceLink != null)
        .Select(markup => markup.Topic.ReferenceLink).ToList());
    }

    public static IEnumerable<BcfTopic> Read(Stream stream, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
    {
      if (!IsValid(stream))
        return Enumerable.Empty<BcfTopic>();

      return ReadZip(stream, zip =>
      {
        var topics = new List<BcfTopic>();
        var markups = zip.Entries.Where(IsMarkup).ToList();

        foreach (var entry in markups)
        {
          // Checked before each topic; the exception leaves ReadZip with the stream position still
          // restored.
          cancellationToken.ThrowIfCancellationRequested();

          // Cuts off the file name but keeps the slash, so "T/markup.bcf" gives "T/".
          var folder = entry.FullName.Substring(0, entry.FullName.Length - MarkupFile.Length);

          topics.Add(new BcfTopic(Deserialize<Markup>(entry), Deserialize<VisualizationInfo>(zip.GetEntry(folder + ViewpointFile)),
            ReadBitmap(zip.GetEntry(folder + SnapshotFile))));

          // An integer percentage of the topics done: 1 of 3 gives 33 and 3 of 3 gives 100. The
          // loop runs only when there is a markup, so the divisor is never zero.
          if (onProgressChanged != null)
            onProgressChanged(new ProgressChangedEventArgs(topics.Count * 100 / markups.Count, null));
        }

        return topics;
      });
    }

    public static void Save(string path, IEnumerable<BcfTopic> topics, Action<ProgressChangedEventArgs> onProgressChanged)
    {
      var list = topics.ToList();

      // File.Create overwrites an existing file; disposing the archive writes the zip directory
      // and closes the file.
      using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
      {
        for (var i = 0; i < list.Count; i++)
        {
          var topic = list[i];
          // The topic GUID becomes the folder name, so each topic needs Markup.Topic set.
          var folder = topic.Markup.Topic.Guid + "/";

          Write(zip, folder + MarkupFile, stream => new XmlSerializer(typeof(Markup)).Serialize(stream, topic.Markup));

          if (topic.VisualizationInfo != null)
            Write(zip, folder + ViewpointFile, stream => new XmlSerializer(typeof(VisualizationInfo)).Serialize(stream, topic.VisualizationInfo));

          if (topic.Snapshot != null)
            Write(zip, folder + SnapshotFile, stream => topic.Snapshot.Save(stream, ImageFormat.Png));

          if (onProgressChanged != null)
            onProgressChanged(new ProgressChangedEventArgs((i + 1) * 100 / list.Count, null));
        }
      }
    }

    private static bool IsMarkup(ZipArchiveEntry entry)
    {
      // Only a markup file inside a folder matches, compared without regard to case; one at the
      // zip root is not a topic.
      return entry.FullName.EndsWith("/" + MarkupFile, StringComparison.OrdinalIgnoreCase);
    }

    private static T ReadZip<T>(Stream stream, Func<ZipArchive, T> read)
    {
      var position = stream.Position;

      try
      {
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
          return read(zip);
      }
      catch (InvalidDataException)
      {
        // A stream that is not a valid zip yields default(T), which is false for IsValid.
        return default(T);
      }
      finally
      {
        // Runs on success, failure or cancellation alike, so callers can read the same stream
        // again.
        stream.Position = position;
      }
    }

    private static T Deserialize<T>(ZipArchiveEntry entry) where T : class
    {
      if (entry == null)
        return null;

      using (var stream = entry.Open())
        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
    }

    private static Bitmap ReadBitmap(ZipArchiveEntry entry)
    {
      if (entry == null)
        return null;

      var memory = new MemoryStream();

      using (var stream = entry.Open())
        stream.CopyTo(memory);

      // The memory copy is left open because a Bitmap built from a stream needs that stream for
      // its lifetime.
      return new Bitmap(memory);
    }

    private static void Write(ZipArchive zip, string name, Action<Stream> write)
    {
      // The content is written to memory first, since image encoders need a seekable stream.
      var memory = new MemoryStream();
      write(memory);

      using (var stream = zip.CreateEntry(name).Open())
        memory.WriteTo(stream);
    }
  }
}
