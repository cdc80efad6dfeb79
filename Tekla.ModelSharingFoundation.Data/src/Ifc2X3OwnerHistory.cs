/*
 * Records who owns an object and its change state. This covers the owning person and organisation,
 * the application, a state, a change action, a creation time and an optional last-modified time.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3OwnerHistory
	{
        public Ifc2X3OwnerHistory(Ifc2X3PersonAndOrganization personAndOrganization,
			Ifc2X3Application application, Ifc2X3OwnerHistoryState state, 
			Ifc2X3OwnerHistoryChangeAction ifc2X3OwnerHistoryChangeAction,
            DateTime creationDate, DateTime? lastModifiedDate)
        {
            OwningUser = personAndOrganization;
            OwningApplication = application;
            State = state;
            ChangeAction = ifc2X3OwnerHistoryChangeAction;
            CreationDate = creationDate;
            LastModifiedDate = lastModifiedDate;
        }

		public Ifc2X3PersonAndOrganization OwningUser { get; private set; }
        public Ifc2X3Application OwningApplication { get; private set; }
        public Ifc2X3OwnerHistoryState State { get; private set; }
        public Ifc2X3OwnerHistoryChangeAction ChangeAction { get; private set; }
        /// <summary>
        /// CreationDate cannot be null, whereas LastModifiedDate is nullable, so readers must check
        /// HasValue before using it.
        /// </summary>
        public DateTime CreationDate { get; private set; }
		public DateTime? LastModifiedDate { get; private set; }
	}
}
