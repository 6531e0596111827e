using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Toolkit;
using CmDevice;
using MgrService.Tests;
using Microsoft.Win32;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Configuration of a Linux thin client (the Linux device stand-in, LinuxLoopbackDevice): its configuration retrieved and sent, a template generated from it and applied to it; the device jobs and the firmware job on it; the configuration, template and rename jobs on a WinCE one.</summary>
    [Collection("console")]
    public class LinuxClientTests
    {
        private const string DisplayKey = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Display";
        private readonly ConsoleFixture c;

        public LinuxClientTests(ConsoleFixture c) => this.c = c;

        /// <summary>A Linux client with a display colour and a files archive, registered; its node in the thin-client tree (made first, so that the server pulls no first configuration on its own) holds its stored configuration.</summary>
        private ThinClient Start(LinuxLoopbackDevice device, string name, string color, out int group)
        {
            group = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, name, device.Id, "", "");
            device.Write("sessions.conf", "[HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Display]\nColor=1" + color + "\n");
            string files = Path.Combine(device.Dir, "tmp", "config", "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(files, "note.txt"), "kept");
            using (var archive = new TarGzArchive(Path.Combine(device.Dir, "files.tar.gz")))
                Assert.True(archive.CreateFrom(Path.Combine(device.Dir, "tmp")));
            Directory.Delete(Path.Combine(device.Dir, "tmp"), true);
            return device.Register(c.Client);
        }

        private RegistryValue Color(int group) => c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(group, DisplayKey), "Color");

        [Fact]
        public void LinuxClientConfigurationRetrievedAndSent()
        {
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4200", "ltc-config", "127.0.0.42"))
            {
                ThinClient tc = Start(device, "ltc-config", "green", out int gid);
                c.ClickClient(tc);
                c.Press("tcRetrieveCfgToolStripButton");
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.PULL_CFG), "the retrieved configuration");
                Assert.Equal("green", Color(gid).Value);

                // A new colour, and a wallpaper from the share's wallpapers as the desktop properties name it.
                c.Client.Reg_SetValue(c.Client.ClientCfg_FindExistingRegKey(gid, DisplayKey), RegistryValueKind.String, "Color", "yellow");
                Directory.CreateDirectory(Path.Combine(c.Store, "wallpapers"));
                File.WriteAllText(Path.Combine(c.Store, "wallpapers", "ltc.jpg"), "jpeg");
                c.Client.Reg_SetValue(c.Client.Reg_CreateKey(c.Client.ClientCfg_FindExistingRegKey(gid, "properties"), "display"), RegistryValueKind.String, "wallpaper", "ltc.jpg");
                c.ClickClient(tc);
                c.Modal<RebootOpForm>(() => c.Press("tcSendCfgToolStripButton"), f => Press(f, "bProceed"));
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.PUSH_CFG), "the sent configuration");
                Assert.Contains("Color=1yellow", device.Read("sessions.conf"));
                using (var archive = new TarGzArchive(Path.Combine(device.Dir, "files.tar.gz")))
                    Assert.Equal(new[] { "tmp/config/files/ltc.jpg", "tmp/config/files/note.txt" }, archive.List().OrderBy(n => n));
                Assert.Contains("reboot", device.Commands);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void TemplateGeneratedFromALinuxClientAndAppliedToIt()
        {
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4300", "ltc-template", "127.0.0.43"))
            {
                ThinClient tc = Start(device, "ltc-template", "red", out int gid);

                // Generate (clone): the template's name typed in the dialog; the client's configuration retrieved first.
                c.ClickClient(tc, MouseButtons.Right);
                IAsyncResult generate = c.Begin(() => c.Press("tcGenCfgTemplateToolStripMenuItem"));
                CfgTemplateDlg dlg = c.WaitFor<CfgTemplateDlg>();
                c.Ui(() => { Find<TextBox>(dlg, "nameTextBox").Text = "ltpl"; Press(dlg, "okButton"); });
                Assert.Contains("retrieve the client's configuration now", c.Answer(DialogResult.Yes));
                c.Wait(generate);
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.GENERATE_CFG_TEMPLATE), "the generated template");
                int tpl = c.Client.ConfigGroup_FindTemplateId("ltpl");
                Assert.Equal("red", Color(tpl).Value);
                c.Client.Reg_SetValue(c.Client.ClientCfg_FindExistingRegKey(tpl, DisplayKey), RegistryValueKind.String, "Color", "purple");

                // Apply to the client's stored configuration (sending it is the send job's part).
                c.ClickClient(tc, MouseButtons.Right);
                IAsyncResult apply = c.Begin(() => c.Press("tcApplyCfgTemplateToolStripMenuItem"));
                CfgTemplateDlg pick = c.WaitFor<CfgTemplateDlg>(f => Field<ObjectListView>(f, "templatesObjectListView").Objects?.Cast<IConfigObject>().Any(t => t.Name == "ltpl") == true);
                c.Ui(() =>
                {
                    ObjectListView list = Field<ObjectListView>(pick, "templatesObjectListView");
                    list.SelectObject(list.Objects.Cast<IConfigObject>().Single(t => t.Name == "ltpl"));
                    Press(pick, "okButton");
                });
                CloneTargetDlg target = c.WaitFor<CloneTargetDlg>();
                c.Ui(() => { target.PushImmediately = false; target.DialogResult = DialogResult.OK; });
                c.Wait(apply);
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.APPLY_CFG_TEMPLATE), "the applied template");
                Assert.Equal("purple", Color(gid).Value);
                c.Client.ConfigGroup_DeleteGroup(tpl);
                Directory.Delete(Path.Combine(ServerFixture.ServerDir, "repository", "_templates", "ltpl"), true);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }

        /// <summary>Runs the job on the device's client through the server and checks that it succeeded.</summary>
        private void Succeeds(LinuxLoopbackDevice device, ThinClientOperationType type, params string[] args)
        {
            ThinClientOperation op = LoopbackDevice.WaitForOp(c.Client, c.Client.RPC_BeginCall(device.Id, type, args));
            Assert.True(op.Status == ThinClientOperationStatus.SUCCEEDED, type + ": " + op.Status + ", " + op.Message);
        }

        [Fact]
        public void LinuxClientRenamedRestartedResetAndShadowed()
        {
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4700", "ltc-jobs", "127.0.0.47"))
            {
                int gid = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, "ltc-jobs", device.Id, "", "");
                device.Write("sessions.conf", "[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network]\nHOSTNAME=1ltc-jobs\n");
                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.SET_COMPUTER_NAME, "ltc-renamed", "False");
                Assert.Contains("HOSTNAME=1ltc-renamed", device.Read("sessions.conf"));
                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.SYSTEM_SHUTDOWN, "True");
                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.SYSTEM_SHUTDOWN, "False");
                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.START_SHADOWING);
                Succeeds(device, ThinClientOperationType.STOP_SHADOWING);
                // A factory reset waits for the client to go offline, which a loopback address never does (it answers ping).
                c.Client.RPC_BeginCall(device.Id, ThinClientOperationType.FACTORY, new[] { "False" });
                Until(() => device.Commands.Contains("defpar"), "the factory reset");
                Assert.Equal(new[] { "freeze", "reboot", "reboot", "poweroff", "startrfb", "stoprfb", "defpar" }, device.Commands);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void FirmwareJobUpgradesALinuxClient()
        {
            Directory.CreateDirectory(Path.Combine(c.Store, "fw-905"));
            File.WriteAllText(Path.Combine(c.Store, "fw-905", "TBT-4810"), "image 9.0.5");
            Process.Start("tar", $"-czf \"{Path.Combine(c.Store, "TZX_9.0.5.tar")}\" -C \"{Path.Combine(c.Store, "fw-905")}\" TBT-4810").WaitForExit();
            Assert.True(c.Client.Firmware_Install("TZX_9.0.5.tar"));
            // The agent fetches the firmware from the server's address: its loopback adapter's.
            string settingsFile = Path.Combine(c.Server.WorkDir, "MgrSettings.json"), settings = File.ReadAllText(settingsFile);
            File.WriteAllText(settingsFile, settings.Replace("{", "{ \"SelectedNetworkAdapter\": \"lo\","));
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4600", "ltc-upgrade", "127.0.0.46"))
            {
                int gid = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, "ltc-upgrade", device.Id, "", "");
                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.FW_UPGRADE, "TZX_9.0.5");
                Assert.Equal("image 9.0.5", device.Read(Path.Combine("firmware", "TZX_9.0.5", "TBT-4810")));
                Assert.Contains("reboot", device.Commands);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
            File.WriteAllText(settingsFile, settings);
            Assert.True(c.Client.Firmware_Remove("TZX_9.0.5"));
        }

        [Fact]
        public void WinCEClientConfigurationRetrievedSentCopiedAndRenamed()
        {
            const string Display = @"registry.reg\HKEY_LOCAL_MACHINE\Software\Display";
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4800", "wce-config", "127.0.0.48", "WTC-1000"))
            {
                int gid = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.WinCE, ConfigGroupType.ThinClient, "wce-config", device.Id, "", "");
                device.Write(Path.Combine("windows", "registry.reg"), "[HKEY_LOCAL_MACHINE\\Ident]\r\n\"Name\"=\"wce-config\"\r\n[HKEY_LOCAL_MACHINE\\Software\\Display]\r\n\"Color\"=\"green\"\r\n");
                Assert.Equal(ClientPlatform.WinCE, device.Register(c.Client).Platform);
                Succeeds(device, ThinClientOperationType.PULL_CFG);
                Assert.Equal("green", c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(gid, Display), "Color").Value);

                c.Client.Reg_SetValue(c.Client.ClientCfg_FindExistingRegKey(gid, Display), RegistryValueKind.String, "Color", "yellow");
                Succeeds(device, ThinClientOperationType.PUSH_CFG);
                Assert.Contains("\"Color\"=\"yellow\"", device.Read(Path.Combine("windows", "registry.reg")));
                Assert.Contains("reboot", device.Commands);

                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.GENERATE_CFG_TEMPLATE, "wtpl", "True", "False");
                int tpl = c.Client.ConfigGroup_FindTemplateId("wtpl");
                Assert.Equal("yellow", c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(tpl, Display), "Color").Value);

                device.Register(c.Client);
                Succeeds(device, ThinClientOperationType.SET_COMPUTER_NAME, "wce-renamed", "False");
                Assert.Contains("\"Name\"=\"wce-renamed\"", device.Read(Path.Combine("windows", "registry.reg")));
                c.Client.ConfigGroup_DeleteGroup(tpl);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }
    }
}
