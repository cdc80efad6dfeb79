/*
 * Imports the Windows shell SHChangeNotify function and wraps one call that announces a change in
 * file associations. The shell can then refresh icons and handlers without a restart. The two flag
 * enums list the API's event and format constants, and only the association-changed event is sent.
 */
namespace Tekla.FileAssociations
{
    using System;
    using System.Runtime.InteropServices;

    internal class ShellNotification
    {
        [Flags]
        private enum SHChangeNotifyEventID : uint
        {
            SHCNE_RENAMEITEM         = 0x00000001,
            SHCNE_CREATE             = 0x00000002,
            SHCNE_DELETE             = 0x00000004,
            SHCNE_MKDIR              = 0x00000008, 
            SHCNE_RMDIR              = 0x00000010,
            SHCNE_MEDIAINSERTED      = 0x00000020,
            SHCNE_MEDIAREMOVED       = 0x00000040,
            SHCNE_DRIVEREMOVED       = 0x00000080,
            SHCNE_DRIVEADD           = 0x00000100,
            SHCNE_NETSHARE           = 0x00000200,
            SHCNE_NETUNSHARE         = 0x00000400,
            SHCNE_ATTRIBUTES         = 0x00000800,
            SHCNE_UPDATEDIR          = 0x00001000,
            SHCNE_UPDATEITEM         = 0x00002000,
            SHCNE_SERVERDISCONNECT   = 0x00004000,
            SHCNE_UPDATEIMAGE        = 0x00008000,
            SHCNE_DRIVEADDGUI        = 0x00010000,
            SHCNE_RENAMEFOLDER       = 0x00020000,
            SHCNE_FREESPACE          = 0x00040000,
            SHCNE_EXTENDED_EVENT     = 0x04000000,
            SHCNE_ASSOCCHANGED       = 0x08000000,
            SHCNE_DISKEVENTS         = 0x0002381F,
            SHCNE_GLOBALEVENTS       = 0x0C0581E0,
            SHCNE_ALLEVENTS          = 0x7FFFFFFF,
            SHCNE_INTERRUPT          = 0x80000000
        }

        [Flags]
        private enum SHChangeNotifyFlags : uint
        {
            /// <summary>
            /// IDLIST equals zero, matching the literal flags value passed below; both item
            /// pointers are zero, so no item data accompanies the event.
            /// </summary>
            SHCNF_IDLIST      = 0x0000,
            SHCNF_PATHA       = 0x0001,
            SHCNF_PRINTERA    = 0x0002,
            SHCNF_DWORD       = 0x0003,
            SHCNF_PATHW       = 0x0005,
            SHCNF_PRINTERW    = 0x0006,
            SHCNF_TYPE        = 0x00FF,
            SHCNF_FLUSH       = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError=true)]
        internal static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public static void NotifyAssociationsChange()
        {
            // Called after every AssociateWithUser attempt, whether or not anything was written.
            SHChangeNotify((uint)SHChangeNotifyEventID.SHCNE_ASSOCCHANGED, 0x0000, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
