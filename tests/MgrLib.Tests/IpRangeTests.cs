using System.Collections.Generic;
using System.Threading;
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

        [Fact]
        public void IpListEndsAtTheHighestAddress()
        {
            List<string> list = null;
            Thread thread = new Thread(() => list = IpRange.GetIpList("255.255.255.254", "255.255.255.255"));
            thread.Start();
            if (!thread.Join(5000))
                thread.Abort();
            Assert.Equal(new[] { "255.255.255.254", "255.255.255.255" }, list);
        }

        [Fact]
        public void SingleAddressRangeContainsItsAddress()
        {
            Assert.True(new IpRange("127.0.0.2", "", "255.0.0.0").Contains("127.0.0.2"));
        }

        [Fact]
        public void SingleAddressRangeReadsBackFromCsv()
        {
            IpRange range = new IpRange("127.0.0.2", "", "255.0.0.0");
            Assert.Equal("127.0.0.2-127.0.0.2-255.0.0.0", IpRange.ParseCsvString(range.ToCsvString()).RangeString);
        }

        [Fact]
        public void EnabledRangeWithoutMaskReadsBackEnabled()
        {
            IpRange range = new IpRange("127.0.0.2", "127.0.0.3", "");
            Assert.True(IpRange.Parse(range.ToString()).Enabled);
        }
    }
}
