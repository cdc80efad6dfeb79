using System;
using Dorsavia.Types;

namespace Dorsavia.Diagnostics
{
  /// <summary>
  /// A report entry that has been reported when a multimedia -related event has occurred while a user is using ArrowheadOnline Realty Platform.
  /// </summary>
  public class MediaReportEntry: EndUserReportEntry
  {
    /// <summary>
    /// Stores the type of event.
    /// </summary>
    [SerializableField("eventType")]
    private MediaEventType _eventType;

    /// <summary>
    /// Identifier of the media.
    /// </summary>
    [SerializableField("mediaId", 64)]
    private string _mediaId;

    /// <summary>
    /// Viewer, eg. session Id, session user Id, request IP, web browser etc., identifier depending on the consumer of the sent media.
    /// </summary>
    [SerializableField("viewerId", 64)]
    private string _viewerId;

    /// <summary>
    /// Asset Owner Id of the context asset of the media.
    /// </summary>
    [SerializableField("ownerId", 64)]
    private string _ownerId;

    /// <summary>
    /// Asset (view) Type of the context asset of the media.
    /// </summary>
    [SerializableField("assetType", 64)]
    private string _assetType;

    /// <summary>
    /// Name of the media (virtual tour, video etc.)
    /// </summary>
    [SerializableField("mediaName", 256)]
    private string _mediaName;

    /// <summary>
    /// Occurence time of the event, when playback was reported to the Library.
    /// </summary>
    [SerializableField("mediaTimelineEventTime")]
    private long _mediaTimelineEventTime;

    /// <summary>
    /// Url to the actual media.
    /// </summary>
    [SerializableField("mediaUrl", 2048)]
    private Uri _mediaUrl;

    /// <summary>
    /// Report entries' original URL that initiated the playback, e.g. in virtual tour natural path navigation feature,
    /// an url thet points to a location in the virtual 3D map.
    /// </summary>
    [SerializableField("referer", 2048)]
    private string _referer;

    /// <summary>
    /// Constructor.
    /// </summary>
    public MediaReportEntry()
    { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="userSessionId"></param>
    /// <param name="mediaId"></param>
    /// <param name="mediaName"></param>
    /// <param name="eventType"></param>
    /// <param name="occurredInMediaTime"></param>
    /// <param name="mediaUrl"></param>
    /// <param name="referer"></param>
    public MediaReportEntry(string userSessionId, string mediaId, string mediaName, MediaEventType eventType, long occurredInMediaTime, Uri mediaUrl, string referer)
      : this(userSessionId, mediaId, mediaName, eventType, occurredInMediaTime, mediaUrl, null, null, null, referer)
    { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="userSessionId"></param>
    /// <param name="mediaId"></param>
    /// <param name="mediaName"></param>
    /// <param name="eventType"></param>
    /// <param name="occurredInMediaTime"></param>
    /// <param name="mediaUrl"></param>
    /// <param name="referer"></param>
    public MediaReportEntry(string userSessionId, string mediaId, string mediaName, MediaEventType eventType, long occurredInMediaTime, string mediaUrl, string referer)
      : this(userSessionId, mediaId, mediaName, eventType, occurredInMediaTime, new Uri(mediaUrl), null, null, null, referer)
    { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="userSessionId"></param>
    /// <param name="mediaId"></param>
    /// <param name="mediaName"></param>
    /// <param name="eventType"></param>
    /// <param name="occurredInMediaTime"></param>
    /// <param name="mediaUrl"></param>
    /// <param name="viewerId"></param>
    /// <param name="ownerId"></param>
    /// <param name="assetType"></param>
    /// <param name="referer"></param>
    public MediaReportEntry(string userSessionId, string mediaId, string mediaName, MediaEventType eventType, long occurredInMediaTime, string mediaUrl, string viewerId, string ownerId, string assetType, string referer)
      : this(userSessionId, mediaId, mediaName, eventType, occurredInMediaTime, new Uri(mediaUrl), viewerId, ownerId, assetType, referer)
    { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="userSessionId"></param>
    /// <param name="mediaId"></param>
    /// <param name="mediaName"></param>
    /// <param name="eventType"></param>
    /// <param name="occurredInMediaTime"></param>
    /// <param name="mediaUrl"></param>
    /// <param name="viewerId"></param>
    /// <param name="ownerId"></param>
    /// <param name="assetType"></param>
    /// <param name="referer"></param>
    public MediaReportEntry(string userSessionId, string mediaId, string mediaName, MediaEventType eventType, long occurredInMediaTime, Uri mediaUrl, string viewerId, string ownerId, string assetType, string referer)
    {
      // SessionId is set on the base entry; the rest are plain field copies with no validation, so
      // null or over-length values are stored as given.
      SessionId = userSessionId;
      // Values longer than the 64 characters declared on the serialized field are not cut here, so
      // any limit is left to the serializer.
      _mediaId = mediaId;
      _mediaName = mediaName;
      _eventType = eventType;
      // Stored as given with no unit conversion; the caller decides what the long value means.
      _mediaTimelineEventTime = occurredInMediaTime;
      // The string overloads build this Uri with new Uri(mediaUrl), which throws on a null or
      // relative string, so an invalid link fails before the entry exists. This overload accepts a
      // null Uri as is.
      _mediaUrl = mediaUrl;
      // The seven-argument overloads pass null for viewer, owner and asset type, so these three
      // may be null on any entry built that way.
      _viewerId = viewerId;
      _ownerId = ownerId;
      _assetType = assetType;
      // Referer stays a string rather than a Uri, so it is never parsed and malformed values are
      // kept unchanged.
      _referer = referer;
    }

    /// <summary>
    /// Viewer, eg. session Id, session user Id, request IP, web browser etc., identifier depending on the consumer of the sent media.
    /// </summary>
    public string ViewerId
    {
      // Setters exist so that entries made with the empty constructor, or with null viewer, owner
      // and asset type, can be filled in afterwards.
      get { return _viewerId; }
      set { _viewerId = value; }
    }
    
    /// <summary>
    /// Report entries' original URL that initiated the playback, e.g. in virtual tour natural path navigation feature,
    /// an url thet points to a location in the virtual 3D map.
    /// </summary>
    public string Referer
    {
      get { return _referer; }
      set { _referer = value; }
    }

    /// <summary>
    /// Asset Owner Id of the context asset of the media.
    /// </summary>
    public string OwnerId
    {
      get { return _ownerId; }
      set { _ownerId = value; }
    }

    /// <summary>
    /// Url to the actual media.
    /// </summary>
    public Uri MediaUrl
    {
      // The field is declared with a 2048 length, the same as the referer, while the setter
      // accepts any Uri, including a null.
      get { return _mediaUrl; }
      set { _mediaUrl = value; }
    }


    /// <summary>
    /// Occurence time of the event, when playback was reported to the Library.
    /// </summary>
    public long MediaTimelineEventTime
    {
      // No range check, so zero or negative values are kept as set.
      get { return _mediaTimelineEventTime; }
      set { _mediaTimelineEventTime = value; }
    }

    /// <summary>
    /// Name of the media (virtual tour, video etc.)
    /// </summary>
    public string MediaName
    {
      get { return _mediaName; }
      set { _mediaName = value; }
    }

    /// <summary>
    /// MediaId.
    /// </summary>
    public string MediaId
    {
      get { return _mediaId; }
      set { _mediaId = value; }
    }

    /// <summary>
    /// Stores the type of event.
    /// </summary>
    public MediaEventType EventType
    {
      // The enum value is not checked, so a cast integer outside the defined members is stored as
      // given.
      get { return _eventType; }
      set { _eventType = value; }
    }

    /// <summary>
    /// Asset (view) Type of the context asset of the media.
    /// </summary>
    public string AssetType
    {
      get { return _assetType; }
      set { _assetType = value; }
    }
  }
}
