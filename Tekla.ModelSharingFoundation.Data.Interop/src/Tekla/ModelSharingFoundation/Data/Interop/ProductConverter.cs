/*
 * Builds a managed Ifc2X3Product from a native product record, converting its three strings and
 * its owner history. The overloads all share the name FromNative and are told apart by parameter
 * type. The history converter builds the person, organization and application objects and calls
 * the two enum mappings for state and change action. Only the fields the native history carries
 * are filled; the rest are passed as null.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal unsafe struct ProductConverter
    {
        // ----------------------------------------------------------------------
        public static Ifc2X3Product FromNative( ImportCommon.IFC2X3_Product_s* product )
        {
            return new Ifc2X3Product( FromNative( product->OwnerHistory ),
                    StringConverter.FromNative( product->Name ),
                    StringConverter.FromNative( product->Description ),
                    StringConverter.FromNative( product->ObjectType ) );
        }

        // ----------------------------------------------------------------------
        private static Ifc2X3OwnerHistory FromNative( ImportCommon.IFC2X3_OwnerHistory_s* history )
        {
            // A product without owner history yields a product whose history is null.
            if (history == null)
                return null;
            // The person gets only an id and the organization only a name. Dates are Unix seconds
            // turned into UTC DateTime values, so a CreationDate of 3600 becomes one hour after
            // the epoch. A null LastModifiedDate pointer gives a null DateTime?; otherwise the
            // pointer is dereferenced.
            return new Ifc2X3OwnerHistory(
                    new Ifc2X3PersonAndOrganization(
                            new Ifc2X3Person( StringConverter.FromNative( history->PersonId ), null, null, null, null ),
                            new Ifc2X3Organization( null, StringConverter.FromNative( history->OrganizationName ), null ) ),
                    new Ifc2X3Application( StringConverter.FromNative( history->Version ),
                            StringConverter.FromNative( history->ApplicationFullName ),
                            StringConverter.FromNative( history->ApplicationIdentifier ) ),
                    FromNative( history->State ),
                    FromNative( history->ChangeAction ),
                    DateTimeOffset.FromUnixTimeSeconds( history->CreationDate ).UtcDateTime,
                    history->LastModifiedDate == null ? (DateTime?)null : DateTimeOffset.FromUnixTimeSeconds( *history->LastModifiedDate ).UtcDateTime );
        }

        // ----------------------------------------------------------------------
        private static Ifc2X3OwnerHistoryState FromNative(
                ImportCommon.IFC2X3_OwnerHistoryState_s ownerHistoryState
        )
        {
            // Unknown values map to NoState, which is kept apart from None, the mapping of the
            // native NONE value.
            switch (ownerHistoryState)
            {
                case ImportCommon.IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_ADDED:
                    return Ifc2X3OwnerHistoryState.Added;
                case ImportCommon.IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_DELETED:
                    return Ifc2X3OwnerHistoryState.Deleted;
                case ImportCommon.IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_MODIFIED:
                    return Ifc2X3OwnerHistoryState.Modified;
                case ImportCommon.IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_NONE:
                    return Ifc2X3OwnerHistoryState.None;
                case ImportCommon.IFC2X3_OwnerHistoryState_s.eOWNER_HISTORY_STATE_NOT_MODIFIED:
                    return Ifc2X3OwnerHistoryState.NotModified;
                default:
                    return Ifc2X3OwnerHistoryState.NoState;
            }
        }

        // ----------------------------------------------------------------------
        private static Ifc2X3OwnerHistoryChangeAction FromNative(
                ImportCommon.IFC2X3_OwnerHistoryChangeAction_s changeAction
        )
        {
            // The switch has no case for a not-modified action, so any value other than these four
            // becomes NoAction, which is distinct from None.
            switch (changeAction)
            {
                case ImportCommon.IFC2X3_OwnerHistoryChangeAction_s.eOWNER_HISTORY_CHANGE_ACTION_ADDED:
                    return Ifc2X3OwnerHistoryChangeAction.Added;
                case ImportCommon.IFC2X3_OwnerHistoryChangeAction_s.eOWNER_HISTORY_CHANGE_ACTION_DELETED:
                    return Ifc2X3OwnerHistoryChangeAction.Deleted;
                case ImportCommon.IFC2X3_OwnerHistoryChangeAction_s.eOWNER_HISTORY_CHANGE_ACTION_MODIFIED:
                    return Ifc2X3OwnerHistoryChangeAction.Modified;
                case ImportCommon.IFC2X3_OwnerHistoryChangeAction_s.eOWNER_HISTORY_CHANGE_ACTION_NONE:
                    return Ifc2X3OwnerHistoryChangeAction.None;
                default:
                    return Ifc2X3OwnerHistoryChangeAction.NoAction;
            }
        }
    }
}
