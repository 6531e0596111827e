/*
 * Models one USB redirection rule, either a named device class or a device ID string such as
 * "046d:c52b", with its description and redirect flag. Value holds the ID string, and VendorId and
 * ProductId are two views of it. The getters parse Value and cache the parts. The setters
 * normalize one part, keep the other part cached and rebuild Value from both. Equality compares
 * Value, description and both flags, and Clone gives the shallow copies used by the settings and
 * the edit dialog.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.UsbDevicesConfig
{
    public class UsbRedirectionEntry : IEquatable<UsbRedirectionEntry>, ICloneable
    {
        public const string WILDCARD_USB_ID = "****";

        /// <summary>
        /// The patterns are unanchored, so Match finds the first fitting run anywhere in the text,
        /// and rxWildCardId matches any string that contains an asterisk.
        /// </summary>
        public static readonly Regex rxUsbId = new Regex(@"[a-fA-F0-9]{4}");
        public static readonly Regex rxWildCardId = new Regex(@"\*{1,4}");
        public static readonly Regex rxValidVidPid = new Regex(@"(?<vid>[a-fA-F0-9]{4})([:-](?<pid>[a-fA-F0-9]{4}))?");
        public static readonly Regex rxVidPidTokens = new Regex(@"(?<vid>[a-fA-F0-9\*]{1,4})([:-](?<pid>[a-fA-F0-9\*]{1,4}))?");

        /// <summary>
        /// Shared templates for the known classes, none redirected by default. Callers clone them
        /// rather than editing these.
        /// </summary>
        public static readonly List<UsbRedirectionEntry> DeviceClassEntries = new List<UsbRedirectionEntry>()
        {
            new UsbRedirectionEntry("printer", "Printers", true, false),
            new UsbRedirectionEntry("smart-card", "Smart Cards", true, false),
            new UsbRedirectionEntry("storage", "Mass Storage", true, false),
            new UsbRedirectionEntry("security", "Security Devices", true, false),
            new UsbRedirectionEntry("imaging", "Imaging Devices", true, false),
            new UsbRedirectionEntry("video", "Web Cam Video Devices", true, false),
            new UsbRedirectionEntry("pda", "PDA Devices", true, false),
            new UsbRedirectionEntry("hid", "Human Interface Devices (HID)", true, false)
        };

        public string Value { get; set; }

        protected string vid = "";
        public string VendorId 
        {
            get
            {
                // The cached part wins. Value is parsed only while vid is empty, and a successful
                // parse stores the result, so reading this property can change state.
                if (!vid.IsEmpty()) return vid;

                if (!Value.IsEmpty() && !IsDeviceClass)
                {
                    Match m = rxValidVidPid.Match(Value);

                    if (m.Success)
                    {
                        // For "046d:c52b" this gives "046d". For "****:****" the hex pattern
                        // fails, the token pattern finds "****", and the wildcard is cached.
                        return vid = m.Groups["vid"].Value;
                    }
                    else
                    {
                        m = rxVidPidTokens.Match(Value);

                        if (m.Success && rxWildCardId.IsMatch(m.Groups["vid"].Value))
                        {
                            return vid = WILDCARD_USB_ID;
                        }
                    }
                }

                return "";
            }
            set
            {
                // The product part is cached before Value is rebuilt, because UpdateValue reads
                // only the pid field. Without this, a product ID held only in Value would be
                // dropped.
                pid = ProductId;
                // Any input containing an asterisk becomes "****", so "12*" is stored as "****";
                // other text is kept as given.
                vid = (!value.IsEmpty() ? (rxWildCardId.IsMatch(value) ? WILDCARD_USB_ID : value) : "");
                UpdateValue();
            }
        }

        protected string pid = "";
        public string ProductId 
        {
            get
            {
                if (!pid.IsEmpty()) return pid;

                if (!Value.IsEmpty() && !IsDeviceClass)
                {
                    Match m = rxValidVidPid.Match(Value);

                    if (m.Success)
                    {
                        // When Value has no product part, the pid group is empty, so "" is cached
                        // and returned.
                        return pid = m.Groups["pid"].Value;
                    }
                    else
                    {
                        m = rxVidPidTokens.Match(Value);

                        if (m.Success && rxWildCardId.IsMatch(m.Groups["pid"].Value))
                        {
                            return pid = WILDCARD_USB_ID;
                        }
                    }
                }

                return "";
            }
            set
            {
                // Mirrors the VendorId setter: the vendor part is cached first so the rebuilt
                // Value keeps it.
                vid = VendorId;
                pid = (!value.IsEmpty() ? (rxWildCardId.IsMatch(value) ? WILDCARD_USB_ID : value) : "");
                UpdateValue();
            }
        }

        public bool IsDeviceClass { get; set; }

        public bool Redirect { get; set; }

        protected string description = "";
        public string Description 
        {
            get
            {
                return description;
            }
            set
            {
                // Values that IsEmpty reports as empty become "". The constructor writes the field
                // directly and skips this step.
                description = (!value.IsEmpty()) ? value : "";
            }
        }

        public string DisplayText
        {
            get
            {
                if (IsDeviceClass) return description;
                
                // A device with a description shows as "Mouse (046D:C52B)". It shows just the
                // upper-cased ID when the description is empty or equals the ID ignoring case, and
                // classes show only their description.
                if (!description.IsEmpty() && !description.Equals(Value, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Format("{0} ({1})",description, Value.ToUpper());
                }
                
                return Value.ToUpper();
            }
        }

        #region --==[ CONSTRUCTORS ]==--

        public UsbRedirectionEntry() { }

        public UsbRedirectionEntry(string value, string description, bool isDeviceClass = false, bool redirect = false)
        {
            Value = value;
            this.description = description;
            IsDeviceClass = isDeviceClass;
            Redirect = redirect;
        }

        #endregion

        #region --==[ SUPPORTING METHODS ]==--

        private void UpdateValue()
        {
            // Value is rebuilt only while a vendor ID is set, as "vid" or "vid:pid". Clearing the
            // vendor ID leaves Value as it was.
            if (!string.IsNullOrWhiteSpace(vid))
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("{0}", vid);

                if (!string.IsNullOrWhiteSpace(pid))
                {
                    sb.AppendFormat(":{0}", pid);
                }

                Value = sb.ToString();
            }
        }

        #endregion

        #region --==[ CLONEABLE IMPLEMENTATION ]==--

        public object Clone()
        {
            // Shallow copy. All fields are strings or bools, so later property changes on the copy
            // do not reach the original.
            return this.MemberwiseClone();
        }

        #endregion

        #region --==[ IEQUATABLE IMPLEMENTATION ]==--

        public override bool Equals(object obj)
        {
            // Check for null and compare run-time types.
            if ((obj == null)) return false;

            UsbRedirectionEntry entryObj = obj as UsbRedirectionEntry;

            if ((object)entryObj == null) return false;

            return Equals(entryObj);
        }

        public bool Equals(UsbRedirectionEntry other)
        {
            // If parameter is null return false.
            if (other == null) return false;

            // Value and Description are compared ignoring case, and the two flags exactly. The
            // cached vid and pid fields take no part.
            return (Value.EqualsIgnoreCase(other.Value) &&
                    IsDeviceClass.Equals(other.IsDeviceClass) &&
                    Redirect.Equals(other.Redirect) &&
                    Description.EqualsIgnoreCase(other.Description));
        }
        public static bool operator ==(UsbRedirectionEntry a, UsbRedirectionEntry b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b)) return true;
            // If one is null, but not both, return false.
            if ((object)a == null || (object)b == null) return false;

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(UsbRedirectionEntry a, UsbRedirectionEntry b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
