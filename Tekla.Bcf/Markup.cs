/*
 * Maps a topic's markup file for XmlSerializer: a header of files, one topic and any number of
 * comments.
 */
using System;
using System.Xml.Serialization;

namespace Tekla.Bcf
{
  /// <summary>The markup.bcf file of one topic (BCF 1.0 markup schema).</summary>
  [XmlRoot("Markup", Namespace = "")]
  public class Markup
  {
    [XmlArray("Header"), XmlArrayItem("File")]
    public HeaderFile[] Header { get; set; }

    public Topic Topic { get; set; }

    [XmlElement("Comment")]
    public Comment[] Comment { get; set; }
  }

  public class HeaderFile
  {
    [XmlAttribute]
    public string IfcProject { get; set; }

    public string Filename { get; set; }

    public DateTime Date { get; set; }

    /// <summary>
    /// XmlSerializer's Specified pattern: when this is false, Date is left out on write.
    /// </summary>
    [XmlIgnore]
    public bool DateSpecified { get; set; }
  }

  public class Topic
  {
    [XmlAttribute]
    public string Guid { get; set; }

    public string ReferenceLink { get; set; }

    public string Title { get; set; }
  }

  public class Comment
  {
    [XmlAttribute]
    public string Guid { get; set; }

    public string VerbalStatus { get; set; }

    public DateTime Date { get; set; }

    public string Author { get; set; }

    /// <summary>
    /// Named Comment1 because a member may not share its class's name; it still maps to a Comment
    /// element.
    /// </summary>
    [XmlElement("Comment")]
    public string Comment1 { get; set; }

    public CommentTopic Topic { get; set; }
  }

  public class CommentTopic
  {
    [XmlAttribute]
    public string Guid { get; set; }
  }
}
