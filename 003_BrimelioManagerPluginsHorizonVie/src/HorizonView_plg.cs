/*
 * Declares the enumerations, XML element-name constants and settings contract that the plugin's
 * settings code shares. Most of the enums carry a TypeConverter attribute and give each member a
 * display string through EnumDisplayAttribute. DesktopProtocol and TicketSSLAuthMode carry neither
 * attribute. IHorizonSettings ties a key path to Load and Save calls that take an integer uid and
 * return a bool.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;
using System.ComponentModel.Design.Serialization;
using static System.Windows.Forms.ListView;
using System.ServiceModel;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// Numbering starts at 1, so default(TransportSessionPriority), which is 0, matches no named
    /// member.
    /// </summary>
    [TypeConverter(typeof(TransportSessionPriorityConverter))]
    [Serializable]
    public enum TransportSessionPriority
    {
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("High Priority")]
        High = 1,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Medium Priority")]
        Medium = 2,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Low Priority")]
        Low = 3,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Undefined Priority")]
        Undefined = 4
    }

    [TypeConverter(typeof(VchanModeConverter))]
    [Serializable]
    public enum VchanMode
    {
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Disable virtual channels in PCoIP sessions")]
        Option0 = 0,
        /// <summary>
        /// Value 1 is skipped, so casting a stored 1 to VchanMode yields an unnamed value that
        /// Enum.IsDefined rejects.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Disable all virtual channels other than")]
        Option2 = 2,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Enable all virtual channels other than")]
        Option3 = 3
    }


    [TypeConverter(typeof(KeyboardHookModeConverter))]
    [Serializable]
    public enum KeyboardHookMode
    {
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Apply key combinations locally")]
        ApplyLocally=0,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Send key combinations to VM")]
        SendToVm=1
    }

    [TypeConverter(typeof(DesktopLayoutConverter))]
    [Serializable]
    public enum DesktopLayout
    {
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Full Screen")]
        FullScreen =0,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Window - Large")]
        WindowLarge = 1,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Window - Small")]
        WindowSmall = 2,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Multimonitor")]
        MultiMonitor = 3
    }


    [TypeConverter(typeof(ExitBehaviorConverter))]
    [Serializable]
    public enum ExitBehavior
    {
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Shutdown")]
        shutdown=0,
        [Brimelio.Manager.Toolkit.EnumDisplayAttribute("Suspend")]
        suspend=1
    }


    [Serializable]
    public enum DesktopProtocol
    {
        PCOIP = 0,
        RDP = 1
    }

    [Serializable]
    public enum TicketSSLAuthMode
    {
        Disable = 0,
        Enable = 1,
        /// <summary>
        /// Enforce is 3, not 2, so a stored 2 maps to no named member.
        /// </summary>
        Enforce = 3
    }

    /// <summary>
    /// These are const fields, so their values are copied into every assembly that reads them, and
    /// changing one means rebuilding those assemblies.
    /// </summary>
    public static class ElementName
    {
        public const string StringTable = "stringTable";
        public const string StringElement = "string";
        public const string PresentationTable = "presentationTable";
        public const string Presentation = "presentation";
        public const string Categories = "categories";
        public const string Category = "category";
        public const string ParentCategory = "parentCategory";
        public const string Policies = "policies";
        public const string Policy = "policy";
        public const string Textbox = "textBox";
        public const string Label = "label";
        public const string ListBox = "listBox";
        public const string DropdownList = "dropdownList";
        public const string DecimalTextBox = "decimalTextBox";
        public const string DefaultValue = "defaultValue";
        public const string EnabledValue = "enabledValue";
        public const string DisabledValue = "disabledValue";
        public const string Elements = "elements";
        public const string Text = "text";
        public const string Decimal = "decimal";
        public const string Enum = "enum";
        public const string Item = "item";
        public const string Value = "value";
        public const string List = "list";
    }

    /// <summary>
    /// Inside this namespace the name ValueType resolves to this enum rather than System.ValueType.
    /// Members after Unknown number on implicitly, so Boolean is 1, Text is 2 and List is 5.
    /// </summary>
    public enum ValueType
    {
        Unknown = 0,
        Boolean,
        Text,
        Decimal,
        Enum,
        List
    }



    public interface IHorizonSettings
    {
        string KeyPath { get; }

        /// <summary>
        /// The uid passed to Load and the one passed to Save are separate arguments, so callers
        /// choose which uid each call uses.
        /// </summary>
        bool Load(int uid);

        bool Save(int uid);
    }
}
