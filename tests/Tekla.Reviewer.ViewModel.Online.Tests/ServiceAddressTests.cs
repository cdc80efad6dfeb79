using System;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class ServiceAddressTests
    {
        [Fact]
        public void TheHelpCentreOpensAtTheConfiguredAddress()
        {
            // The App.config of this project sets the address.
            Assert.Equal(new Uri("http://localhost:8080/client/helpcenter/"), NavigationManager.HomePage);
        }
    }
}
