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

        [Fact]
        public void DomainOuWithCommasReadsBackFromCsv()
        {
            GroupAutoNamingSettings settings = new GroupAutoNamingSettings(1, "LAB-<index>", true, "corp.local", "OU=Thin,DC=corp,DC=local", "joiner", "secret") { GroupName = "Lab, 2nd floor" };
            Assert.True(GroupAutoNamingSettings.TryParse(settings.ToCsvString(), out GroupAutoNamingSettings read));
            Assert.Equal("Lab, 2nd floor", read.GroupName);
            Assert.Equal("OU=Thin,DC=corp,DC=local", read.DomainOu);
            Assert.Equal("joiner", read.Username);
        }

        [Fact]
        public void DomainOuAndUserWithoutPasswordReadBackFromCsv()
        {
            GroupAutoNamingSettings settings = new GroupAutoNamingSettings(1, "LAB-<index>", true, "corp.local", "OU=Thin", "joiner");
            Assert.True(GroupAutoNamingSettings.TryParse(settings.ToCsvString(), out GroupAutoNamingSettings read));
            Assert.Equal("OU=Thin", read.DomainOu);
            Assert.Equal("joiner", read.Username);
        }
    }
}
