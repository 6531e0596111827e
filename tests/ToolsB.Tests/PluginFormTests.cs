using System.Windows.Forms;
using Brimelio.Manager.Plugins.BlueZonePlugin;
using Brimelio.Manager.Plugins.NxcVMwarePlugin;
using Tools.Tests;
using Xunit;

namespace ToolsB.Tests
{
    /// <summary>Plug-in dialogs' own reactions to the user's input.</summary>
    public class PluginFormTests
    {
        [Fact]
        public void BlueZonePrinterSelectsANumberBoxsTextOnEntering()
        {
            Ui.Run(() =>
            {
                using (var form = new BzIseriesPrinterForm(new BzIPrinterSettings { TcpPort = 2323 }))
                {
                    form.Show();
                    var port = Ui.Get<TextBox>(form, "tcpPortTextBox");
                    port.Select(0, 0);
                    port.Select();
                    Assert.Equal(4, port.SelectionLength);
                }
            });
        }

        [Fact]
        public void VMwareStoredCredentialsSwitchThePasswordBox()
        {
            Ui.Run(() =>
            {
                using (var form = new VMwareConfigForm(new VMwareConnection { UseStoredCredentials = true }))
                {
                    form.Show();
                    var password = Ui.Get<TextBox>(form, "passwordTextBox");
                    Assert.True(password.Enabled);
                    Ui.Get<CheckBox>(form, "useStoredCredentialsCheckBox").Checked = false;
                    Assert.False(password.Enabled);
                }
            });
        }
    }
}
