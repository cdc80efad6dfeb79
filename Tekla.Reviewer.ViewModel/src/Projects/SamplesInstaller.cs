namespace Tekla.Reviewer.ViewModel.Projects
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Services.ProjectPackaging;

    /// <summary>
    /// The sample projects shipped beside the application (the project packages in its Samples
    /// folder) are imported into the project library at the first start after the configuration
    /// run has asked for it.
    /// </summary>
    public static class SamplesInstaller
    {
        private static string MarkerPath
        {
            get { return Path.Combine(Primitive.DefaultRootFolder, "install-samples"); }
        }

        public static void ScheduleInstallOnNextStartup()
        {
            Directory.CreateDirectory(Primitive.DefaultRootFolder);
            File.WriteAllText(MarkerPath, string.Empty);
        }

        /// <summary>
        /// The packages to import when an install is scheduled, none otherwise; the schedule is
        /// cleared.
        /// </summary>
        internal static IEnumerable<string> TakeScheduledPackages()
        {
            if (!File.Exists(MarkerPath))
                return new string[0];

            File.Delete(MarkerPath);
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + TbpPackage.PackageExtension) : new string[0];
        }
    }
}
