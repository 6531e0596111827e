using Brimelio.Manager.Plugins.XmlConfig;

namespace Brimelio.Manager.Plugins.XmlConfigPlugin
{
    /// <summary>
    /// A settings field of the XmlConfigForm: the value it shows and whether it must be filled.
    /// </summary>
    public interface IXmlConfigField
    {
        string Value { get; set; }
        bool Required { get; }
        bool ValidateField();
    }

    /// <summary>
    /// A control that edits one property of the configuration and follows its conditions.
    /// </summary>
    public interface IXmlConfigControl
    {
        XPropProperty Property { get; set; }
        void SetBindings();
        XPropProperty GetXProperty();
    }
}
