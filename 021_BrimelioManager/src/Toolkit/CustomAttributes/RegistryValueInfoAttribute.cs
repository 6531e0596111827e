/*
 * Describes where and how a property maps to a Windows registry value. The value name is fixed at
 * construction, while key paths, value kind and the flags are optional settings, and ToString
 * renders them all as one brace-wrapped summary.
 */
using Microsoft.Win32;
using System;
using System.Text;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// Defines the information need to identify a property in terms of the Windows OS registry
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false), Serializable]
    public class RegistryValueInfoAttribute : Attribute
    {
        public readonly string ValueName;
        public string KeyPath { get; set; }
        public string SubkeyPath { get; set; }
        public RegistryValueKind ValueKind
        {
            get { return valueKind; }
            set { valueKind = value; }
        }
        /// <summary>
        /// Defaults to String, so an attribute built with the one-argument constructor reports
        /// RegistryValueKind.String unless ValueKind is set later.
        /// </summary>
        RegistryValueKind valueKind = RegistryValueKind.String;
        public bool EnumAsInt32 { get; set; }
        public bool Encrypted { get; set; }
        public bool ValueRequired { get; set; }
        public bool RemoveIfNegative { get; set; }

        public RegistryValueInfoAttribute(string valueName)
        {
            ValueName = valueName;
        }
        public RegistryValueInfoAttribute(string valueName, RegistryValueKind valueKind) : this(valueName) { this.valueKind = valueKind; }

        public override string ToString()
        {
            // KeyPath and SubkeyPath are left out when IsEmpty reports them empty. For example, an
            // attribute built as ("Port") gives {ValueName = "Port", ValueKind = String,
            // EnumAsInt32 = False, Encrypted = False, ValueRequired = False, RemoveIfNegative =
            // False}.
            StringBuilder s = new StringBuilder("{");
            s.AppendFormat("ValueName = \"{0}\",", ValueName);
            if (!KeyPath.IsEmpty())
            {
                s.AppendFormat(" KeyPath = \"{0}\",", KeyPath);
            }
            if (!SubkeyPath.IsEmpty())
            {
                s.AppendFormat(" SubkeyPath = \"{0}\",", SubkeyPath);
            }
            s.AppendFormat(" ValueKind = {0},", ValueKind);
            s.AppendFormat(" EnumAsInt32 = {0},", EnumAsInt32);
            s.AppendFormat(" Encrypted = {0},", Encrypted);
            s.AppendFormat(" ValueRequired = {0},", ValueRequired);
            s.AppendFormat(" RemoveIfNegative = {0}", RemoveIfNegative);
            s.Append('}');
            return s.ToString();
        }
    }
}
