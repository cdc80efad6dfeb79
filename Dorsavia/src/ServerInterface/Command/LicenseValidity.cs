using System;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// The checked validity of a license.
    /// </summary>
    public class LicenseValidity
    {
        /// <summary>
        /// The time when the license expires.
        /// </summary>
        private DateTime? _expires;
        /// <summary>
        /// The checked status of the license.
        /// </summary>
        private Status _status;

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public LicenseValidity()
        {
        }

        /// <summary>
        /// Create a new instance with the specified expiry time.
        /// </summary>
        /// <param name="expires">The time when the license expires.</param>
        public LicenseValidity(DateTime? expires)
        {
            // The status stays at Unknown, the default value 0.
            _expires = expires;
        }

        /// <summary>
        /// Create a new instance with the specified status.
        /// </summary>
        /// <param name="status">The checked status of the license.</param>
        public LicenseValidity(Status status)
        {
            _status = status;
        }

        /// <summary>
        /// Gets/Sets the time when the license expires.
        /// </summary>
        public DateTime? Expires
        {
            get { return _expires; }
            set { _expires = value; }
        }

        /// <summary>
        /// Gets/Sets the checked status of the license.
        /// </summary>
        public Status CheckedStatus
        {
            // CheckLicenseResult keeps the highest status by numeric value. The order of the
            // Status members therefore decides which result wins, and renumbering them changes
            // that outcome.
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Possible statuses of a checked license, in ascending order of significance.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// The status is unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// The license could not be checked online.
            /// </summary>
            Offline = 1,
            /// <summary>
            /// Checking the license failed.
            /// </summary>
            Failed = 2,
            /// <summary>
            /// No license was found.
            /// </summary>
            NotFound = 3,
            /// <summary>
            /// The license has expired.
            /// </summary>
            Expired = 4,
            /// <summary>
            /// The license is valid.
            /// </summary>
            Valid = 5,
        }
    }
}
