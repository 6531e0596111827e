using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimelio.Manager.PelteVel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>Firmware, BIOS and agent packages; a Windows client's auto-login, processes and update packages.</summary>
    [Collection("site")]
    public class PackageWindowsTests
    {
        private readonly SiteFixture site;
        public PackageWindowsTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task PackagesAndWindowsClient()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6701", "win-one", "127.0.0.26"))
            {
                var fw = await s.Json("BrimelioMgr/GetInstalledFirmware");
                Assert.True((bool)fw["noFirmware"]);
                Assert.False((bool)(await s.Json("BrimelioMgr/FirmwareExists", ("fwName", "fw-1.0")))["exists"]);
                Assert.Equal("ERROR", (string)(await s.Json("BrimelioMgr/FirmwareIsValidName", ("fwName", "fw-1.0")))["status"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GetXTAList"))["Result"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/GetLatestXTA"))["Result"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/BiosGetInsalled", ("tcId", d.Id)))["status"]);
                Assert.Empty((await s.Json("BrimelioMgr/WindowsGetUpdateList"))["WinUpdateList"]);

                await d.Adopt(site, s);
                Assert.False((bool)(await s.Json("BrimelioMgr/WindowsGetAutoLoginInfo", ("tcId", d.Id)))["bFastAutologon"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WindowsSetAutoLoginInfo", ("tcId", d.Id), ("args", "True"), ("args", "False"), ("args", "WORKGROUP"), ("args", "kiosk"), ("args", "pw")))["result"]);
                Assert.Equal("Succeeded", (string)(await d.WaitForJob(s, "SET_AUTO_LOGON_INFO"))["StatusText"]);
                Assert.Equal("kiosk", d.Get(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "DefaultUserName"));
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WindowsGetProcessList", ("tcId", d.Id)))["Result"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/WindowsGetAutoLoginInfo", ("tcId", d.Id)))["Result"]);
                await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id));
            }
        }

        [Fact]
        public async Task SysprepSettingsAreListedAndSavedForAWindowsClient()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6702", "win-two", "127.0.0.27"))
            {
                await d.Register(site, s);
                // The page shows the client's default settings, and saves them edited under a new name.
                var setting = (JObject)(await s.Json("BrimelioMgr/WindowsSysprepGetAllSettings", ("tcId", d.Id)))["lstDisplaySettings"].Single();
                Assert.Equal("Default", (string)setting["Name"]);
                setting["Name"] = "Lab";
                setting["Display_ColorDepth"] = 16;
                // The depth is stored with a resolution only.
                setting["Display_HorzResolution"] = 1024;
                setting["Display_VertResolution"] = 768;
                // A zone with daylight saving time, saved with the automatic change off.
                setting["Timezone_TimeZone"] = "CET";
                setting["Timezone_AutoDaylightTime"] = false;
                Assert.True((bool)(await s.Json("BrimelioMgr/WindowsSysprepAddSetting", ("tcId", d.Id), ("windowsSysprepSetting", setting.ToString())))["result"]);
                var saved = (await s.Json("BrimelioMgr/WindowsSysprepGetAllSettings", ("tcId", d.Id)))["lstDisplaySettings"].Single(x => (string)x["Name"] == "Lab");
                Assert.Equal(16, (int)saved["Display_ColorDepth"]);
                Assert.Equal("CET", (string)saved["Timezone_TimeZone"]);
                Assert.False((bool)saved["Timezone_AutoDaylightTime"]);
                await s.Json("BrimelioMgr/WindowsSysprepRemoveSetting", ("winSysprepName", "Lab"));
                await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id));
            }
        }

        [Fact]
        public async Task InstalledBiosReadsAsInstalled()
        {
            using (var s = site.SignIn())
            {
                // The first listing makes the BIOS repository; a BIOS file in the share is installed into it.
                await s.Json("BrimelioMgr/BiosGetInsalled");
                File.WriteAllText(Path.Combine(site.Store, "tz5001.bin"), "BIOS $V:1.2.3.4$TZ-5000$ end\n");
                Assert.True((bool)(await s.Json("BrimelioMgr/BiosInstall", ("biosPackageName", "tz5001.bin")))["installed"]);
                Assert.True((bool)(await s.Json("BrimelioMgr/BiosIsInstalled", ("biosName", "tz5001.bin")))["isInstalled"]);
                Assert.True((bool)(await s.Json("BrimelioMgr/BiosRemove", ("biosName", "tz5001.bin")))["removed"]);
            }
        }

        [Fact]
        public async Task SysprepTimeZoneIsSavedWithAutomaticDaylightTime()
        {
            using (var s = site.SignIn())
            using (var d = new Device("02AB34CD6703", "win-three", "127.0.0.28"))
            {
                await d.Register(site, s);
                async Task<JToken> Saved() => (await s.Json("BrimelioMgr/WindowsSysprepGetAllSettings", ("tcId", d.Id)))["lstDisplaySettings"].Single(x => (string)x["Name"] == "Auto");
                var setting = (JObject)(await s.Json("BrimelioMgr/WindowsSysprepGetAllSettings", ("tcId", d.Id)))["lstDisplaySettings"].Single();
                setting["Name"] = "Auto";
                setting["Timezone_TimeZone"] = "CET";
                setting["Timezone_AutoDaylightTime"] = true;
                Assert.True((bool)(await s.Json("BrimelioMgr/WindowsSysprepAddSetting", ("tcId", d.Id), ("windowsSysprepSetting", setting.ToString())))["result"]);
                Assert.Equal("CET", (string)(await Saved())["Timezone_TimeZone"]);
                setting["Timezone_TimeZone"] = "EET";
                Assert.True((bool)(await s.Json("BrimelioMgr/WindowsSysprepUpdateSetting", ("tcId", d.Id), ("windowsSysprepSetting", setting.ToString())))["SettingsExists"]);
                Assert.Equal("EET", (string)(await Saved())["Timezone_TimeZone"]);
                Assert.True((bool)(await Saved())["Timezone_AutoDaylightTime"]);
                await s.Json("BrimelioMgr/WindowsSysprepRemoveSetting", ("winSysprepName", "Auto"));
                await s.Json("BrimelioMgr/DeleteClient", ("tcIdList", d.Id));
            }
        }

        [Fact]
        public async Task AgentPackageIsInstalledIntoTheRepositoryOrRefused()
        {
            using (var s = site.SignIn())
            {
                // A versioned program stands for the agent's setup; a text file is no package.
                string package = Path.Combine(site.Server.WorkDir, "XtaSetup.exe"), text = Path.Combine(site.Server.WorkDir, "notes.txt");
                File.Copy(typeof(object).Assembly.Location, package, true);
                File.WriteAllText(text, "no version");
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/InstallXTAPackage", ("uncPath", package)))["Msg"]);
                Assert.Contains((await s.Json("BrimelioMgr/GetXTAList"))["XTAList"], p => Path.GetFileName((string)p["FileName"]) == "XtaSetup.exe");
                Assert.True((bool)(await s.Json("BrimelioMgr/WindowsRemoveXTAPackage", ("packageName", "XtaSetup.exe")))["PackageFolderDeleted"]);
                Assert.False(File.Exists(Path.Combine(site.Store, "XtaPackages", "XtaSetup.exe")));
                Assert.DoesNotContain((await s.Json("BrimelioMgr/GetXTAList"))["XTAList"], p => Path.GetFileName((string)p["FileName"]) == "XtaSetup.exe");
                var refused = await s.Json("BrimelioMgr/InstallXTAPackage", ("uncPath", text));
                Assert.Equal("ERROR", (string)refused["Msg"]);
                Assert.Contains("notes.txt", (string)refused["Error"]);
            }
        }
    }
}
