using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Crc() { Assert.NotNull(new ErrorLevel().ToString()); }
    }
}
