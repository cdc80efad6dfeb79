using System;
using System.Collections.Generic;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Security;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for checking the licenses of an installation.
    /// </summary>
    [SerializableClass]
    public class CheckLicenses : Dorsavia.Commands.Command
    {
        /// <summary>
        /// The installation ID.
        /// </summary>
        [SerializableField("installationId", 256)]
        private String _installationId;

        /// <summary>
        /// Licensed item IDs of the licenses whose status to check.
        /// </summary>
        [SerializableField("licensedItemIds")]
        private IList<Guid> _licensedItemIds;


        /// <summary>
        /// A constructor for de-serialization.
        /// </summary>
        public CheckLicenses()
            : base()
        {
        }

        /// <summary>
        /// Creates a new command which checks a license state for the specified installation.
        /// </summary>
        /// <param name="installationId">The installation ID.</param>
        public CheckLicenses(String installationId)
            : base()
        {
            _installationId = installationId;
        }

        /// <summary>
        /// Gets/Sets the ID of the installation whose licenses to check.
        /// </summary>
        public String InstallationId
        {
            get { return _installationId; }
            set { _installationId = value; }
        }

        /// <summary>
        /// Gets/Sets licensed item IDs of the licenses whose status to check.
        /// </summary>
        public IList<Guid> LicensedItemIds
        {
            // Stays null until the first AddLicensedItemId call or an assignment. The setter keeps
            // the given list itself and does not copy it.
            get { return _licensedItemIds; }
            set { _licensedItemIds = value; }
        }

        /// <summary>
        /// Adds licensed item ID for the command.
        /// </summary>
        /// <param name="licensedItemId">The licensed item ID.</param>
        public void AddLicensedItemId(Guid licensedItemId)
        {
            // The list is created on first use. Duplicate IDs are appended as given, not filtered.
            if (_licensedItemIds == null)
            {
                _licensedItemIds = new List<Guid>();
            }
            _licensedItemIds.Add(licensedItemId);
        }

    }
}
