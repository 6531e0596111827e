using System.Windows.Forms;
using Brimelio.Manager.Plugins.BlueZonePlugin;
using Brimelio.Manager.Plugins.NxcVMwarePlugin;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>Plug-in dialogs' own reactions to the user's input (on the thread of the console's forms).</summary>
    [Collection("server")]
    public class FormEventTests
    {
        [Fact]
        public void BlueZonePrinterSelectsANumberBoxsTextOnEntering()
        {
            using (var form = new BzIseriesPrinterForm(new BzIPrinterSettings { TcpPort = 2323 }))
            {
                form.Show();
                var port = ConsoleDriver.Field<TextBox>(form, "tcpPortTextBox");
                port.Select(0, 0);
                port.Select();
                Assert.Equal(4, port.SelectionLength);
            }
        }

        [Fact]
        public void VMwareStoredCredentialsSwitchThePasswordBox()
        {
            using (var form = new VMwareConfigForm(new VMwareConnection { UseStoredCredentials = true }))
            {
                form.Show();
                var password = ConsoleDriver.Field<TextBox>(form, "passwordTextBox");
                Assert.True(password.Enabled);
                ConsoleDriver.Field<CheckBox>(form, "useStoredCredentialsCheckBox").Checked = false;
                Assert.False(password.Enabled);
            }
        }
    }
}
