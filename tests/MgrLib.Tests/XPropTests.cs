using Brimelio.Manager.Plugins.XmlConfig;
using Xunit;

namespace MgrLib.Tests
{
    public class XPropTests
    {
        const string Definition = @"<?xml version=""1.0""?>
<!DOCTYPE xprop>
<xprop version=""0.1"">
  <enum name=""Color"">
    <enum_value name=""red"" display_name=""Red"" value=""1"" aux_value=""ff0000""/>
    <enum_value name=""blue"" value=""2""/>
  </enum>
  <configuration name=""Demo"" display_name=""Demo Connection"" key=""/demo/demo.cfg/"">
    <category name=""General"">
      <property name=""Host"" type=""string"" required=""true"">
        <description>Server address</description>
        <default_value>127.0.0.1</default_value>
      </property>
      <group name=""Look"">
        <property name=""Color"" type=""enum:Color""><property_value>blue</property_value></property>
      </group>
    </category>
  </configuration>
</xprop>";

        [Fact]
        public void ParsesDefinitionWithEnumsAndProperties()
        {
            XPropDocument doc = XPropDocument.Parse("demo_sig", Definition);

            Assert.NotNull(doc);
            XPropEnum color = doc.Enums["Color"];
            var red = (XPropEnumValue)color.Fields["RED"];
            Assert.Equal(new[] { "Red", "1", "ff0000" }, new[] { red.DisplayName, red.Value, red.AuxValue });

            XPropConfiguration config = doc.Configuration;
            Assert.Equal("Demo Connection", config.DisplayName);
            Assert.Equal(@"demo\demo.cfg", config.Key);

            var host = (XPropProperty)config.FindChild("Host", "property");
            Assert.Equal("string", host.DataType);
            Assert.Equal("127.0.0.1", host.Value);
            Assert.Equal("Server address", host.Description);
            Assert.True(host.Required);

            var colorProp = (XPropProperty)config.FindChild("Color", "property");
            Assert.Equal("enum", colorProp.DataType);
            Assert.Equal("2", colorProp.EnumValue.Value);

            // The flat collection the plug-ins hand to the server.
            XmlConfigPropertyCollection props = config.XmlConfigProperties;
            Assert.Equal("demo_sig", props.Signature);
            Assert.Equal("127.0.0.1", props.Settings["host"].Value);
            Assert.Equal("Color", props.Settings["Color"].TypeSubData);
            Assert.Equal("1", props.Enums["Color"]["red"].Value);

            // Wrong version: not an XProp definition.
            Assert.Null(XPropDocument.Parse(Definition.Replace("version=\"0.1\"", "version=\"0.2\"")));
        }

        [Fact]
        public void AuxValueGivenAsChildElementReachesTheServerCollection()
        {
            XPropDocument doc = XPropDocument.Parse("demo_sig", Definition.Replace(
                @"<enum_value name=""blue"" value=""2""/>",
                @"<enum_value name=""blue"" value=""2""><aux_value>0000ff</aux_value></enum_value>"));

            Assert.Equal("0000ff", doc.Configuration.XmlConfigProperties.Enums["Color"]["blue"].AuxValue);
        }
    }
}
