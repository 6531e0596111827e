using Brimelio.Manager.Common;
using Xunit;

namespace MgrLib.Tests
{
    public class RecoveryClientTests
    {
        [Fact]
        public void FourTerabyteDiskShowsInGigabytes()
        {
            // The capacity comes in 512-byte sectors, as the recovery list's column shows it.
            RecoveryClient client = new RecoveryClient("02AB34CD5713") { HDDCapacity = 4L * 1024 * 1024 * 1024 * 2 };
            Assert.Equal(4096m.ToString("F02") + " GB", client.HDDCapacityString);
        }
    }
}
