using Xunit;

namespace Zennelia.Tests
{
    public class ChangedEventArgsTests
    {
        [Fact]
        public void CarriesOldAndNewValue()
        {
            var args = new Zennelia.Events.ChangedEventArgs<int>(1, 2);
            Assert.Equal(1, args.OldValue);
            Assert.Equal(2, args.NewValue);
        }
    }
}
