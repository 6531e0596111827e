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

        [Fact]
        public void ContainsFollowsAChangedStart()
        {
            IpRange range = new IpRange("127.0.0.2", "127.0.0.3", "255.0.0.0");
            Assert.False(range.Contains("127.0.0.1"));
            range.Start = "127.0.0.1";
            Assert.True(range.Contains("127.0.0.1"));
        }
    }
}
