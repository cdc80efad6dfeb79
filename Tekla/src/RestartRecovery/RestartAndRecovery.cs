namespace Tekla.RestartRecovery
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A thin wrapper to Windows Vista and newer operating systems' restart and recovery API.
    /// </summary>
    public static class RestartAndRecovery
    {
        /// <summary>
        /// This delegate is held in a static field so that it stays reachable for as long as native
        /// code keeps a pointer to it.
        /// </summary>
        private static readonly ApplicationRecoveryCallback InvokeRecoveryCallback = (param0) =>
        {
            RecoveryResult result;
            try
            {
                // Any exception from the callback is turned into a failure, so
                // ApplicationRecoveryFinished is still called.
                result = recoveryCallback.Invoke();
            }
            catch (Exception)
            {
                result = RecoveryResult.Failure;
            }

            ApplicationRecoveryFinished(result == RecoveryResult.Success);
            return 0;
        };

        private static System.Func<RecoveryResult> recoveryCallback;

        #region IsSupported helpers
        /// <summary>
        /// Gets a value indicating whether this class is supported on the operating system environment.
        /// </summary>
        public static bool IsSupported { get { return GetIsSupported(); } }
        #endregion

        #region Restart Helpers
        /// <summary>
        /// Gets a value indicating whether the <see cref="RegisterRestart"/> has registered the application on restart.
        /// </summary>
        public static bool RestartRegistered { get; private set; }

        /// <summary>
        /// Registers the application to restart later if it crashes unexpectedly.
        /// </summary>
        /// <param name="commandLineArgument">The command line argument that will be passed to the executable when restarting the application.\
        /// The command line string length must not exceed <see cref="System.Int32.MaxValue"/>.
        /// </param>
        /// <param name="restartRestrictions">Restart flags for the method. <see cref="RestartRestrictions"/></param>
        /// <exception cref="ArgumentNullException">The <paramref name="commandLineArgument"/> parameter is null.</exception>
        public static void RegisterRestart(string commandLineArgument, Tekla.RestartRecovery.RestartRestrictions restartRestrictions = RestartRestrictions.NotOnPatch | RestartRestrictions.NotOnReboot)
        {
            if (commandLineArgument == null)
            {
                throw new ArgumentNullException("commandLineArgument");
            }

            if (IsSupported)
            {
                RegisterApplicationRestart(commandLineArgument, restartRestrictions);
            }

            // The flag is set even when the OS does not support restart, so it records the
            // request, not a real registration. The HRESULT is ignored.
            RestartRegistered = true;
        }

        /// <summary>
        /// Unregisters the <see cref="RegisterRestart"/>.
        /// </summary>
        public static void UnregisterRestart()
        {
            if (IsSupported && RestartRegistered)
            {
                UnregisterApplicationRestart();
            }

            RestartRegistered = false;
        }
        #endregion

        #region Recovery Helpers
        /// <summary>
        /// Gets a value indicating whether the <see cref="RegisterRecovery"/> has registered an recovery callback.
        /// </summary>
        public static bool RecoveryRegisted
        {
            get { return recoveryCallback != null; }
        }

        /// <summary>
        /// Registers a recovery <see cref="Action&lt;&gt;"/> to invoke if the application crashes.
        /// </summary>
        /// <param name="callback">The callback function to invoke when attempting to recover data.
        /// The function returns <see cref="RecoveryResult.Success"/> if the recovery was successful and
        /// <see cref="RecoveryResult.Failure"/> otherwise.</param>
        /// <param name="progressInterval">The minimum time interval between callback invocations.
        /// If that time elapses without a <see cref="RecoveryInProgress"/>, the operating
        /// system assumes that the process is not responding and recovery failed.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="callback"/> is <see langword="null"/>.</exception>
        public static void RegisterRecovery(Func<RecoveryResult> callback, TimeSpan? progressInterval = null)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (IsSupported)
            {
                // When progressInterval is null, the value 0 is passed. A TimeSpan above about
                // 49.7 days of milliseconds does not fit in uint.
                RegisterApplicationRecoveryCallback(InvokeRecoveryCallback, IntPtr.Zero, (uint)(progressInterval ?? TimeSpan.Zero).TotalMilliseconds, 0);
            }

            // The callback is stored after registration, so a crash between the two calls would
            // invoke a null callback; the handler catches the resulting exception as a failure.
            recoveryCallback = callback;
        }

        /// <summary>
        /// Cancels a previous registration for recovery by using the <see cref="RegisterRecovery"/> method.
        /// </summary>
        public static void UnregisterRecovery()
        {
            if (IsSupported && recoveryCallback != null)
            {
                UnregisterApplicationRecoveryCallback();
            }

            recoveryCallback = null;
        }

        /// <summary>
        /// Indicates whether recovery is in progress.
        /// If the recovery is in progress and cancelled
        /// indicates that the user has canceled the recovery.
        /// </summary>
        /// <returns>Indicates whether the recovery is in progress and not canceled by the user.
        /// Returns <see langword="false"/> with invalid call or if the <see cref="IsSupported"/> is <see langword="false"/>,
        /// and also if the recovery is cancelled.</returns>
        /// <remarks>
        /// You must call this method at the intervals given to <see cref="RegisterRecovery"/> method.
        /// If no such call is made, the system assumes the process is unresponsive
        /// and terminates the process.
        /// </remarks>
        public static bool RecoveryInProgress()
        {
            bool cancel;
            // Any nonzero HRESULT, or a user cancel, reports false.
            return IsSupported && (ApplicationRecoveryInProgress(out cancel) == 0) && !cancel;
        }
        #endregion

        #region Helper Methods
        private static bool GetIsSupported()
        {
            // Major version 6 and above is required, because these kernel32 functions first appear
            // in that version of Windows.
            return Environment.OSVersion.Version.Major >= 6;
        }

        #endregion

        #region Public Native Functions
        /// <summary>
        /// This method is to inform Windows Error Reporting that the recovery is finished.
        /// </summary>
        /// <param name="success">True if the recovery was successful, otherwise false.</param>
        [DllImport("kernel32.dll")]
        internal static extern void ApplicationRecoveryFinished([MarshalAs(UnmanagedType.Bool)]bool success);

        /// <summary>
        /// You must call this from your recovery method, otherwise Windows will kill your process.
        /// </summary>
        /// <param name="canceled">Indicates whether or not the user has canceled the recovery.</param>
        /// <returns>S_OK upon successful execution; otherwise, a COM error code.</returns>
        [DllImport("kernel32.dll")]
        internal static extern int ApplicationRecoveryInProgress([MarshalAs(UnmanagedType.Bool)]out bool canceled);

        /// <summary>
        /// Registers a callback handler to invoke during application recovery.
        /// If the application cannot restart because of a pending File Explorer or other file handle operation, the system will wait up to 60 seconds for the calling process to close all open file handles before attempting to start the application.
        /// A process can call this function more than once.
        /// To unregister an existing handler, call <see cref="UnregisterApplicationRecoveryCallback"/>.
        /// </summary>
        /// <param name="callback">A pointer to an<see cref="ApplicationRecoveryCallback"/> callback handler.</param>
        /// <param name="parameter">Specifies a value to be passed to the callback handler.This can contain any additional information required by the<paramref name="callback"/> function.</param>
        /// <param name="pingInterval">The time, in milliseconds, between callback invocations.Windows Error Reporting calls the callback immediately when recovery begins and then every<paramref name="pingInterval"/>
        /// milliseconds thereafter.Applications can subsequently use the<see cref="ApplicationRecoveryInProgress"/> function to ping Windows Error Reporting and signify that recovery is still in progress.If the target
        /// interval elapses without a ping, the operating system assumes that the process is not responding
        /// and recovery failed.
        /// <para>
        /// To guarantee success, the<paramref name="pingInterval"/> must be less than 5 minutes and the total recovery time for all registered recovery handlers must be less than 30 minutes.
        /// </para>
        /// Note that if you specify 0 and the user clicks<b> Cancel </b> to close the application, the recovery callback function isn’t called and<b> WER </b> assumes that recovery failed.
        /// Note that <b> WER </b> waits until all registered applications finish their recovery or until 30 minutes have passed—whichever comes first, but pings should be done at least once every five minutes or the application timesout. This time is not affected either by reboots or by other applications that might also be actively registered.
        /// Your application will get:
        /// <list type="bullet">
        /// <item>
        /// <description>Five more minutes each time the "ping", even if it goes up to say 30 minutes, and the application happens to ping every 4 minutes.</description>
        /// </item>
        /// <item>
        /// <description>30 minutes because of a restart and then the another application that restarts takes all we have left.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="flags">This parameter must be zero because all flags are reserved for future use. </param>
        /// <returns>S_OK upon successful execution; otherwise, a COM error code.</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegisterApplicationRecoveryCallback(ApplicationRecoveryCallback callback, IntPtr parameter, uint pingInterval, uint flags);

        /// <summary>
        /// Registers the application for restart.
        /// </summary>
        /// <param name="commandLineArgs">The command line. Restart Manager uses this string with the CreateProcess function to restart the process.</param>
        /// <param name="flags">Flags that indicate the conditions under which the application will not be restarted.</param>
        /// <returns>S_OK upon successful execution; otherwise, a COM error code.</returns>
        [DllImport("kernel32.dll")]
        internal static extern int RegisterApplicationRestart([MarshalAs(UnmanagedType.BStr)] string commandLineArgs, RestartRestrictions flags);

        /// <summary>
        /// Unregisters a callback handler generated by <see cref="RegisterApplicationRecoveryCallback"/>.
        /// If this function succeeds, error reporting is disabled during the current process.
        /// </summary>
        /// <returns>S_OK upon successful execution; otherwise, a COM error code.</returns>
        [DllImport("kernel32.dll")]
        internal static extern int UnregisterApplicationRecoveryCallback();

        /// <summary>
        /// Cancels a previous registration for restart by using the <see cref="RegisterApplicationRestart"/> function.
        /// </summary>
        /// <returns>S_OK upon successful execution; otherwise, a COM error code.</returns>
        [DllImport("kernel32.dll")]
        internal static extern int UnregisterApplicationRestart();
        #endregion
    }
}
