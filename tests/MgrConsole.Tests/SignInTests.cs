using System;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using MgrService.Tests;
using Xunit;

namespace MgrConsole.Tests
{
    /// <summary>Sign-in: the console signed in through its connection dialog (ConsoleFixture); a bad password is refused.</summary>
    [Collection("console")]
    public class SignInTests
    {
        private readonly ConsoleFixture c;

        public SignInTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void BadPasswordIsRefused()
        {
            DialogResult result = DialogResult.None;
            IAsyncResult shown = c.Begin(() => { using (var d = new RemotingConnectionDialog(null, true)) result = d.ShowDialog(c.Window); });
            RemotingConnectionDialog dialog = c.RemotingConnectionDialog();
            c.SignIn(dialog, "wrong-pass");
            TextBox message = c.Ui(() => ConsoleFixture.Find<TextBox>(dialog, "messageTextBox"));
            ConsoleFixture.Until(() => c.Ui(() => message.Visible), "the refusal");
            Assert.Contains("Failed to authenticate", c.Ui(() => message.Text));
            c.Ui(() => ConsoleFixture.Find<Button>(dialog, "messageCancelButton").PerformClick());
            c.Wait(shown);
            Assert.Equal(DialogResult.Cancel, result);
        }
    }
}
