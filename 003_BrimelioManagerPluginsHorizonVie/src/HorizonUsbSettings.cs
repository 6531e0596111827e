/*
 * Holds USB device-forwarding policy values for the registry key named by KeyPath and presents
 * each one as a property-grid entry. Each entry carries a category, display name, description and
 * default, plus a RegistryValueInfo attribute naming the registry value it maps to. Setters store
 * values as given, without checking them. Equality compares the nineteen properties declared here:
 * strings without regard to case, booleans exactly. The == and != operators route through that
 * comparison, while GetHashCode and ToString defer to HorizonSettingsBase.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// Marked Serializable so the protected backing fields and the auto-property fields travel with
    /// an instance when it is serialized, along with whatever HorizonSettingsBase holds.
    /// </summary>
    [Serializable]
    public class HorizonUsbSettings : HorizonSettingsBase, IEquatable<HorizonUsbSettings>
    {
        #region Default Values
        /// <summary>
        /// The string fields start as empty strings, which matches each property's
        /// DefaultValue(""). A fresh instance therefore reads as unchanged in a property grid,
        /// where a value is shown as modified when it differs from its DefaultValue.
        /// </summary>
        protected string excludePath = "";
        protected string includePath = "";
        protected string splitExcludeVidPid = "";
        protected string splitVidPid = "";
        protected string excludeVidPid = "";
        protected string includeVidPid = "";
        protected string excludeFamily = "";
        protected string includeFamily = "";
        /// <summary>
        /// Left at the CLR default of false, which agrees with the DefaultValue(false) on
        /// ExcludeAllDevices.
        /// </summary>
        protected bool excludeAllDevices;
        /// <summary>
        /// These four start as true and must stay in step with the DefaultValue(true) on their
        /// properties. If they did not, a new object would look edited, and a grid reset would
        /// write a different value than construction gives.
        /// </summary>
        protected bool allowHID = true;
        protected bool allowHIDBootable = true;
        protected bool allowAudioIn = true;
        protected bool allowVideo = true;
        #endregion

        #region Plugin Properties
        /// <summary>
        /// Verbatim string, so each backslash in the hive path is literal and needs no escaping.
        /// </summary>
        private const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client\USB";
        /// <summary>
        /// Browsable(false) and ReadOnly(true) keep the key path out of the editable grid; it is a
        /// constant fixed by the class and not a user setting.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public override string KeyPath
        {
            get { return KeyName; }
        }
        #endregion

        #region Plugin Parameters

        /// <summary>
        /// The RegistryValueInfo attribute ties this property to the registry value "ExcludePath"
        /// under KeyPath. Its getter and setter are plain pass-throughs to the excludePath field.
        /// </summary>
        [Category("USB Configuration")]
        [DisplayName("Exclude Path")]
        [Description("Exclude a device at a specified hub or port path from being forwarded.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("ExcludePath")]
        public string ExcludePath
        {
            get
            {
                return excludePath;
            }

            set
            {

                excludePath = value;
            }
        }

        /// <summary>
        /// Mirrors ExcludePath for the "IncludePath" value; any text, including an empty string, is
        /// accepted unchanged.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("IncludePath")]
        [DisplayName("Include Path")]
        [Description("Include a device at a specified hub or port path that can be forwarded.")]
	    [DefaultValue("")]
        [Browsable(true)]
        public string IncludePath
		{
			get
            {
				return includePath;

			}

			set
            {

				includePath = value;
			}
		}

        /// <summary>
        /// An auto-property has no explicit initializer, so it starts false, which matches its
        /// DefaultValue(false).
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("DisableRemoteConfig")]
        [DisplayName("Disable Remote Configuration")]
        [Description("Disable downloads for remote configuration.")]
        [DefaultValue(false)]
        [Browsable(true)]
	    public bool DisableRemoteConfig { get; set; }

        /// <summary>
        /// Also an auto-property starting at false, in line with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowDevDescFailsafe")]
        [DisplayName("Allow Device Descriptor Failsafe behavior")]
        [Description("Enable Descriptor Failsafe behavior. Devices are not blocked if fetching of descriptor(s) failed")]
        [DefaultValue(false)]
        [Browsable(true)]
	    public bool AllowDevDescFailsafe { get; set; }

        

        /// <summary>
        /// The semicolon-separated vid/pid syntax shown in the description is only guidance for the
        /// user; the setter stores the text verbatim without parsing it.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("SplitExcludeVidPid")]
        [DisplayName("Exclude Vid/Pid Device from Split")]
        [Description("Exclude the component devices of a composite device specified by its Vendor ID and Product ID from being treated as separate devices for filtering.\r\n\r\nSyntax: <vid-<xxxx>_pid-<xxxx|*>>[;...]\r\n\r\nFor example: vid-0781_pid-554c;vid-0781_pid-9999")]
        [DefaultValue("")]
        [Browsable(true)]
        public string SplitExcludeVidPid
        {
            get
            {
                return splitExcludeVidPid;

            }

            set
            {

                splitExcludeVidPid = value;
            }
        }

        /// <summary>
        /// Same storage as SplitExcludeVidPid, but the documented syntax adds per-entry exintf
        /// lists in parentheses, e.g. vid-0781_pid-554c(exintf:01;exintf:02).
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("SplitVidPid")]
        [DisplayName("Split Vid/Pid Device")]
        [Description("Treat the component devices of a composite device specified by its Vendor and Product ID as separate devices for filtering.\r\n\r\nSyntax: <vid-<xxxx>_pid-<xxxx|*>(exintf:xx[;exintf:xx])>[;...]\r\n\r\nFor example: vid-0781_pid-554c(exintf:01;exintf:02);vid-0781_pid-9999(exintf:02)")]
        [DefaultValue("")]
        [Browsable(true)]
        public string SplitVidPid
        {
            get
            {
                return splitVidPid;

            }

            set
            {

                splitVidPid = value;
            }
        }

        /// <summary>
        /// Stores the list as typed. Because Equals ignores case, entries that differ only in
        /// letter case count as the same setting.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("ExcludeVidPid")]
        [DisplayName("Exclude Vid/Pid Device")]
        [Description("Exclude a device with a specified Vendor ID and Product ID from being forwarded.\r\n\r\nSyntax: <vid-<xxxx>_pid-<xxxx | *>>[;...]\r\n\r\nFor example: vid-0781_pid-554c;vid-0781_pid-9999")]
        [DefaultValue("")]
        [Browsable(true)]
        public string ExcludeVidPid
        {
            get
            {
                return excludeVidPid;
            }

            set
            {

                excludeVidPid = value;
            }
        }

        /// <summary>
        /// Companion to ExcludeVidPid for the "IncludeVidPid" registry value; it uses the same
        /// syntax and the same verbatim storage.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("IncludeVidPid")]
        [DisplayName("Include Vid/Pid Device")]
        [Description("Include a device with a specified Vendor ID and Product ID that can be forwarded.\r\n\r\nSyntax: <vid-<xxxx>_pid-<xxxx | *>>[;...]\r\n\r\nFor example: vid-0781_pid-554c;vid-0781_pid-9999")]
        [DefaultValue("")]
        [Browsable(true)]
        public string IncludeVidPid
        {
            get
            {
                return includeVidPid;

            }

            set
            {

                includeVidPid = value;
            }
        }

        /// <summary>
        /// Family names are kept as one semicolon-joined string, e.g. "bluetooth;audio-in", and are
        /// never split into a list here.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("ExcludeFamily")]
        [DisplayName("Exclude Device Family")]
        [Description("Exclude a family of devices from being forwarded.\r\n\r\nSyntax: <family-name>[;...]\r\n\r\nFor example: bluetooth;audio-in")]
        [DefaultValue("")]
        [Browsable(true)]
        public string ExcludeFamily
        {
            get
            {
                return excludeFamily;
            }

            set
            {

                excludeFamily = value;
            }
        }

        /// <summary>
        /// Counterpart of ExcludeFamily, written to the "IncludeFamily" value.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("IncludeFamily")]
        [DisplayName("Include Device Family")]
        [Description("Include a family of devices that can be forwarded.\r\n\r\nSyntax: <family-name>[;...]\r\n\r\nFor example: storage;audio-out")]
        [DefaultValue("")]
        [Browsable(true)]
        public string IncludeFamily
        {
            get
            {
                return includeFamily;

            }

            set
            {

                includeFamily = value;
            }
        }

        /// <summary>
        /// Backed by excludeAllDevices, which starts false and agrees with DefaultValue(false).
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("ExcludeAllDevices")]
        [DisplayName("Exclude All Devices")]
        [Description("Block all devices unless they are included via Include filter rule.\r\n\r\nDefault: Allow all devices")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ExcludeAllDevices
        {
            get
            {
                return excludeAllDevices;
            }

            set
            {

                excludeAllDevices = value;
            }
        }
        
        /// <summary>
        /// Backed by allowHID, which starts true to match DefaultValue(true).
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowHID")]
        [DisplayName("Allow other input devices")]
        [Description("Allow input devices other than hid-bootable devices, keyboards and mouse device to be forwarded.\r\n\r\nDefault: Allow Forwarding")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool AllowHID
        {
            get
            {
                return allowHID;
            }

            set
            {

                allowHID = value;
            }
        }

        /// <summary>
        /// Backed by allowHIDBootable, initialized true in line with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowHIDBootable")]
        [DisplayName("Allow HID-Bootable")]
        [Description("Allow bootable input devices (also known as hid-bootable devices) to be forwarded.\r\n\r\nDefault: Allow Forwarding")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool AllowHIDBootable
        {
            get
            {
                return allowHIDBootable;
            }

            set
            {

                allowHIDBootable = value;
            }
        }

        /// <summary>
        /// Backed by allowAudioIn, initialized true in line with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowAudioIn")]
        [DisplayName("Allow Audio Input Devices")]
        [Description("Allow audio input devices to be forwarded.\r\n\r\nDefault: Allow Forwarding")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool AllowAudioIn
        {
            get
            {
                return allowAudioIn;
            }

            set
            {

                allowAudioIn = value;
            }
        }

        /// <summary>
        /// An auto-property, so it starts false; that agrees with the DefaultValue(false) and the
        /// "Block Forwarding" default in its description.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowAudioOut")]
        [DisplayName("Allow Audio Output Devices")]
        [Description("Allow audio output devices to be forwarded.\r\n\r\nDefault: Block Forwarding")]
        [DefaultValue(false)]
        [Browsable(true)]
	    public bool AllowAudioOut { get; set; }

        /// <summary>
        /// Auto-property defaulting to false, consistent with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowKeyboardMouse")]
        [DisplayName("Allow keyboard and Mouse Devices")]
        [Description("Allow keyboard and mouse devices to be forwarded.\r\n\r\nDefault: Block Forwarding")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowKeyboardMouse { get; set; }

        /// <summary>
        /// Backed by allowVideo, initialized true in line with its DefaultValue(true).
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowVideo")]
        [DisplayName("Allow Video Devices")]
        [Description("Allow video devices to be forwarded\r\n\r\nDefault: Allow Forwarding")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool AllowVideo
        {
            get
            {
                return allowVideo;
            }

            set
            {

                allowVideo = value;
            }
        }

        /// <summary>
        /// Auto-property defaulting to false, consistent with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowSmartcard")]
        [DisplayName("Allow Smart Cards")]
        [Description("Allow smart-card devices to be forwarded.\r\n\r\nDefault: Block Forwarding")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowSmartcard { get; set; }

        /// <summary>
        /// Auto-property defaulting to false, consistent with its DefaultValue.
        /// </summary>
        [Category("USB Configuration")]
        [Brimelio.Manager.Toolkit.CustomAttributes.RegistryValueInfoAttribute("AllowAutoDeviceSplitting")]
        [DisplayName("Allow Auto Device Splitting")]
        [Description("Exclude the component devices of any composite device from being automatically treated as separate devices.")]
        [DefaultValue(false)]
        [Browsable(true)]
	    public bool AllowAutoDeviceSplitting { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Field initializers run before the base constructor, so every default above is already in
        /// place whichever constructor is used.
        /// </summary>
        public HorizonUsbSettings()
            : base()
        {
            // Default Constructor
        }

        /// <summary>
        /// Passes uid straight to HorizonSettingsBase; none of the settings here depend on it.
        /// </summary>
        public HorizonUsbSettings(int uid)
            : base(uid)
        {
            // UID constructor
        }
        #endregion
        /// <summary>
        /// The as-cast yields null for any object that is not a HorizonUsbSettings, so such objects
        /// compare unequal. Every other case is handed to the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            HorizonUsbSettings objAsPart = obj as HorizonUsbSettings;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }

        /// <summary>
        /// Compares the nineteen properties declared in this class and nothing from
        /// HorizonSettingsBase. The chain stops at the first mismatch. With EqualsIgnoreCase,
        /// ExcludeVidPid "VID-0781_PID-554C" matches "vid-0781_pid-554c".
        /// </summary>
        public bool Equals(HorizonUsbSettings other)
        {
            if (other == null) return false;
            return (this.ExcludePath.EqualsIgnoreCase(other.ExcludePath) &&
                this.IncludePath.EqualsIgnoreCase(other.IncludePath) &&
                this.DisableRemoteConfig == other.DisableRemoteConfig &&
                this.AllowDevDescFailsafe == other.AllowDevDescFailsafe &&
                this.SplitExcludeVidPid.EqualsIgnoreCase(other.SplitExcludeVidPid) &&
                this.SplitVidPid.EqualsIgnoreCase(other.SplitVidPid) &&
                this.ExcludeVidPid.EqualsIgnoreCase(other.ExcludeVidPid) &&
                this.IncludeVidPid.EqualsIgnoreCase(other.IncludeVidPid) &&
                this.ExcludeFamily.EqualsIgnoreCase(other.ExcludeFamily) &&
                this.IncludeFamily.EqualsIgnoreCase(other.IncludeFamily) &&
                this.ExcludeAllDevices == other.ExcludeAllDevices &&                
                this.AllowHID == other.AllowHID &&
                this.AllowHIDBootable == other.AllowHIDBootable &&
                this.AllowAudioIn == other.AllowAudioIn &&
                this.AllowAudioOut == other.AllowAudioOut &&
                this.AllowKeyboardMouse == other.AllowKeyboardMouse &&
                this.AllowVideo == other.AllowVideo &&
                this.AllowSmartcard == other.AllowSmartcard &&
                this.AllowAutoDeviceSplitting == other.AllowAutoDeviceSplitting);
        }

        /// <summary>
        /// ReferenceEquals covers the both-null case and the same-instance case. The casts to
        /// object in the next test keep the null checks from calling this operator again, which
        /// would recurse without end.
        /// </summary>
        public static bool operator ==(HorizonUsbSettings a, HorizonUsbSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                // Reached when exactly one side is null, which keeps a.Equals(b) below from ever
                // being called on a null a.
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(HorizonUsbSettings a, HorizonUsbSettings b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Uses the base class hash only; none of the nineteen settings compared in Equals go into
        /// it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// No settings are added to the text; the result is whatever HorizonSettingsBase returns.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
