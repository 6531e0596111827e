using System.Linq;
using System.Threading.Tasks;
using MgrService.Tests;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>XML configuration templates and the HtmlGui applet values (get_values / set_values through XMLRegKeyWrapper).</summary>
    [Collection("site")]
    public class TemplateConfigTests
    {
        private readonly SiteFixture site;
        public TemplateConfigTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task TemplatesAreAnsweredToAGetRequest()
        {
            using (var s = site.SignIn())
            {
                var answer = JToken.Parse(await (await s.Get("BrimelioMgr/GetTemplates")).Content.ReadAsStringAsync());
                Assert.Equal("OK", (string)answer["Result"]);
            }
        }

        [Fact]
        public async Task TemplateAppletValuesReadAndWrittenThroughHtmlGui()
        {
            using (var s = site.SignIn())
            {
                var created = await s.Json("BrimelioMgr/TCConfig_GenerateNewTemplate", ("model", "TX-1"), ("templateName", "tpl-web"), ("desc", "web test"));
                Assert.Equal("OK", (string)created["Status"]);
                string uid = (string)created["TemplateUid"];

                // The template's stored applet, as a client's pulled configuration leaves it (the device stand-in pulls none).
                using (var c = new MySqlConnection(ServerFixture.DB + ";DATABASE=BrimelioMgr;Pooling=false"))
                {
                    c.Open();
                    var cmd = new MySqlCommand("INSERT INTO xmlregdata (keyid, name, path, md5, value) SELECT id, 'config.xml', 'user/system/datetime/config.xml', MD5(@v), @v FROM xmlconfigobject WHERE uid = @uid", c);
                    cmd.Parameters.AddWithValue("@uid", uid);
                    cmd.Parameters.AddWithValue("@v", "<config><attr><name>Time and Date</name><configName>datetime</configName></attr>" +
                        "<value><name>timezone</name><selectedValue>UTC</selectedValue></value><value><name>customtime</name><selectedValue>false</selectedValue></value></config>");
                    Assert.Equal(1, cmd.ExecuteNonQuery());
                }

                var applets = await s.Json("BrimelioMgr/TCConfig_GetApplets", ("tcIdOrUid", uid));
                var applet = applets["XmlConfigObjectList"].Single();
                Assert.Equal("datetime", (string)applet["GuiName"]);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/TCConfig_EditConfigVars", ("tcIdOrUid", uid), ("regKeyId", (string)applet["Id"])))["Status"]);

                async Task<JToken> Values() => JToken.Parse(await (await s.Get("BrimelioMgrHtmlGui/Index?get_values=true")).Content.ReadAsStringAsync());
                var values = await Values();
                Assert.Equal("UTC", (string)values["Data"]["data"]["timezone"]);

                var set = JToken.Parse(await (await s.Post("BrimelioMgrHtmlGui/SetValues", ("data", "{\"timezone\":\"Europe/Berlin\",\"customtime\":\"true\"}"))).Content.ReadAsStringAsync());
                Assert.Equal("OK", (string)set["Data"]["message"]);
                Assert.Equal("Europe/Berlin", (string)(await Values())["Data"]["data"]["timezone"]);
                Assert.Contains("Europe/Berlin", (string)(await s.Json("BrimelioMgr/TCConfig_GetKeys", ("uid", uid)))["XmlDictionary"]["user/system/datetime/config.xml"]);
            }
        }

        [Fact]
        public void VpnProfileIdentifierIsReadAsTextAndItsFlagAsBoolean()
        {
            // A stored VPN client applet, read as the HtmlGui get_values reads it.
            var key = new XMLRegKeyWrapper.XMLRegKey("<config><attr><name>VPN Client</name><configName>cisco</configName></attr>" +
                "<value><name>Profile</name><selectedValue>corp</selectedValue></value><value><name>UseProfile</name><selectedValue>True</selectedValue></value></config>");
            var values = JObject.Parse(key.GetAllValuesJsonNameValue());
            Assert.Equal("corp", (string)values["Profile"]);
            Assert.Equal("true", (string)values["UseProfile"]);
        }
    }
}
