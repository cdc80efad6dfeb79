using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Projects;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Handles the elevated self-launch that creates the event log source and schedules sample
    /// installation.
    /// </summary>
    static class Configuration
    {
        /// <summary>
        /// Must be the first argument, with exact case-sensitive matching.
        /// </summary>
        const string ConfigureArgument = "/configure";

        /// <summary>
        /// Launches configuration in administrator mode, assuring that event log is available.
        /// Blocks until user dismisses configuration.
        /// </summary>
        public static void LaunchConfigurationAndWait()
        {
            // The elevation prompt appears only when the event log is not yet usable.
            if (!EventLogger.Available)
            {
                FileLogger.WriteLine("Launching app in configuration mode...");
            
                // Assume there is always already a log folder, since we are using the log folder, unless a user
                // explicitly deletes it.
                string configurationFileName = Path.Combine(Primitive.DefaultRootFolder, "configuration.log");
                
                // With no log file yet, the start time is the baseline. Any file written later
                // counts as a completed run.
                DateTime lastWriteTime = DateTime.UtcNow;
                FileInfo configurationFile = new FileInfo(configurationFileName);
                bool hasConfigurationFile = configurationFile.Exists;
                if (hasConfigurationFile)
                {
                    // An existing log is compared against its previous write time, so a stale file
                    // is not mistaken for a new run.
                    lastWriteTime = configurationFile.LastWriteTimeUtc;
                }
                
                try
                {
                    // Re-runs this same executable with the configure argument. The runas verb
                    // triggers the elevation prompt.
                    Process process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = Assembly.GetEntryAssembly().Location,

                            // Note: we don't use CommandLineArgument* functions here since
                            // we are creating a fixed string and need exact control over the string
                            // passed to the configuration process.
                            Arguments = ConfigureArgument,
                    
                            // Require elevation to administrator, e.g. for write access to root
                            // of the drive C:.
                            Verb = "runas"
                        }
                    };
                    process.Start();
                    // Blocks the UI thread, and the exit code is never read. Success is judged
                    // only by the log timestamp below.
                    process.WaitForExit();
                }
                catch ( Exception e )
                {
                    //
                    // The Configuration failed because the user cancelled the elevation UAC request
                    //
                    FileLogger.WriteLine("Configuration failed because not administrator: {0}", e.Message);
                }

                // Determine whether the configuration log has been written to.
                // If it has, the configuration process has run.
                configurationFile.Refresh();
                // The log must be newer than the baseline, so a run that never wrote to it is
                // reported as failed.
                if (configurationFile.Exists && configurationFile.LastWriteTimeUtc > lastWriteTime)
                {
                    FileLogger.WriteLine("Configuration finished successfully.");
                }
                else
                {
                    FileLogger.WriteLine("Configuration failed.");
                }
            }
        }

        /// <summary>
        /// Determines whether the application is started with the arguments to launch configuration.
        /// </summary>
        /// <param name="arguments">The arguments the application was started with.</param>
        /// <returns><c>true</c> if the application should start configuration.</returns>
        public static bool StartedInConfigurationMode(string[] arguments)
        {
            // Returns false for null or empty arguments.
            return arguments != null &&
                   arguments.Length > 0 && arguments[0] == ConfigureArgument;
        }

        /// <summary>
        /// Performs all configuration necessary for the application to run, e.g. scheduling the
        /// installation of sample projects and creating the event log source.
        /// </summary>
        /// <returns>Error code if configuration fails; otherwise 0</returns>
        public static int Configure()
        {
            // Saved so that the finally block can put back the normal log target, even on an early
            // return.
            string oldFileName = FileLogger.FileName;

            try
            {
                // Set log target to be the configruation log, and schedule sample installation
                // at the next startup.
                string configurationFileName = Path.Combine(Primitive.DefaultRootFolder, "configuration.log");

                FileLogger.FileName = configurationFileName;
                FileLogger.WriteLine("Configuring samples...");
                // A failure here is logged but leaves the result unchanged and does not stop event
                // log setup.
                try
                {
                    SamplesInstaller.ScheduleInstallOnNextStartup();
                }
                catch ( Exception e )
                {
                    FileLogger.WriteLine("Failed to schedule sample project installation: {0}", e);
                }
                FileLogger.WriteLine("Configuring eventlog...");

                // 0 = success; -1: event logger not created as listed; -2 exception
                int result = 0;
                try
                {
                    // This method writes to FileLogger and Logger
                    if (!Logger.Configure())
                    {
                        FileLogger.WriteLine("Configuration failed to create Tekla Event Log source.");
                        // -1 when the source was not created, -2 when creating it threw.
                        result = -1;
                    }
                }
                catch (Exception e)
                {
                    FileLogger.WriteLine("Failed to create Tekla Event Log source: {0}", e); // writes to FileLogger and Logger
                    result = -2;
                }

                if (result == 0)
                {
                    FileLogger.WriteLine("Configuration finished successfully."); // writes to FileLogger and Logger
                }
                else
                {
                    FileLogger.WriteLine("Configuration failed with code {0}.", result); // writes to FileLogger and Logger
                }
                return result;
            }
            catch (Exception e)
            {
                FileLogger.WriteLine("Configuration failed with an exception: {0}", e);
                // The outer failure reuses -1, which is the same code as a failed source creation.
                return -1;
            }
            finally
            {
                FileLogger.FileName = oldFileName;
            }
        }
    }
}
