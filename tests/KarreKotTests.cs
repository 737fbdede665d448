using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
