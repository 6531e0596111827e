using Brimelio.Manager.Common;
using Xunit;

namespace MgrLib.Tests
{
    public class IpRangeTests
    {
        [Fact]
        public void RangeEnteredEndFirstIsStoredInOrder()
        {
            // As the settings dialog's Add IP range builds it from the two address boxes.
            IpRange range = new IpRange("127.0.0.3", "127.0.0.2", "255.0.0.0");
            Assert.Equal("127.0.0.2", range.Start);
            Assert.Equal("127.0.0.3", range.End);
        }
    }
}
