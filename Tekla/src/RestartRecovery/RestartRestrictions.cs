using System;

namespace Tekla.RestartRecovery
{
    /// <summary>
    /// Defines the situations in which this application can be restarted by Restart Manager.
    /// </summary>
    [Flags]
    public enum RestartRestrictions
    {
        /// <summary>
        /// The application can be restarted for all reasons.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// The application should not be restarted when it crashes. A restart may occur
        /// by some other mechanism.
        /// </summary>
        NotOnCrash = 0x01,

        /// <summary>
        /// The application should not be restarted when it hangs.
        /// </summary>
        NotOnHang = 0x02,

        /// <summary>
        /// The application should not be restarted for patching. The application may be restarted
        /// in all other cases.
        /// </summary>
        NotOnPatch = 0x04,

        /// <summary>
        /// The application should not be restarted when the system reboots.
        /// </summary>
        NotOnReboot = 0x08,

        NoReboot = NotOnReboot,

        NotOnInstallation = NotOnPatch
    }
}
