namespace Dorsavia.ObjectModel {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Dorsavia.Types;

    /// <summary>
    /// In order to meet the requirement for searches by generic fields of a person, the following set is considered a basic minimum generic set:
    /// * name
    /// ** given / first name / initials
    /// ** middle name
    /// ** last name / surname
    /// * organization name
    /// * title / position in the organization
    /// * display name / nick name / stage name
    /// * description
    /// * profile image url
    /// * creation / joined timestamp
    /// * gender
    /// * birthday
    /// * profile url
    /// * last login timestamp
    /// * general status message (user status message)
    /// * popularity / consumption count
    /// * friends
    /// * contact details (reused in Profile and Company)
    /// ** comments, placemarks / locations are stored as a list
    /// * email addresses
    /// ** primary email address
    /// * telephone (or other) numbers
    /// * email addresses (links)
    /// * addresses
    /// ** primary address
    /// * time zone?
    /// *
    /// </summary>
    [SerializableClass]
    public class Profile : DorsaviaObject, IDukeBindableObjectActor {

        /// <summary>
        /// These values are the expected contents of the gender field. All three fit within
        /// FieldLengthForGender (16 characters).
        /// </summary>
        public const string FieldValueConstantForMaleGender = "male";
        public const string FieldValueConstantForFemaleGender = "female";
        public const string FieldValueConstantForUnspecifiedGender = "unspecified";

        /// <summary>
        /// The tag of the database table where the information is stored
        /// </summary>
        public const string FieldNameForAccountId = "accountId";

        /// <summary>
        /// The first name of the person.
        /// </summary>
        public const string FieldNameForFirstName = "givenName";

        /// <summary>
        /// The maximum number of characters in a first name
        /// </summary>
        public const int FieldLengthForFirstName = 256;

        /// <summary>
        /// The middle name of the person.
        /// </summary>
        public const string FieldNameForMiddleName = "middleName";

        /// <summary>
        /// The maximum number of characters in a middle name
        /// </summary>
        public const int FieldLengthForMiddleName = 256;

        /// <summary>
        /// The last name of the person.
        /// </summary>
        public const string FieldNameForLastName = "familyName";

        /// <summary>
        /// The maximum number of characters in a last name
        /// </summary>
        public const int FieldLengthForLastName = 256;

        /// <summary>
        /// The role of the person in the organization.
        /// </summary>
        public const string FieldNameForRole = "role";

        /// <summary>
        /// The maximum number of characters in a role
        /// </summary>
        public const int FieldLengthForRole = 64;

        /// <summary>
        /// The name of the organization. Must be the name of an existing Company object.
        /// </summary>
        public const string FieldNameForOrganizationName = "organizationName";

        /// <summary>
        /// The maximum number of characters in an organization name
        /// </summary>
        public const int FieldLengthForOrganizationName = 128;

        /// <summary>
        /// Title.
        /// </summary>
        public const string FieldNameForTitle = "title";

        /// <summary>
        /// The maximum number of characters in a title
        /// </summary>
        public const int FieldLengthForTitle = 256;

        /// <summary>
        /// The display name, a preferred display name for the user. May be nick name, stage name, or simply initials.
        /// </summary>
        public const string FieldNameForDisplayName = "displayName";

        /// <summary>
        /// The maximum number of characters in a display name
        /// </summary>
        public const int FieldLengthForDisplayName = 128;

        /// <summary>
        /// Description for the person.
        /// </summary>
        public const string FieldNameForDescription = "description";

        /// <summary>
        /// The maximum number of characters in a description
        /// </summary>
        public const int FieldLengthForDescription = 4096;

        /// <summary>
        /// Whether the profile shown to everyone (by default, Friend of a Friend can also see the profile).
        /// </summary>
        public const string FieldNameForIsPublic = "isPublic";

        /// <summary>
        /// When did the profile / account join (i.e. get created).
        /// </summary>
        public const string FieldNameForJoined = "joined";

        /// <summary>
        /// The gender of the profile.
        /// </summary>
        public const string FieldNameForGender = "gender";

        /// <summary>
        /// The maximum number of characters in a gender
        /// </summary>
        public const int FieldLengthForGender = 16;

        /// <summary>
        /// Birthdate, at the moment of time the person ordinarily expected it.
        /// </summary>
        public const string FieldNameForBirthday = "birthday";

        /// <summary>
        /// An image of the person.
        /// </summary>
        public const string FieldNameForProfileImageUrl = "profileImageURL";

        /// <summary>
        /// The maximum number of characters in a page url
        /// </summary>
        public const int FieldLengthForProfileImageUrl = 2048;

        /// <summary>
        /// A short name for the object.
        /// </summary>
        public const string FieldNameForShortName = "shortName";

        /// <summary>
        /// The maximum number of characters in a short name
        /// </summary>
        public const int FieldLengthForShortName = 32;

        /// <summary>
        /// The timestamp of activation.
        /// </summary>
        public const string FieldNameForActivated = "activated";

        /// <summary>
        /// When was the user last logged in
        /// </summary>
        public const string FieldNameForLastLogin = "lastLogin";

        /// <summary>
        /// A message describing the user status.
        /// </summary>
        public const string FieldNameForUserStatusMessage = "userStatusMessage";

        /// <summary>
        /// The maximum number of characters in a user status message
        /// </summary>
        public const int FieldLengthForUserStatusMessage = 1024;

        /// <summary>
        /// The consumption count, how many times profile(s) have been visited.
        /// </summary>
        public const string FieldNameForConsumptionCount = "consumptionCount";

        /// <summary>
        /// The rating, the average of the points given by others: star rating (points 0..5) or thumbs up / thumbs down (1/0).
        /// </summary>
        public const string FieldNameForRating = "rating";

        /// <summary>
        /// The number of ratings given.
        /// </summary>
        public const string FieldNameForRatingCount = "ratingCount";

        /// <summary>
        /// The number of up votes, i.e. Thumbs up, Facebook like, "+1", like, sympathy, etc.
        /// </summary>
        public const string FieldNameForVoteCount = "voteCount";

        /// <summary>
        /// The number of down votes, i.e. dislike, thumbs down, etc.
        /// </summary>
        public const string FieldNameForAntiVoteCount = "antiVoteCount";

        /// <summary>
        /// Dependency type from this object to the target object.
        /// </summary>
        public const string FieldNameForDependencyType = "dependencyType";

        /// <summary>
        /// Dependency direction from this object to the target object.
        /// </summary>
        public const string FieldNameForDependencyDirection = "dependencyDirection";

        /// <summary>
        /// The dependency state.
        /// </summary>
        public const string FieldNameForDependencyState = "dependencyState";

        /// <summary>
        /// The dependency description.
        /// </summary>
        public const string FieldNameForDependencyDescription = "dependencyDescription";

        /// <summary>
        /// Maximum length for FieldNameForDependencyDescription
        /// </summary>
        public const int FieldLengthForDependencyDescription = 4096;

        /// <summary>
        /// Preferred locale to be used e.g. to show customized localized UI
        /// </summary>
        public const string FieldNameForPreferredLocale = "preferredLocale";

        /// <summary>
        /// Maximum length for FieldNameForPreferredLocale
        /// </summary>
        public const int FieldLengthForPreferredLocale = 10;

        /// <summary>
        /// Serializable account field name
        /// </summary>
        public const string FieldNameForAccount = "account";

        /// <summary>
        /// The set of friends.
        /// </summary>
        public const string FieldNameForFriends = "friends";

        /// <summary>
        /// Serializable profile set field name
        /// </summary>
        public const string FieldNameForGroups = "groups";

        /// <summary>
        /// Contact Details elements.
        /// </summary>
        public const string FieldNameForContactDetails = "contactDetails";

        /// <summary>
        /// Comments which have been left by others.
        /// </summary>
        public const string FieldNameForComments = "comments";

        /// <summary>
        /// Genres like violent movies or documentaries
        /// </summary>
        public const string FieldNameForGenres = "genres";

        /// <summary>
        /// Placemarks consisting of a locations with human-readable names (Work, Home or Favorite Restaurants). NOTE: in the rdf model, a placemark reference the geo:SpatialObject and rdfs:Geometry entities.
        /// </summary>
        public const string FieldNameForPlacemarks = "placemarks";

        /// <summary>
        /// Companies
        /// </summary>
        public const string FieldNameForCompanies = "companies";

        /// <summary>
        /// This field carries no SerializableField attribute. The profile ID is reachable through
        /// ProfileId, Id and BindableObjectActorId, and all three read and write this one field.
        /// </summary>
        private Guid? _profileId;

        /// <summary>
        /// The account ID is stored separately from the Account reference. Setting one does not
        /// update the other.
        /// </summary>
        [SerializableField(FieldNameForAccountId)]
        private Guid? _accountId;

        /// <summary>
        /// The second attribute argument is the maximum length declared by the matching FieldLength
        /// constant. The other string fields follow the same pattern.
        /// </summary>
        [SerializableField(FieldNameForFirstName, FieldLengthForFirstName)]
        private string _firstName;

        [SerializableField(FieldNameForMiddleName, FieldLengthForMiddleName)]
        private string _middleName;

        [SerializableField(FieldNameForLastName, FieldLengthForLastName)]
        private string _lastName;

        [SerializableField(FieldNameForRole, FieldLengthForRole)]
        private string _role;

        [SerializableField(FieldNameForOrganizationName, FieldLengthForOrganizationName)]
        private string _organizationName;

        [SerializableField(FieldNameForTitle, FieldLengthForTitle)]
        private string _title;

        [SerializableField(FieldNameForDisplayName, FieldLengthForDisplayName)]
        private string _displayName;

        [SerializableField(FieldNameForDescription, FieldLengthForDescription)]
        private string _description;

        /// <summary>
        /// Nullable, so "not set" is kept distinct from false.
        /// </summary>
        [SerializableField(FieldNameForIsPublic)]
        private bool? _isPublic;

        [SerializableField(FieldNameForJoined)]
        private DateTime? _joined;

        [SerializableField(FieldNameForGender, FieldLengthForGender)]
        private string _gender;

        [SerializableField(FieldNameForBirthday)]
        private DateTime? _birthday;

        /// <summary>
        /// Stored as a Uri, but its length is still limited by FieldLengthForProfileImageUrl
        /// (2048).
        /// </summary>
        [SerializableField(FieldNameForProfileImageUrl, FieldLengthForProfileImageUrl)]
        private Uri _profileImageUrl;

        [SerializableField(FieldNameForShortName, FieldLengthForShortName)]
        private string _shortName;

        [SerializableField(FieldNameForConsumptionCount)]
        private long? _consumptionCount;

        /// <summary>
        /// Holds the running average maintained by Rate. It must stay consistent with RatingCount,
        /// or later averages will be weighted wrongly.
        /// </summary>
        [SerializableField(FieldNameForRating)]
        private double? _rating;

        /// <summary>
        /// Number of ratings behind Rating. Rate treats null as 0.
        /// </summary>
        [SerializableField(FieldNameForRatingCount)]
        private long? _ratingCount;

        /// <summary>
        /// Incremented by Vote. Nothing shown here changes AntiVoteCount.
        /// </summary>
        [SerializableField(FieldNameForVoteCount)]
        private long? _voteCount;

        [SerializableField(FieldNameForAntiVoteCount)]
        private long? _antiVoteCount;

        [SerializableField(FieldNameForActivated)]
        private DateTime? _activated;

        [SerializableField(FieldNameForLastLogin)]
        private DateTime? _lastLogin;

        [SerializableField(FieldNameForUserStatusMessage, FieldLengthForUserStatusMessage)]
        private string _userStatusMessage;

        /// <summary>
        /// Locale strings are limited to 10 characters by FieldLengthForPreferredLocale.
        /// </summary>
        [SerializableField(FieldNameForPreferredLocale, FieldLengthForPreferredLocale)]
        private string _preferredLocale;

        /// <summary>
        /// Kept as a plain int, unlike direction and state, which use enum types.
        /// </summary>
        [SerializableField(FieldNameForDependencyType)]
        private int? _dependencyType;

        [SerializableField(FieldNameForDependencyDirection)]
        private DukeBindableObjectDependencyDirection? _dependencyDirection;

        [SerializableField(FieldNameForDependencyState)]
        private DukeBindableObjectDependencyState? _dependencyState;

        [SerializableField(FieldNameForDependencyDescription, FieldLengthForDependencyDescription)]
        private string _dependencyDescription;

        /// <summary>
        /// Creates a new Profile object with a generated profile ID.
        /// </summary>
        public Profile() : this(Guid.NewGuid()) {
        }

        /// <summary>
        /// Serialization helper for the profile reference
        /// </summary>
        [SerializableField(FieldNameForAccount, SerializableFieldRelation.ManyToOne)]
        private readonly IList<Account> _account = new List<Account>(1);

        /// <summary>
        /// Serialization helper for the friends list
        /// </summary>
        [SerializableField(FieldNameForFriends, SerializableFieldRelation.ManyToMany)]
        private readonly IList<Profile> _friends = new List<Profile>();

        /// <summary>
        /// Serialization helper for the group list
        /// </summary>
        [SerializableField(FieldNameForGroups, SerializableFieldRelation.ManyToMany)]
        private readonly IList<ProfileSet> _groups = new List<ProfileSet>(1);

        /// <summary>
        /// Serialization helper for the contact details list
        /// </summary>
        [SerializableField(FieldNameForContactDetails, SerializableFieldRelation.OneToMany)]
        private readonly IList<ContactDetails> _contactDetails = new List<ContactDetails>(1);

        /// <summary>
        /// Serialization helper for the comment list
        /// </summary>
        [SerializableField(FieldNameForComments, SerializableFieldRelation.OneToMany)]
        private readonly IList<Comment<Profile>> _comments = new List<Comment<Profile>>(1);

        /// <summary>
        /// Serialization helper for the genre list
        /// </summary>
        [SerializableField(FieldNameForGenres, SerializableFieldRelation.ManyToMany)]
        private readonly IList<Genre> _genres = new List<Genre>(0);

        /// <summary>
        /// Serialization helper for the placemark list
        /// </summary>
        [SerializableField(FieldNameForPlacemarks, SerializableFieldRelation.ManyToMany)]
        private readonly IList<Placemark<Profile>> _placemarks = new List<Placemark<Profile>>(1);

        /// <summary>
        /// Serialization helper for the company list
        /// </summary>
        [SerializableField(FieldNameForCompanies, -1, SerializableFieldRelation.ManyToMany)]
        private readonly IList<Company> _companies = new List<Company>();

        /// <summary>
        /// Creates a new Profile object
        /// </summary>
        /// <param name="profileId"> profile ID </param>
        public Profile(Guid? profileId) {
            // A null ID is accepted here. The parameterless constructor always supplies a freshly
            // generated Guid instead.
            this._profileId = profileId;
        }

        /// <summary>
        /// Gets or sets the profile ID
        /// </summary>
        public Guid? ProfileId { get { return this._profileId; } set { this._profileId = value; } }

        /// <summary>
        /// Gets or sets the account ID
        /// </summary>
        public Guid? AccountId { get { return this._accountId; } set { this._accountId = value; } }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        public string FirstName { get { return this._firstName; } set { this._firstName = value; } }

        /// <summary>
        /// Gets or sets the given name.
        /// </summary>
        public string GivenName { get { return this.FirstName; } set { this.FirstName = value; } }

        /// <summary>
        /// Gets or sets the middle name.
        /// </summary>
        public string MiddleName { get { return this._middleName; } set { this._middleName = value; } }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        public string LastName { get { return this._lastName; } set { this._lastName = value; } }

        /// <summary>
        /// Gets or sets the surname.
        /// </summary>
        public string FamilyName { get { return this.LastName; } set { this.LastName = value; } }

        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        public string Role { get { return this._role; } set { this._role = value; } }

        /// <summary>
        /// Gets or sets the organization name.
        /// </summary>
        public string OrganizationName { get { return this._organizationName; } set { this._organizationName = value; } }

        /// <summary>
        /// Gets or sets the titlee.
        /// </summary>
        public string Title { get { return this._title; } set { this._title = value; } }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get { return this._displayName; } set { this._displayName = value; } }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get { return this._description; } set { this._description = value; } }

        /// <summary>
        /// Gets or sets the flag indicating the profile state as publicly visible.
        /// </summary>
        public bool? IsPublic { get { return this._isPublic; } set { this._isPublic = value; } }

        /// <summary>
        /// Gets or sets the join date.
        /// </summary>
        public DateTime? Joined { get { return this._joined; } set { this._joined = value; } }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        public string Gender { get { return this._gender; } set { this._gender = value; } }

        /// <summary>
        /// Gets or sets the birthday.
        /// </summary>
        public DateTime? Birthday { get { return this._birthday; } set { this._birthday = value; } }

        /// <summary>
        /// Gets or sets the page image URL.
        /// </summary>
        public Uri ProfileImageUrl { get { return this._profileImageUrl; } set { this._profileImageUrl = value; } }

        /// <summary>
        /// Gets or sets the short name.
        /// </summary>
        public string ShortName { get { return this._shortName; } set { this._shortName = value; } }

        /// <summary>
        /// Gets or sets the consumption count.
        /// </summary>
        public long? ConsumptionCount { get { return this._consumptionCount; } set { this._consumptionCount = value; } }

        /// <summary>
        /// Gets or sets the rating.
        /// </summary>
        public double? Rating { get { return this._rating; } set { this._rating = value; } }

        /// <summary>
        /// Gets or sets the rating count.
        /// </summary>
        public long? RatingCount { get { return this._ratingCount; } set { this._ratingCount = value; } }

        /// <summary>
        /// Gets or sets the vote count.
        /// </summary>
        public long? VoteCount { get { return this._voteCount; } set { this._voteCount = value; } }

        /// <summary>
        /// Gets or sets the anti-vote count.
        /// </summary>
        public long? AntiVoteCount { get { return this._antiVoteCount; } set { this._antiVoteCount = value; } }

        /// <summary>
        /// Gets or sets the activation time.
        /// </summary>
        public DateTime? Activated { get { return this._activated; } set { this._activated = value; } }

        /// <summary>
        /// Gets or sets the last log in time.
        /// </summary>
        public DateTime? LastLogin { get { return this._lastLogin; } set { this._lastLogin = value; } }

        /// <summary>
        /// Gets or sets the user's status message.
        /// </summary>
        public string UserStatusMessage { get { return this._userStatusMessage; } set { this._userStatusMessage = value; } }

        /// <summary>
        /// Gets or sets the preferred locale.
        /// </summary>
        public string PreferredLocale { get { return this._preferredLocale; } set { this._preferredLocale = value; } }

        /// <summary>
        /// Gets or sets the type of the dependency to the target object.
        /// </summary>
        public int? DependencyType { get { return this._dependencyType; } set { this._dependencyType = value; } }

        /// <summary>
        /// Gets or sets the dependency direction from this object to the target object.
        /// </summary>
        public DukeBindableObjectDependencyDirection? DependencyDirection { get { return this._dependencyDirection; } set { this._dependencyDirection = value; } }

        /// <summary>
        /// Gets or sets the dependency state to the target object.
        /// </summary>
        public DukeBindableObjectDependencyState? DependencyState { get { return this._dependencyState; } set { this._dependencyState = value; } }

        /// <summary>
        /// Gets or sets the dependency description to the target object.
        /// </summary>
        public string DependencyDescription { get { return this._dependencyDescription; } set { this._dependencyDescription = value; } }

        /// <summary>
        /// Gets or sets the user logon account.
        /// </summary>
        public Account Account {
            // The backing list holds at most one account, because the setter clears it before
            // adding. Index 0 is therefore the only account.
            get {
                Account result = null;
                if (this._account.Count > 0) {
                    result = this._account[0];
                }

                return result;
            }
            set {
                // Clearing first makes assignment a replacement rather than an append. Assigning
                // null leaves the profile with no account.
                this._account.Clear();
                if (value != null) {
                    this._account.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets the friends list.
        /// </summary>
        public IList<Profile> Friends { get { return this._friends; } }

        /// <summary>
        /// Gets the profile's group memberships.
        /// </summary>
        public IList<ProfileSet> Groups { get { return this._groups; } }

        /// <summary>
        /// Gets the contact details list.
        /// </summary>
        public IList<ContactDetails> ContactDetails { get { return this._contactDetails; } }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        public IList<Comment<Profile>> Comments { get { return this._comments; } }

        /// <summary>
        /// Gets the genres.
        /// </summary>
        public IList<Genre> Genres { get { return this._genres; } }

        /// <summary>
        /// Gets the placemarks.
        /// </summary>
        public IList<Placemark<Profile>> Placemarks { get { return this._placemarks; } }

        /// <summary>
        /// Gets the companies.
        /// </summary>
        public IList<Company> Companies { get { return this._companies; } }

        /// <summary>
        /// Gets or sets the profile ID.
        /// </summary>
        public override Guid? Id { get { return this._profileId; } set { this._profileId = value; } }

        /// <summary>
        /// Returns the first profile group, or null if no groups have been defined.
        /// </summary>
        public ProfileSet FirstGroup {
            // The list field is readonly and initialised at construction. In practice only the
            // Count test decides between the first group and null.
            get {
                ProfileSet result = null;
                if ((this._groups != null) && (this._groups.Count > 0)) {
                    result = this._groups[0];
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the first company, or null if no companies have been defined.
        /// </summary>
        public Company FirstCompany {
            // Unlike the Company property, this never throws when several companies are present.
            // It simply returns the first.
            get {
                Company result = null;
                if ((this._companies != null) && (this._companies.Count > 0)) {
                    result = this._companies[0];
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the primary account password crypto string.
        /// </summary>
        public string PrimaryPassword {
            // All Account-forwarding properties below throw InvalidOperationException when no
            // account is attached, for both get and set. Attach an Account before using them.
            get {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not get password");
                }
                return this.Account.PrimaryPassword;
            }
            set {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not set password");
                }
                this.Account.PrimaryPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary account password plain string.
        /// </summary>
        public string PrimaryPasswordPlain {
            get {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not get password");
                }
                return this.Account.PrimaryPasswordPlain;
            }
            set {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not set password");
                }
                this.Account.PrimaryPasswordPlain = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary principal for the account.
        /// </summary>
        public string PrimaryPrincipal {
            get {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not get PrimaryPrincipal");
                }
                return this.Account.PrimaryPrincipal;
            }
            set {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not set PrimaryPrincipal");
                }
                this.Account.PrimaryPrincipal = value;
            }
        }

        /// <summary>
        /// Forwards to the attached Account. It throws InvalidOperationException on get or set when
        /// Account is null.
        /// </summary>
        public string PrimaryEmail {
            get {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not get PrimaryEmail");
                }
                return this.Account.PrimaryEmail;
            }
            set {
                if (this.Account == null) {
                    throw new InvalidOperationException("No Account is currently associated with the profile, can not set PrimaryEmail");
                }
                this.Account.PrimaryEmail = value;
            }
        }

        /// <summary>
        /// Returns the first list of email adresses in the first ContactDetails object if it exists. If ConctactDetails object exists but mail address list is null, returns null.
        /// </summary>
        public IList<EmailAddress> Emails { get { return this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false)?.Emails; } }

        /// <summary>
        /// Returns the first email address in the first email address list of the first ContactDetails object if it exists. If ConctactDetails object exists but mail address list is empty, returns null.
        /// </summary>
        public string EmailAddress {
            get {
                // Passing false means reading never creates a ContactDetails record. It still
                // throws InvalidOperationException when more than one record exists.
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                string result = null;

                if (contactDetails != null) {
                    result = contactDetails.EmailAddress;
                }

                return result;
            }

            set {
                // Passing true means writing creates and attaches the first ContactDetails record
                // if none exists. It throws when more than one exists.
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.EmailAddress = value;
            }
        }

        /// <summary>
        /// Returns the first list of phone numbers in the first ContactDetails object if it exisits. If ContactDetails object does not exist or the phone number list is null, returns null.
        /// </summary>
        public IList<TelephoneNumber> PhoneNumbers { get { return this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false)?.PhoneNumbers; } }

        /// <summary>
        /// Returns the first list of links in the first ContactDetails object if it exists. If ContactDetails object exists but the list is null, return null.
        /// </summary>
        public IList<Link> Urls { get { return this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false)?.Urls; } }

        /// <summary>
        /// Returns the list of postal addresses in the first ContactDetails object. If ContactDetails object does not exists or the postla address list is null, returns null.
        /// </summary>
        public IList<PostalAddress> PostalAddresses { get { return this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false)?.PostalAddresses; } }

        /// <summary>
        /// Returns the street address from the first ContactDetails object. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string StreetAddress {
            get {
                // Returns null when there is no ContactDetails record. Throws when there are two
                // or more.
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.StreetAddress;
            }
            set {
                // Setting a value, even null, creates an empty ContactDetails record if the
                // profile had none.
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.StreetAddress = value;
            }
        }

        /// <summary>
        /// Returns the second street address from the first ContactDetails object. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string StreetAddress2 {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.StreetAddress2;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.StreetAddress2 = value;
            }
        }

        /// <summary>
        /// Returns the state from the first ContactDetails object if it exists. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string State {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.State;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.State = value;
            }
        }

        /// <summary>
        /// Returns the postal code from the first ContactDetails object if it exists. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string PostalCode {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.PostalCode;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.PostalCode = value;
            }
        }

        /// <summary>
        /// Returns the country name from the first ContactDetails object if exists. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string CountryName {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.CountryName;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.CountryName = value;
            }
        }

        /// <summary>
        /// Returns the country code for the currenty selected country from the first ContactDetails object if exists. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string CountryCode {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.CountryCode;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.CountryCode = value;
            }
        }

        /// <summary>
        /// Returns the country code from the first ContactDetails object if it exists. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string Country {
            // Country and CountryCode read and write the same underlying CountryCode value.
            // Setting either one changes what both return.
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.CountryCode;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.CountryCode = value;
            }
        }

        /// <summary>
        /// Returns the city from the first ContactDetails object if it exitst. If ContactDetails object does not exists, returns null.
        /// </summary>
        public string City {
            get {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(false);
                if (contactDetails == null) {
                    return null;
                }
                return contactDetails.City;
            }
            set {
                ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
                contactDetails.City = value;
            }
        }

        /// <summary>
        /// Gets or sets the company the profile is part of. Note that only a single company is only returned even if multiple companies have been specified.
        /// </summary>
        public Company Company {
            // This goes through the single-company helper, so the getter throws
            // InvalidOperationException when two or more companies are listed. It returns null
            // when there are none.
            get {
                Company result = this.GetSingleCompanyObjectForContactDetailQuickAccess(false);

                return result;
            }
            set {
                // The setter replaces every existing company with the given one. Null leaves the
                // list empty.
                this._companies.Clear();
                if (value != null) {
                    this._companies.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets ProfileId.
        /// </summary>
        public Guid? BindableObjectActorId { get { return this.ProfileId; } set { this.ProfileId = value; } }

        /// <summary>
        /// Rates the profile.
        /// </summary>
        /// <param name="rating"> rating value </param>
        public void Rate(double rating) {
            // Incremental mean: new average = old average * n / (n + 1) + score / (n + 1). For
            // example, average 4 over 3 ratings plus a score of 2 gives 3 + 0.5 = 3.5 over 4
            // ratings. The score is not range-checked.
            double score = rating;
            // A missing average and count both start from 0, so the first rating becomes the
            // average unchanged.
            double averageRating = this.Rating ?? 0;
            long count = this.RatingCount ?? 0;
            // Dividing each term by count + 1 separately yields the same value as (average * count
            // + score) / (count + 1).
            averageRating = (averageRating * count) / (count + 1) + (score / (count + 1));
            count = count + 1;
            this.Rating = averageRating;
            this.RatingCount = count;
        }

        /// <summary>
        /// Votes the profile.
        /// </summary>
        public void Vote() {
            // A null vote count is treated as 0, so the first vote sets it to 1.
            long count = this.VoteCount ?? 0;
            count = count + 1;
            this.VoteCount = count;
        }

        /// <summary>
        /// Resolves the display name for the profile. Priorities: DisplayName if defined, else a concatenation of LastName and FirstName if anyone of them is defined. If none of the above then ShortName is returned.
        /// </summary>
        public string ResolveDisplayName() {
            // The order of precedence is DisplayName, then "LastName FirstName", then ShortName.
            // The result is null when all of them are null or empty.
            string result = null;

            result = this.DisplayName;
            // An empty DisplayName is treated the same as a missing one and falls through to the
            // name parts.
            if (String.IsNullOrEmpty(result)) {
                string tmpFirst = this.FirstName;
                string tmpLast = this.LastName;
                if (String.IsNullOrEmpty(tmpFirst) == false || String.IsNullOrEmpty(tmpLast) == false) {
                    StringBuilder sb = new StringBuilder();
                    // Last name comes first. For example, LastName "L" and FirstName "F" give "L
                    // F". A single space is added only when both parts are present.
                    if (String.IsNullOrEmpty(tmpLast) == false) {
                        sb.Append(tmpLast);
                    }
                    if (String.IsNullOrEmpty(tmpFirst) == false) {
                        if (sb.Length > 0) {
                            sb.Append(' ');
                        }
                        sb.Append(tmpFirst);
                    }
                    result = sb.ToString();
                }
            }
            // Reached both when no name parts exist and when the earlier steps produced an empty
            // string.
            if (String.IsNullOrEmpty(result)) {
                result = this.ShortName;
            }

            return result;
        }

        /// <summary>
        /// Counts the friends having the given dependency state.
        /// </summary>
        /// <param name="requiredState"> required dependency state </param>
        /// <returns> returns count of the profiles having the given dependency type </returns>
        public int CountFriendsByDependencyState(DukeBindableObjectDependencyState requiredState) {
            // -1 marks a missing friends list, distinct from 0, which means no friend matched.
            int count = -1; //invalid
            IList<Profile> friends = this.Friends;
            if (friends != null) {
                // Null entries in the friends list are skipped rather than causing an exception.
                count = (from friend in friends where friend != null && friend.DependencyState == requiredState select friend).Count();
            }
            return count;
        }

        /// <summary>
        /// Gets the referenced friend profile by comparing ids.
        /// </summary>
        /// <param name="friendId"> profile to be found </param>
        /// <returns> resolved friend profile, null if not found </returns>
        public Profile GetFriendProfile(Guid friendId) {
            Profile result = null;
            if (this._friends != null) {
                // A probe profile carrying only the requested ID is compared against the friends
                // list. The match therefore depends on how equality is defined for these objects.
                // The stored instance is returned, not the probe.
                Profile searchedProfile = new Profile(friendId);
                int index = this._friends.IndexOf(searchedProfile);
                if (index >= 0) {
                    result = this._friends[index];
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether the given friend has been included as a friend. This only checks the immediate friends, no Friend of a Friends.
        /// </summary>
        /// <param name="friendProfile"> the profile to be searched </param>
        /// <returns> true, if friend was found. False, otherwise. </returns>
        public bool ContainsFriendProfile(Profile friendProfile) {
            bool result = false;
            if (this._friends != null && friendProfile != null) {
                // Uses the list's equality comparison, the same way GetFriendProfile does. A null
                // argument returns false.
                int index = this._friends.IndexOf(friendProfile);
                if (index >= 0) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the profile set membership by comparing ids.
        /// </summary>
        /// <param name="profileSetId"> profile set to be found </param>
        /// <returns> resolved group, null if not found </returns>
        public ProfileSet GetGroup(Guid profileSetId) {
            ProfileSet result = null;
            if (this._groups != null && this._groups.Count > 0) {
                // A probe group carrying only the ID is used for the lookup. The group instance
                // returned is the one held in the list.
                ProfileSet searchProfileSet = new ProfileSet(profileSetId);
                int index = this._groups.IndexOf(searchProfileSet);
                if (index != -1) {
                    result = this._groups[index];
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the group by short name.
        /// </summary>
        /// <param name="profileSetShortName"> group to be found by short name comparison </param>
        /// <returns> group found or null </returns>
        public ProfileSet GetGroup(String profileSetShortName) {
            ProfileSet result = null;
            if ((this._groups != null) && (this._groups.Count > 0) && (profileSetShortName != null)) {
                // Every group in the list must have a non-null ShortName, because Equals is called
                // on it. The comparison is ordinal and case-sensitive. A null argument returns
                // null.
                result = this._groups.FirstOrDefault(t => t.ShortName.Equals(profileSetShortName));
            }

            return result;
        }

        /// <summary>
        /// Checks whether the profile is member of the group.
        /// </summary>
        /// <param name="profileSetId"> profile set to be found </param>
        /// <returns> true, if the profile is a member of the group. False otherwise. </returns>
        public bool BelongsToGroup(Guid profileSetId) {
            bool result = false;
            if (this._groups != null && this._groups.Count > 0) {
                // Same probe-by-ID comparison as GetGroup(Guid). An empty group list returns
                // false.
                ProfileSet searchProfileSet = new ProfileSet(profileSetId);
                result = this._groups.Contains(searchProfileSet);
            }

            return result;
        }

        /// <summary>
        /// Checks whether the profile is member of the profile set.
        /// </summary>
        /// <param name="profileSetShortName"> short name of the group to be searched </param>
        /// <returns> true, if the profile is a member of the group. False otherwise. </returns>
        public bool BelongsToGroup(String profileSetShortName) {
            bool result = false;
            if ((this._groups != null) && (this._groups.Count > 0) && (profileSetShortName != null)) {
                // Same ordinal, case-sensitive ShortName rule as GetGroup(string). Every group
                // needs a non-null ShortName.
                result = this._groups.Any(t => t.ShortName.Equals(profileSetShortName));
            }

            return result;
        }

        /// <summary>
        /// Helper method for adding referenced companies.
        /// </summary>
        public void AddCompany(Company company) {
            // Neither null nor duplicate companies are rejected. Once a second company is added,
            // the Company getter throws InvalidOperationException.
            this._companies.Add(company);
        }

        /// <summary>
        /// Adds an email address to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddEmailAddress(EmailAddress emailAddress) {
            // Creates the first ContactDetails record if none exists. Throws if there are two or
            // more. The same applies to every Add method below.
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddEmailAddress(emailAddress);
        }

        /// <summary>
        /// Adds an email address to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddEmailAddress(string emailAddress) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddEmailAddress(emailAddress);
        }

        /// <summary>
        /// Adds a telephone number to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddTelephoneNumber(TelephoneNumber telephoneNumber) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddTelephoneNumber(telephoneNumber);
        }

        /// <summary>
        /// Adds a telephone number to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddTelephoneNumber(string telephoneNumber) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddTelephoneNumber(telephoneNumber);
        }

        /// <summary>
        /// Adds a link object to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddLink(Link link) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddLink(link);
        }

        /// <summary>
        /// Adds a link to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddLink(Uri link) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddLink(link);
        }

        /// <summary>
        /// Adds a postal address to the contact information in the first ContactDetails object.
        /// </summary>
        public void AddPostalAddress(PostalAddress postalAddress) {
            ContactDetails contactDetails = this.GetSingleContactDetailsObjectForContactDetailQuickAccess(true);
            contactDetails.AddPostalAddress(postalAddress);
        }

        /// <summary>
        /// Gets the single ContactDetails object for quick access methods that allow setting profile specific contact details data (such as emails, telephone numbers and links).
        /// </summary>
        /// <param name="createIfNotExisting"> If true, will create a new ContactDetails object if no ContactDetails objects are found </param>
        /// <returns> ContactDetails object or null </returns>
        /// <exception cref="InvalidOperationException"> if more than one ContactDetails objects are present </exception>
        private ContactDetails GetSingleContactDetailsObjectForContactDetailQuickAccess(bool createIfNotExisting) {
            // The quick-access helpers work only with zero or one ContactDetails record. With two
            // or more, callers must use the ContactDetails list directly.
            ContactDetails result = null;

            switch (this._contactDetails.Count) {
                case 1:
                    result = this._contactDetails[0];
                    break;
                case 0:
                    // With createIfNotExisting false and no records, the method returns null, and
                    // getters pass that on as null values.
                    if (createIfNotExisting) {
                        result = new ContactDetails();
                        // The new record is tied to this profile's ID and parent before it enters
                        // the list. It takes whatever ProfileId holds at this moment, including
                        // null.
                        result.ProfileId = this.ProfileId;
                        result.Parent = this;
                        this._contactDetails.Add(result);
                    }
                    break;
                default:
                    // Thrown for any count above one, for both reads and writes. This keeps writes
                    // from landing in an arbitrary one of several records.
                    throw new InvalidOperationException("Methods provided for quick access to contact details (email addresses, telephone numbers and links) can be used only when there is a single ContactDetails object. Please access the specific contact details via ContactDetails object.");
            }

            return result;
        }

        /// <summary>
        /// Gets the single Company object for quick access methods that allow setting profile specific company data (such as name and address).
        /// </summary>
        /// <param name="createIfNotExisting"> If true, will create a new Company object if no Company objects are found </param>
        /// <returns> Company object or null </returns>
        /// <exception cref="InvalidOperationException"> if more than one Company objects are present </exception>
        private Company GetSingleCompanyObjectForContactDetailQuickAccess(bool createIfNotExisting) {
            // Same zero-or-one rule as the contact-details helper, applied to the companies list.
            Company result = null;

            switch (this._companies.Count) {
                case 1:
                    result = this._companies[0];
                    break;
                case 0:
                    if (createIfNotExisting) {
                        // A created company gets only its Parent set, not the profile ID. The only
                        // caller shown passes false, so no company is created from this class.
                        result = new Company();
                        result.Parent = this;
                        this._companies.Add(result);
                    }
                    break;
                default:
                    throw new InvalidOperationException("Methods provided for quick access to company can be used only when there is a single Company object. Please access the specific company via Company object.");
            }

            return result;
        }
    }
}
