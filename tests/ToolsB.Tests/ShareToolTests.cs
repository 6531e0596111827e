using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using MgrService.Tests;
using MgrShare;
using Tools.Tests;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ToolsB.Tests
{
    public class ShareToolTests
    {
        /// <summary>
        /// Runs before any other code of this assembly: Mono keeps HKEY_LOCAL_MACHINE, where the
        /// share stand-in (NetShare) keeps its share table and ShareSettings its values, in the
        /// folder MONO_REGISTRY_PATH names. Each run of these tests gets a folder of its own, so
        /// shares other runs leave don't meet this one; it goes when the run ends.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OwnRegistry()
        {
            string registry = Path.Combine(Path.GetTempPath(), "toolsb-registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(registry, true); } catch { } };
        }

        [Fact]
        public void Apply_SharesTheFolder_ChecksItCanBeReached_AndSavesTheSettings()
        {
            string folder = Ui.TempDir();
            try
            {
                Assert.False(NetShare.Exists("ImageStore"));
                Ui.Run(() =>
                {
                    using (var form = new MgrShareForm())
                    {
                        form.Show();
                        Ui.Get<TextBox>(form, "sharePathTexBox").Text = folder;
                        Ui.Get<TextBox>(form, "usernameTextBox").Text = @".\imageuser";
                        Ui.Get<TextBox>(form, "passwordTextBox").Text = "Img-pass1";
                        Ui.Get<TextBox>(form, "confirmTextBox").Text = "Img-pass1";
                        Ui.Get<Button>(form, "applyButton").PerformClick();
                        Assert.True(Ui.PumpUntil(() => new ShareSettings().SharePath == folder));
                    }
                });

                // The share stands for the folder, and the saved settings name it and the account.
                Assert.True(NetShare.Exists("ImageStore", out string shared));
                Assert.Equal(folder, shared);
                Assert.True(NetPath.IsReachable($@"\\{System.Net.Dns.GetHostName()}\ImageStore"));
                var saved = new ShareSettings();
                Assert.Equal("imageuser", saved.FullUsername);
                Assert.Equal("Img-pass1", saved.Password);
            }
            finally
            {
                NetShare.Delete("ImageStore");
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void APasswordSavedFromTheServersFolderIsReadByTheServer()
        {
            string directory = Environment.CurrentDirectory;
            using (var server = new ServerFixture())
            {
                try
                {
                    // The share tool as the README starts it: built into the server's folder and started
                    // there (the fixture's working folder). A new start reads its settings afresh from
                    // that folder's MgrSettings.json, whose seed keys the password: this process's are dropped.
                    var tool = Assembly.LoadFrom(Path.Combine(server.WorkDir, "MgrShare.exe"));
                    typeof(MgrSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    NetShare.Delete("ImageStore");
                    Ui.Run(() =>
                    {
                        using (var form = (Form)Activator.CreateInstance(tool.GetType("MgrShare.MgrShareForm")))
                        {
                            form.Show();
                            Ui.Get<TextBox>(form, "sharePathTexBox").Text = server.Store;
                            Ui.Get<TextBox>(form, "usernameTextBox").Text = @".\imageuser";
                            Ui.Get<TextBox>(form, "passwordTextBox").Text = "Img-pass2";
                            Ui.Get<TextBox>(form, "confirmTextBox").Text = "Img-pass2";
                            Ui.Get<Button>(form, "applyButton").PerformClick();
                            Assert.True(Ui.PumpUntil(() => new ShareSettings().FullUsername == "imageuser"));
                        }
                    });
                    // Mono writes registry changes to disk later (at the tool's exit); the server reads them from there.
                    using (var key = Registry.LocalMachine.OpenSubKey(ShareSettings.REG_SHARE_KEY)) key.Flush();

                    var client = server.SignIn();
                    Assert.Equal("Img-pass2", client.Share_GetPassword());
                    client.Close();
                }
                finally
                {
                    NetShare.Delete("ImageStore");
                    Environment.CurrentDirectory = directory;
                }
            }
        }
    }
}
