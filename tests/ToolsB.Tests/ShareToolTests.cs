using System.IO;
using System.Windows.Forms;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using MgrShare;
using Xunit;

namespace ToolsB.Tests
{
    public class ShareToolTests
    {
        [Fact]
        public void ApplySharesTheFolderChecksItAndSavesTheSettings()
        {
            string folder = Ui.TempDir();
            string existing;
            if (NetShare.Exists("ImageStore", out existing))
                NetShare.Delete("ImageStore");
            try
            {
                Ui.Run(() =>
                {
                    using (var form = new MgrShareForm())
                    {
                        form.Show();
                        Ui.Field<TextBox>(form, "sharePathTexBox").Text = folder;
                        Ui.Field<TextBox>(form, "usernameTextBox").Text = @".\imageuser";
                        Ui.Field<TextBox>(form, "passwordTextBox").Text = "Img-pass1";
                        Ui.Field<TextBox>(form, "confirmTextBox").Text = "Img-pass1";
                        Ui.Call(typeof(MgrShareForm), form, "applyButton_Click", null, null);
                        Assert.True(Ui.PumpUntil(() => new ShareSettings().SharePath == folder));
                    }
                });

                // The share stands for the folder, and the saved settings name it.
                Assert.True(NetShare.Exists("ImageStore", out existing));
                Assert.Equal(folder, existing);
                Assert.Equal("imageuser", new ShareSettings().FullUsername);
            }
            finally
            {
                NetShare.Delete("ImageStore");
                Directory.Delete(folder, true);
            }
        }
    }
}
