/*
 * Checks that a RelayCommand of Item accepts a derived item or null but refuses a parameter of an
 * unrelated type.
 */
using Tekla.WPF.Commands;
using Xunit;

namespace Tekla.WPF.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void ParameterOfAnotherTypeCannotExecute()
        {
            var command = new RelayCommand<Item>(_ => { }, item => true);

            Assert.True(command.CanExecute(new SpecialItem()));
            Assert.True(command.CanExecute(null));
            Assert.False(command.CanExecute(new object()));
        }
    }
}
