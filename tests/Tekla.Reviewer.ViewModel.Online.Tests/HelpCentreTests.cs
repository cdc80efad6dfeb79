using System;
using System.IO;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class HelpCentreTests
    {
        [Fact]
        public void TheOfflineHelpPageShipsBesideTheApplication()
        {
            // The runner shadow-copies the assemblies, so the page is looked for in the test folder.
            var path = ProductInfo.OfflineHelpPath;
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(Path.GetDirectoryName(path)), Path.GetFileName(path));

            Assert.True(File.Exists(shipped), shipped);
        }
    }
}
