/*
 * Pairs a certificate's display name with the value it stands for, which is either the same text
 * or a separate string; Clone builds a new item from both strings.
 */
using System;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
    public class CertificateListItem : ICloneable
    {
        public String DisplayName { get; protected set; }
        public String Value { get; protected set; }

        /// <summary>
        /// Single shared instance with display name "none" and an empty value.
        /// </summary>
        public static readonly CertificateListItem None = new CertificateListItem("none", "");

        public CertificateListItem(String certName)
        {
            DisplayName = certName;
            Value = certName;
        }

        public CertificateListItem(String certName, String value)
        {
            DisplayName = certName;
            Value = value;
        }

        /// <see cref="System.ICloneable.Clone"/>
        public Object Clone()
        {
            return new CertificateListItem(DisplayName, Value);
        }
    }
}
