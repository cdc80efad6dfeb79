using Dorsavia.Types;

namespace Dorsavia.Diagnostics
{
  /// <summary>
  /// A report entry that has been reported when a context -user based event has occurred while a user is using ArrowheadOnline Realty Platform.
  /// </summary>
  public class ProfileReportEntry: EndUserReportEntry
  {
    /// <summary>
    /// Stores the type of event.
    /// </summary>
    [SerializableField("eventType")]
    private ProfileEventType _eventType;

    /// <summary>
    /// Profile Contact e-mail.
    /// </summary>
    [SerializableField("profileContactEmail", 128)]
    private string _profileEmail;

    /// <summary>
    /// Profile Short Name
    /// </summary>
    [SerializableField("profileShortName", 32)]
    private string _profileShortName;

    /// <summary>
    /// Updated User Information, can be two-lines or more.
    /// </summary>
    [SerializableField("updatedInformation", 2048)]
    private string _updatedInformation;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ProfileReportEntry()
    { }

    /// <summary>
    /// Updated User Information, can be two-lines or more.
    /// </summary>
    public string UpdatedInformation
    {
      // May hold several lines; the serialized field is declared with a 2048 length, though the
      // setter enforces no limit.
      get { return _updatedInformation; }
      set { _updatedInformation = value; }
    }

    /// <summary>
    /// Profile Short Name
    /// </summary>
    public string ProfileShortName
    {
      // The serialized field declares only 32 characters for this name, far fewer than the other
      // text fields, and the setter does not trim longer input.
      get { return _profileShortName; }
      set { _profileShortName = value; }
    }

    /// <summary>
    /// Profile Contact e-mail.
    /// </summary>
    public string ProfileEmail
    {
      // No format check is made on the address; any string, empty or null, is kept.
      get { return _profileEmail; }
      set { _profileEmail = value; }
    }

    /// <summary>
    /// Stores the type of event.
    /// </summary>
    public ProfileEventType EventType
    {
      // With only the empty constructor, this and every other property start at its default until
      // set, so the event type is the enum's zero value.
      get { return _eventType; }
      set { _eventType = value; }
    }
  }
}
