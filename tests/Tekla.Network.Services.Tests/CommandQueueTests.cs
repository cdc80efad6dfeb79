/*
 * Checks that a command the queue cannot send is written to a PendingCommands.xml spool file under
 * the user's local data folder and can be read back. Main runs in a separate application domain,
 * so the queue singleton there is its own; it queues a ping and waits for the spool. The test then
 * finds and reads the same file from its own domain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dorsavia.IO;
using Dorsavia.Patterns;
using Dorsavia.ServerInterface.Command;
using Xunit;

namespace Tekla.Network.Services.Tests
{
    public class CommandQueueTests
    {
        /// <summary>
        /// Queues a ping (args[0] its data) the way an application does and waits for the spool file.
        /// </summary>
        public static int Main(string[] args)
        {
            ServerCommandQueue.Instance.QueueCommand(new Ping(args[0]));
            return WaitForSpool() != null ? 0 : 1;
        }

        [Fact]
        public void CommandThatCannotBeSentIsSpooledToDiskAndReadBack()
        {
            string dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // XDG_DATA_HOME points at a fresh folder before the domain is created, and the
            // StartsWith check confirms that the spool landed there and not in the user's real
            // data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            AppDomain application = AppDomain.CreateDomain("application", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // ExecuteAssembly runs Main in the new domain with the ping data, and Main returns
                // 0 only once a spool file exists.
                Assert.Equal(0, application.ExecuteAssembly(typeof(CommandQueueTests).Assembly.Location, new[] { "spooled" }));
                string spool = WaitForSpool();
                Assert.StartsWith(dataHome, spool);

                // The spool must hold exactly one queued ping, carrying the data passed to Main,
                // with no send attempts counted yet.
                using (var reader = new XmlEnclosingTextReader(File.OpenText(spool), "QueuedCommandList", true))
                {
                    var queued = Assert.IsType<QueuedCommand>(Assert.Single(new DukeXmlSerializer().DeserializeList(reader)));
                    Assert.Equal("spooled", Assert.IsType<Ping>(queued.Command).PingData);
                    Assert.Equal(0, queued.NumAttempts);
                }
            }
            finally
            {
                // The domain is unloaded and the variable restored before the folder is deleted,
                // whichever way the test ended.
                AppDomain.Unload(application);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                if (Directory.Exists(dataHome)) Directory.Delete(dataHome, true);
            }
        }

        private static string WaitForSpool()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                // All subfolders are searched, because the spool can sit anywhere below the data
                // root.
                string spool = Directory.Exists(root) ? Directory.GetFiles(root, "PendingCommands.xml", SearchOption.AllDirectories).FirstOrDefault() : null;
                if (spool != null)
                {
                    // The pause keeps a file that has just appeared from being read while it is
                    // still being written.
                    Thread.Sleep(500);
                    return spool;
                }
                Thread.Sleep(100);
            }
            // After 30 seconds without a spool, null makes Main return 1.
            return null;
        }
    }
}
