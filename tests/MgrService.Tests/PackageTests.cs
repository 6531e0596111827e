using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Toolkit;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// Firmware, BIOS and agent packages in the image store share (a local folder shared as
    /// "ImageStore" on this machine), and Windows updates, sysprep and auto-naming settings in the
    /// database, as the console lists, adds, reads and deletes them.
    /// </summary>
    [Collection("server")]
    public class PackageTests : IDisposable
    {
        // The share the fixture sets before the server starts (the server reads its account once, at its start).
        private readonly string Store;
        private readonly RemotingClient client;

        public PackageTests(ServerFixture server)
        {
            Store = server.Store;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void PackagesAndClientSettings()
        {
            Assert.True(client.Share_Exists());

            // Windows client updates.
            Assert.True(client.WinClientUpdate_Save(new WinUpdate { Name = "Patch1", UpdateFile = "patch1.msu", CommandLine = "wusa patch1.msu /quiet" }));
            Assert.True(client.WinClientUpdate_Exists("Patch1"));
            Assert.Contains(client.WinClientUpdate_GetList(), u => u.Name == "Patch1");
            Assert.Equal("patch1.msu", client.WinClientUpdate_Get("Patch1").UpdateFile);
            Assert.True(client.WinClientUpdate_Remove("Patch1"));
            Assert.False(client.WinClientUpdate_Exists("Patch1"));

            // Sysprep settings.
            Assert.True(client.Sysprep_SaveSettings("Lab", "<unattend/>"));
            Assert.Contains("Lab", client.Sysprep_EnumerateSettings());
            Assert.Equal("<unattend/>", client.Sysprep_GetSettings("Lab"));
            Assert.True(client.Sysprep_RemoveSettings("Lab"));
            Assert.False(client.Sysprep_SettingsExist("Lab"));

            // Auto-naming by MAC.
            Assert.True(client.AutoNaming_AddSettings(new AutoNamingSettings { Mac = "0A1B2C3D4E60", NewName = "lab-pc-1" }));
            Assert.Contains(client.AutoNaming_GetList(), a => a.Mac == "0A1B2C3D4E60");
            Assert.Equal("lab-pc-1", client.AutoNaming_Get("0A1B2C3D4E60").NewName);
            Assert.True(client.AutoNaming_Remove("0A1B2C3D4E60"));
            Assert.Null(client.AutoNaming_Get("0A1B2C3D4E60"));

            // Firmware: a package file in the share is installed into the HTTP root, listed, removed.
            string content = Path.Combine(Store, "fw");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, "rootfs.img"), "image");
            Process.Start("tar", $"-czf \"{Path.Combine(Store, "TZX_9.0.1.tar")}\" -C \"{content}\" rootfs.img").WaitForExit();
            Assert.True(client.Firmware_Install("TZX_9.0.1.tar"));
            Assert.Contains(client.Firmware_EnumInstalled(), f => f.Name == "TZX_9.0.1");
            Assert.True(client.Firmware_IsInstalled("TZX_9.0.1"));
            Assert.True(client.Firmware_Remove("TZX_9.0.1"));
            Assert.False(client.Firmware_IsInstalled("TZX_9.0.1"));

            // BIOS: a BIOS file is moved into the repository (made by the first listing) and its manifest.
            Assert.DoesNotContain(client.Bios_EnumInstalled(), b => b.Name == "tz5000.bin");
            File.WriteAllText(Path.Combine(Store, "tz5000.bin"), "BIOS $V:1.2.3.4$TZ-5000$ end\n");
            Assert.True(client.Bios_Install("tz5000.bin"));
            Assert.Contains(client.Bios_EnumInstalled(), b => b.Name == "tz5000.bin");
            Assert.True(client.Bios_IsInstalled("tz5000.bin"));
            Assert.True(client.Bios_Remove("tz5000.bin"));
            Assert.False(client.Bios_IsInstalled("tz5000.bin"));

            // Agent packages: the versioned files of the share's XtaPackages folder.
            string versioned = typeof(object).Assembly.Location;
            Directory.CreateDirectory(Path.Combine(Store, "XtaPackages"));
            File.Copy(versioned, Path.Combine(Store, "XtaPackages", "XtaSetup.exe"));
            File.WriteAllText(Path.Combine(Store, "XtaPackages", "readme.txt"), "no version");
            Assert.Equal(new[] { "XtaSetup.exe" }, client.Xta_EnumeratePackages());
            Assert.Equal(FileVersionInfo.GetVersionInfo(versioned).FileVersion, client.Xta_GetLatestVersion());
        }

        [Fact]
        public void ABiosInstallFromAUncPathOnThisMachineOutsideTheShareLeavesTheFile()
        {
            string file = Path.Combine(Path.GetDirectoryName(Store), "notes.txt");
            File.WriteAllText(file, "not a BIOS file");
            Assert.False(client.Bios_InstallFromUnc(@"\\localhost" + file.Replace('/', '\\'), "", ""));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void FileVersionsOfAShareFolderAreListed()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Store, "Versions")).FullName;
            File.Copy(typeof(object).Assembly.Location, Path.Combine(folder, "tool.exe"), true);
            var infos = client.Share_GetFileVersionInfos(folder, "*", SearchOption.TopDirectoryOnly);
            Assert.EndsWith("tool.exe", Assert.Single(infos).FileName);
        }

        [Fact]
        public void AutoNamingKeepsAColonDelimitedMac()
        {
            Assert.True(client.AutoNaming_AddSettings(new AutoNamingSettings { Mac = "0A:1B:2C:3D:4E:62", NewName = "lab-pc-2" }));
            Assert.Equal("lab-pc-2", client.AutoNaming_Get("0A:1B:2C:3D:4E:62")?.NewName);
            Assert.True(client.AutoNaming_Remove("0A:1B:2C:3D:4E:62"));
        }
    }
}
