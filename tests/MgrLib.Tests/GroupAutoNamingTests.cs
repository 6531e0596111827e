using Brimelio.Manager.Common;
using Xunit;

namespace MgrLib.Tests
{
    public class GroupAutoNamingTests
    {
        [Fact]
        public void LongMacNameOfWindowsClientIsCutToFifteen()
        {
            // "ABCDEFGHIJ-" and 8 MAC characters make 19; the name keeps fewer MAC characters.
            GroupAutoNamingSettings settings = new GroupAutoNamingSettings(1, "ABCDEFGHIJ-<mac:8>");
            ThinClient client = new ThinClient("id1") { MAC = "0A1B2C3D4E5F", Platform = ClientPlatform.Windows };
            Assert.Equal("ABCDEFGHIJ-4E5F", settings.GetEffectiveName(client));
        }
    }
}
