using Brimelio.Manager.Plugins.HorizonViewPlugin;
using Brimelio.Manager.Plugins.NxcVMwarePlugin;
using Brimelio.Manager.Plugins.VworkspacePlugin;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>
    /// The settings objects the plug-ins' dialogs edit: a copy compares equal to its source until
    /// a value changes, which is how the dialogs tell whether to save.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void VMwareConnectionCopyTracksChanges()
        {
            var original = new VMwareConnection { ConnectionName = "My Desk", ServerUrl = "127.0.0.1", Protocol = Brimelio.Manager.Plugins.NxcVMwarePlugin.Protocol.PCOIP };
            var copy = (VMwareConnection)original.Clone();

            Assert.Equal(original, copy);
            Assert.Equal("My_Desk", copy.SubkeyName);
            copy.RdpExperience = RdpExperience.LAN;
            Assert.NotEqual(original, copy);
        }

        [Fact]
        public void FarmSettingsCompareNamesIgnoringCase()
        {
            var farm = new FarmSettings(2) { Name = "Farm A", ServerURL = "http://127.0.0.1/", Protocol = Brimelio.Manager.Plugins.VworkspacePlugin.Protocol.HTTPS };
            var copy = (FarmSettings)farm.Clone();

            copy.Name = "FARM a";
            Assert.True(farm == copy);
            copy.FarmID = 3;
            Assert.True(farm != copy);
        }

        [Fact]
        public void HorizonRdpCopyTracksTheAudioSwitch()
        {
            var rdp = new HorizonRdpSettings();
            var copy = (HorizonRdpSettings)rdp.Clone();

            Assert.Equal(rdp, copy);
            copy.AudioRedirectionEnable = !rdp.AudioRedirectionEnable;
            Assert.NotEqual(rdp, copy);
        }

        [Fact]
        public void HorizonConfigFileReadsBackTheApplicationName()
        {
            var lines = new HorizonConnectionSettings { ConnectionName = "App A", ServerURL = "127.0.0.1", ApplicationName = "Calc" }.GenerateConfigFileLines(new System.Version(5, 0));

            Assert.Equal("Calc", HorizonConnectionSettings.Parse("App A", lines).ApplicationName);
        }

        [Fact]
        public void HorizonPoliciesCloneIsDeep()
        {
            var policies = new HorizonClientPolicies { HelpURL = "http://127.0.0.1/help" };
            var copy = (HorizonClientPolicies)policies.Clone();

            Assert.Equal(policies, copy);
            Assert.NotSame(policies.PcoipSettings, copy.PcoipSettings);
            copy.HelpURL = "http://127.0.0.1/other";
            Assert.NotEqual(policies, copy);
        }
    }
}

namespace PluginsA.Tests
{
    using Brimelio.Manager.Plugins.Linux_v10_Plugin.TimeConfig;

    public class TimeZoneTests
    {
        [Fact]
        public void ZoneTabParsesSortedWithLinks()
        {
            string tab = "DE;\t+5230+01322;\tEurope/Berlin;\t;\t+01:00;\t+02:00;\t\r\n" +
                         "AT;\t+4813+01620;\tEurope/Vienna;\tAustria;\t+01:00;\t+02:00;\tLink to Europe/Berlin\r\n" +
                         "AD;\t+4230+00131;\tEurope/Andorra;\t;\t+01:00;\t+02:00;\t\r\n";

            var zones = ObderenTimeZone.ParseZoneTab(tab);

            Assert.Equal(new[] { "Europe/Andorra", "Europe/Berlin", "Europe/Vienna" }, zones.ConvertAll(z => z.Name));
            Assert.Equal("Europe/Berlin", zones[2].Value);
            Assert.Equal("Austria", zones[2].Comment);
            Assert.Equal("Europe/Berlin", zones[1].Value);
        }
    }
}

namespace PluginsA.Tests
{
    using Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig;

    public class DisplayStatusTests
    {
        [Fact]
        public void GenerateConfigTwiceGivesTheSameOutputs()
        {
            var status = new DisplayStatus(1, 0) { OutputsCount = 2 };

            Assert.Equal(2, status.GenerateConfig().Outputs.Count);
            Assert.Equal(2, status.GenerateConfig().Outputs.Count);
            Assert.Empty(status.Outputs);
        }
    }
}
