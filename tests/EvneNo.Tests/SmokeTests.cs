using Xunit;

namespace EvneNo.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void NeatValueRounds()
        {
            Assert.Equal(20, NeatValue.NeatInRange(3, 17));
        }
    }
}
