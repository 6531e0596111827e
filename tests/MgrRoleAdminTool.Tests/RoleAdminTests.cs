using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Remoting.AccessControl;
using Tools.Tests;
using Xunit;

namespace MgrRoleAdminTool.Tests
{
    /// <summary>The access-control settings dialog.</summary>
    [Collection("server")]
    public class RoleAdminTests
    {
        [Fact]
        public void AccessSettings_ChangedOnlyWhenExplicitAccessDiffers()
        {
            Ui.Run(() =>
            {
                var settings = new AccessControlSettings { ExplicitAccessOnly = false };
                using (var form = new AccessSettingsForm(settings))
                {
                    var check = form.Controls.OfType<CheckBox>().Single();

                    check.Checked = true;
                    Assert.True(form.HasChanged);
                    Assert.True(form.Settings.ExplicitAccessOnly);
                    Assert.False(settings.ExplicitAccessOnly);

                    check.Checked = false;
                    Assert.False(form.HasChanged);
                }
            });
        }
    }
}
