using System;
using System.Collections.Generic;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;
using Dorsavia.ObjectModel;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for creating or updating a {@code Profile}.
    /// </summary>
    [SerializableClass]
    public class CreateOrUpdateProfile : Dorsavia.Commands.Command
    {
        /// <summary>
        /// The new {@code Profile} to create or update.
        /// </summary>
        [SerializableField("profile", SerializableFieldRelation.OneToOne)]
        private readonly IList<Profile> _profiles = new List<Profile>(1);

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public CreateOrUpdateProfile()
            : base()
        {
        }


        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="commandId">The command ID to use.</param>
        public CreateOrUpdateProfile(Guid commandId)
            : base(commandId)
        {
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="profile">The new {@code Profile} to create or update.</param>
        public CreateOrUpdateProfile(Profile profile)
            : base()
        {
            // Set through the property so the backing list holds a single element.
            this.Profile = profile;
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="profile">The new {@code Profile} to create or update.</param>
        /// <param name="commandId">The command ID to use.</param>
        public CreateOrUpdateProfile(Profile profile, Guid commandId)
            : base(commandId)
        {
            this.Profile = profile;
        }

        /// <summary>
        /// The new {@code Profile} to create or update.
        /// </summary>
        public Profile Profile
        {
            // Backed by a list of one element for the serializer, and only the first element is
            // exposed.
            get {
                if (_profiles.Count <= 0)
                {
                    return null;
                }
                return _profiles[0];
            }
            set {
                // A null profile is stored as an element, so the list then holds one null entry
                // and the getter returns null from it.
                _profiles.Clear();
                _profiles.Add(value);
            }
        }
    }
}
