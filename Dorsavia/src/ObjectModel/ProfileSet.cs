namespace Dorsavia.ObjectModel {
    using System;
    using System.Collections.Generic;

    using Dorsavia.Types;

    /// <summary>
    /// A collection of profiles, e.g. members of a workgroup.
    /// </summary>
    [SerializableClass]
    public class ProfileSet : DorsaviaObject {
        /// <summary>
        /// Display name. A name intended to be displayed.
        /// </summary>
        public const string FieldNameForDisplayName = "displayName";

        /// <summary>
        /// The maximum number of characters in a display name
        /// </summary>
        public const int FieldLengthForDisplayName = 128;

        /// <summary>
        /// Description.
        /// </summary>
        public const string FieldNameForDescription = "description";

        /// <summary>
        /// The maximum number of characters in a description
        /// </summary>
        public const int FieldLengthForDescription = 2048;

        /// <summary>
        /// A profile set image URL.
        /// </summary>
        public const string FieldNameForProfileSetImageUrl = "profileSetImageURL";

        /// <summary>
        /// The maximum number of characters in a page url
        /// </summary>
        public const int FieldLengthForProfileSetImageUrl = 2048;

        /// <summary>
        /// A short name for the object.
        /// </summary>
        public const string FieldNameForShortName = "shortName";

        /// <summary>
        /// The maximum number of characters in a short name
        /// </summary>
        public const int FieldLengthForShortName = 32;

        /// <summary>
        /// Dependency information to the group
        /// </summary>
        public const string FieldNameForGroupDependencyType = "groupDependencyType";

        /// <summary>
        /// Dependency information to the group
        /// </summary>
        public const string FieldNameForGroupDependencyState = "groupDependencyState";

        /// <summary>
        /// Dependency information to the group
        /// </summary>
        public const string FieldNameForGroupDependencyDescription = "groupDependencyDescription";

        /// <summary>
        /// Object Read Permission Meta Groups
        /// </summary>
        public const string FieldNameForObjectReadPermissionMetaGroups = "objectReadPermissionMetaGroups";

        /// <summary>
        /// The named members of this set.
        /// </summary>
        public const string FieldNameForMembers = "members";

        /// <summary>
        /// This field carries no SerializableField attribute. ProfileSetId and Id both read and
        /// write it.
        /// </summary>
        private Guid? _profileSetId;

        [SerializableField(FieldNameForDisplayName, FieldLengthForDisplayName)]
        private string _displayName;

        [SerializableField(FieldNameForDescription, FieldLengthForDescription)]
        private string _description;

        [SerializableField(FieldNameForProfileSetImageUrl, FieldLengthForProfileSetImageUrl)]
        private Uri _profileSetImageUrl;

        [SerializableField(FieldNameForShortName, FieldLengthForShortName)]
        private string _shortName;

        /// <summary>
        /// Stored as a non-nullable int, so an unset value reads as 0. This differs from
        /// Profile.DependencyType, which is nullable.
        /// </summary>
        [SerializableField(FieldNameForGroupDependencyType)]
        private int _groupDependencyType; 

        /// <summary>
        /// Non-nullable as well, so an unset state is indistinguishable from 0.
        /// </summary>
        [SerializableField(FieldNameForGroupDependencyState)]
        private int _groupDependencyState;

        /// <summary>
        /// No length argument is given, unlike DisplayName and Description, which declare maximum
        /// lengths.
        /// </summary>
        [SerializableField(FieldNameForGroupDependencyDescription)]
        private string _groupDependencyDescription;

        /// <summary>
        /// A non-nullable int, so 0 is the value when unset.
        /// </summary>
        [SerializableField(FieldNameForObjectReadPermissionMetaGroups)]
        private int _objectReadPermissionMetaGroups;

        /// <summary>
        /// Creates a new ProfileSet object with a generated profile set ID.
        /// </summary>
        public ProfileSet() : this(Guid.NewGuid()) {
        }

        /// <summary>
        /// ID to be used when setting object permission 'Everyone'
        /// </summary>
        private readonly Guid _everyone = new Guid("03768580-f03b-43b3-b442-f1b6dc4c3409");

        /// <summary>
        /// ID to be used when setting object permission 'Registered Users'
        /// </summary>
        private readonly Guid _registeredUsers = new Guid("2cf0cff3-128c-4b84-af4d-70b3b898b44d");

        /// <summary>
        /// ID to be used when setting object permission 'Friends'
        /// </summary>
        private readonly Guid _friends = new Guid("5830db9c-82a8-48bb-9a11-8e1db99a5824");

        /// <summary>
        /// Serialization helper for the members list
        /// </summary>
        [SerializableField(FieldNameForMembers)]
        private IList<Profile> _members = new List<Profile>();

        /// <summary>
        /// Creates a new ProfileSet object
        /// </summary>
        /// <param name="profileSetId"> profile set ID </param>
        public ProfileSet(Guid profileSetId) {
            // Assigned through the property. This constructor always receives a non-null ID, and
            // Profile.GetGroup and BelongsToGroup build lookup probes with it. The Everyone,
            // RegisteredUsers and Friends IDs are fixed per-instance values that do not depend on
            // this ID, and they carry no SerializableField attribute.
            this.ProfileSetId = profileSetId;
        }

        /// <summary>
        /// Gets or sets the profile set ID.
        /// </summary>
        public Guid? ProfileSetId { get { return this._profileSetId; } set { this._profileSetId = value; } }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get { return this._displayName; } set { this._displayName = value; } }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get { return this._description; } set { this._description = value; } }

        /// <summary>
        /// Gets or sets the profile set image URL.
        /// </summary>
        public Uri ProfileSetImageUrl { get { return this._profileSetImageUrl; } set { this._profileSetImageUrl = value; } }

        /// <summary>
        /// Gets or sets the short name.
        /// </summary>
        public string ShortName { get { return this._shortName; } set { this._shortName = value; } }

        /// <summary>
        /// Gets or sets the type of the dependency to the target object.
        /// </summary>
        public int GroupDependencyType { get { return this._groupDependencyType; } set { this._groupDependencyType = value; } }

        /// <summary>
        /// Gets or sets the dependency state to the target object.
        /// </summary>
        public int GroupDependencyState { get { return this._groupDependencyState; } set { this._groupDependencyState = value; } }

        /// <summary>
        /// Gets or sets the dependency description to the target object.
        /// </summary>
        public string GroupDependencyDescription { get { return this._groupDependencyDescription; } set { this._groupDependencyDescription = value; } }

        /// <summary>
        /// Gets or sets the meta groups this object can be read from.
        /// </summary>
        public int ObjectReadPermissionMetaGroups { get { return this._objectReadPermissionMetaGroups; } set { this._objectReadPermissionMetaGroups = value; } }

        /// <summary>
        /// Gets the members.
        /// </summary>
        public IList<Profile> Members { get { return this._members; } }

        /// <summary>
        /// Gets or sets group ID.
        /// </summary>
        public override Guid? Id { get { return this._profileSetId; } set { this._profileSetId = value; } }

        /// <summary>
        /// Gets Everyone profile set ID.
        /// </summary>
        public Guid Everyone { get { return this._everyone; } }

        /// <summary>
        /// Gets Registered Users profile set ID.
        /// </summary>
        public Guid RegisteredUsers { get { return this._registeredUsers; } }

        /// <summary>
        /// Gets friends profile set ID.
        /// </summary>
        public Guid Friends { get { return this._friends; } }
    }
}
