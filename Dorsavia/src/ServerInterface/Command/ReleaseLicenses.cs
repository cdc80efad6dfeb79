/*
 * Command asking to release licenses for one installation. It carries the installation id and the
 * ids of the licensed items to free. The id list starts null. AddLicensedItemId creates the list
 * on first use, while the LicensedItemIds setter replaces it outright, including with null.
 */
using System;
using System.Collections.Generic;
using Dorsavia.ObjectModel;
using Dorsavia.Types;
using Dorsavia.Commands;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ReleaseLicenses : Commands.Command
    {
        [SerializableField("installationId", 256)]
        private string _installationId;

        [SerializableField("licensedItemIds")]
        private IList<Guid> _licensedItemIds;

        public ReleaseLicenses()
        {
        }

        /// <summary>
        /// Leaves the item list null until an id is added or the list is assigned.
        /// </summary>
        public ReleaseLicenses(string installationId)
        {
            _installationId = installationId;
        }

        public string InstallationId
        {
            get
            {
                return _installationId;
            }
            set
            {
                _installationId = value;
            }
        }

        public IList<Guid> LicensedItemIds
        {
            get
            {
                // May return null on a new command if no id has been added yet.
                return _licensedItemIds;
            }
            set
            {
                _licensedItemIds = value;
            }
        }

        public void AddLicensedItemId(Guid licensedItemId)
        {
            // Lazily creates the list so the first add works; duplicate ids are appended again,
            // not filtered.
            if (_licensedItemIds == null)
            {
                _licensedItemIds = new List<Guid>();
            }
            _licensedItemIds.Add(licensedItemId);
        }
    }
}
