using System;
using Brimelio.Manager.Common;
using Xunit;

namespace MgrLib.Tests
{
    public class WinClientVersionTests
    {
        [Fact]
        public void ServerProductNameHasNoNt4Suffix()
        {
            WinClientVersion version = new WinClientVersion(PlatformID.Win32NT, 6, 1, 7601, "Service Pack 1",
                ProductSuite.Enterprise, ProductType.NT_Server, 1, 0, Architecture.AMD64, false);
            Assert.StartsWith("Windows Server 2008 R2", version.ProductName);
            Assert.DoesNotContain("4.0", version.ProductName);
        }
    }
}
