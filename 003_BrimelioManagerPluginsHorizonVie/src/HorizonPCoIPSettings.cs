/*
 * Holds the PCoIP client policy values kept under one registry key and exposes them to a property
 * grid. Each browsable property carries a RegistryValueInfo value name and kind, a grid label,
 * help text and a default, and its setter clamps numbers into a fixed range. Four toggle
 * properties without a registry value group child properties by name. Load sets each toggle from
 * whether any of its children differs from its default, and GetProperties drops the children of
 * any toggle that is off; RefreshProperties on the toggles makes the grid ask for properties again
 * after one changes. The encryption flags are stored in the enable sense but shown as inverted
 * disable checkboxes, and Equals compares the stored values member by member.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using DynamicAccess.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// The class is described to the component model in two ways: through the
    /// DA_TypeDescriptionProvider named in its attribute, and through its own ICustomTypeDescriptor
    /// members, of which only GetProperties differs from the framework default. Every stored value
    /// lives in a protected field behind a property, so clamping happens only when a value passes
    /// through a setter. Under the Serializable attribute the private name lists are instance
    /// fields and travel with the values.
    /// </summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(DA_TypeDescriptionProvider))]
    public class HorizonPcoipSettings : HorizonSettingsBase, IEquatable<HorizonPcoipSettings>, ICustomTypeDescriptor
    {
        /// <summary>
        /// Regitsry key name.
        /// </summary>
        public const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\Teradici\Client\PCoIP\pcoip_admin_defaults";

        /// <summary>
        /// Horizon PCoIP registry key path.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public override string KeyPath { get { return KeyName; } }

        /// <summary>
        /// The maximum bandwidth, in kilobits per second (Kbps), that is used in a PCoIP session. The bandwidth includes all imaging, audio, virtual channel, USB, and control PCoIP traffic.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.max_link_rate", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Set PCoIP session bandwidth in kilobits per second to:")]
        [Description("Specifies the maximum bandwidth, in kilobits per second, in a PCoIP session. The bandwidth includes all imaging, audio, virtual channel, USB, and control PCoIP traffic.\r\n\r\nSet this value based on the overall capacity of the link to which your endpoint is connected, taking into consideration the number of expected concurrent PCoIP sessions. For example, with a single user VDI configuration (e.g. a single PCoIP session) that connects through a 4Mbit/s Internet connection, set this value to 4Mbit (or 10% less than this value to leave some allowance for other network traffic). When you expect multiple concurrent PCoIP sessions to share a link (e.g. multiple VDI users or a RDSH configuration), you may want to adjust the setting accordingly, however this will restrict the maximum bandwidth for each active session.\r\n\r\nSetting this value prevents the agent from attempting to transmit at a higher rate than the link capacity, which would cause excessive packet loss and a poorer user experience. This value is symmetric. It forces the client and agent to use the lower of the two values that are set on the client and agent side. For example, setting a 4Mbit/s maximum bandwidth forces the agent to transmit at a lower rate, even though the setting is configured on the client.\r\n\r\nWhen this setting is disabled or not configured on an endpoint, the endpoint imposes no bandwidth constraints. When this setting is configured, the setting is used as the endpoint's maximum bandwidth constraint in kilobits per second.\r\n\r\nThe default value when this setting is not configured is 900000 kilobits per second.\r\n\r\nThis setting applies to the agent and client. If the two endpoints have different settings, the lower value is used.")]
        [DefaultValue(900000)]
        [Browsable(true)]
        public int PCoIPMaxLinkRate_Part
        {
            // Returns the field as stored. After any assignment through the setter the value lies
            // in 104..900000, but a subclass that writes max_link_rate directly bypasses that
            // range.
            get
            {
                return max_link_rate;
            }
            // The setter is the only path in this class that writes max_link_rate after
            // construction, so it is where the range is enforced.
            set
            {
                // Clamps instead of rejecting: 50 is stored as 104, 1000000 as 900000, and 4000 is
                // kept unchanged. Nothing is thrown, so an out-of-range number entered in a grid
                // simply snaps to the nearest bound.
                max_link_rate = (value < 104 ? 104 : (value > 900000 ? 900000 : value));
            }
        }

        /// <summary>
        /// The maximum bandwidth in kilobits per second.
        /// </summary>
        protected int max_link_rate = 900000;

        /// <summary>
        /// Specifies the Maximum Transmission Unit (MTU) size for UDP packets for a PCoIP session.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.mtu_size", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Set PCoIP MTU size in bytes to:")]
        [Description("Specifies the Maximum Transmission Unit (MTU) size for UDP packets for a PCoIP session.\r\n\r\nThe MTU size includes IP and UDP packet headers. TCP uses the standard MTU discovery mechanism to set MTU and is not affected by this setting. The maximum MTU size is 1500 bytes. The minimum MTU size is 500 bytes. The default value is 1200 bytes.\r\n\r\nTypically, you do not have to change the MTU size. Change this value if you have an unusual network setup that causes PCoIP packet fragmentation.\r\n\r\nThis setting applies to the server and client. If the two endpoints have different MTU size settings, the lowest size is used.\r\n\r\nIf this setting is disabled or not configured, the client uses the default value in the negotiation with the server.")]
        [DefaultValue(1200)]
        [Browsable(true)]
        public int PCoIPMtuSize_Part
        {
            // A plain read of mtu_size. Like the other clamped values, it is only guaranteed to be
            // in range when it was written through the setter.
            get
            {
                return mtu_size;
            }
            set
            {
                // Same clamping pattern with bounds 500 and 1500: 400 becomes 500, 9000 becomes
                // 1500, and 1400 stays. The field starts at 1200, the number the DefaultValue
                // attribute declares, so a new instance starts at the declared default.
                mtu_size = (value < 500 ? 500 : (value > 1500 ? 1500 : value));
            }
        }

        /// <summary>
        /// The MTU size in bytes.
        /// </summary>
        protected int mtu_size = 1200;

        /// <summary>
        /// Specifies a lower limit, in kilobits per second (Kbps), for the bandwidth that is reserved by the PCoIP session.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.device_bandwidth_floor", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Set PCoIP session bandwidth floor in kilobits per second to:")]
        [Description("Specifies a lower limit, in kilobits per second, for the bandwidth that is reserved by the PCoIP session.\r\n\r\nThis setting configures the minimum expected bandwidth transmission rate for the endpoint. When you use this setting to reserve bandwidth for an endpoint, the session does not have to wait for bandwidth to become available, which improves session responsiveness.\r\n\r\nMake sure that you do not over-subscribe the total reserved bandwidth for all endpoints. Make sure that the sum of bandwidth floors for all connections in your configuration does not exceed the network capability.\r\n\r\nThe default value is 0, which means that no minimum bandwidth is reserved. When this setting is disabled or not configured, no minimum bandwidth is reserved.\r\n\r\nThis setting applies to the server and client, but the setting only affects the endpoint on which it is configured.\r\n\r\nWhen this setting is modified during an active PCoIP session, it will take effect immediately.")]
        [DefaultValue(0)]
        [Browsable(true)]
        public int PCoIPBandwidthFloor_Part
        {
            get
            {
                // device_bandwidth_floor has no initializer, so it starts at 0 by language rule,
                // the same number its DefaultValue attribute declares.
                return device_bandwidth_floor;
            }
            set
            {
                // Bounds are 0 and 100000: -5 becomes 0, 250000 becomes 100000, and 2000 stays.
                // The floor is clamped on its own and is not compared with PCoIPMaxLinkRate_Part.
                device_bandwidth_floor = (value < 0 ? 0 : (value > 100000 ? 100000 : value));
            }
        }

        /// <summary>
        /// The bandwidth floor in kilobits per second.
        /// </summary>
        protected int device_bandwidth_floor;

        /// <summary>
        /// Determines whether audio is enabled in PCoIP sessions. Both endpoints must have audio enabled. When this setting is enabled, PCoIP audio is allowed. When it is disabled, PCoIP audio is disabled.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.enable_audio", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Enable/disable audio in the PCoIP session")]
        [Description("Determines whether audio is enabled in PCoIP sessions. Both endpoints must have audio enabled. When this setting is enabled, PCoIP audio is allowed. When it is disabled, PCoIP audio is disabled. When this setting is not configured, audio is enabled by default.\r\n\r\n")]
        [DefaultValue(true)]
        [Browsable(true)]
        [TypeConverter(typeof(EnableDisableConverter))]
        public bool PCoIPAudio_Policy
        {
            get
            {
                // A plain bool with no range to enforce. The field starts true to match
                // DefaultValue(true).
                return enable_audio;
            }
            set
            {
                // EnableDisableConverter on this property only changes how the value is converted
                // to and from text in the grid; the stored field is an ordinary bool.
                enable_audio = value;
            }
        }

        /// <summary>
        /// Whether audio is enabled in PCoIP sessions.
        /// </summary>
        protected bool enable_audio = true;

        /// <summary>
        /// Determines whether to apply the 'Configure SSL connections' setting.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("Configure SSL connections to satisfy Security Tools")]
        [Description("Specifies how SSL session negotiation connections are established.\r\n\r\nIn order to satisfy port scanners, enable this 'Configure SSL connections' setting and do the following:\r\n\r\n1. Store the certificate for the Certificate Authority that signed any Server certificate to be used with PCoIP in the Trusted Root certificate store.\r\n2. Configure the agent to load certificates only from the Certificate Store. If the Personal store for the Local Machine is used, leave the CA Certificate store name unchanged with the value, “ROOT” (without the quotes), unless a different store location was used in step 1.\r\n\r\nThe resulting PCoIP Client will satisfy Security Tools such as port scanners.\r\n\r\nIf this 'Configure SSL connections' setting is disabled or not configured:\r\n\r\n1. The endpoint will use certificates Certification Authority certificates from the machine account's “MY” store and Certification Authority certificates from the “ROOT” store.\r\n2. The AES-128 cipher suite will be available.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(PolicyStateConverter))]
        public bool PCoIPSessionNegotiationSSL_Policy { get; set; }

        /// <summary>
        /// Names of the child properties grouped under PCoIPSessionNegotiationSSL_Policy. They are
        /// matched as plain strings: GetProperties compares them with each descriptor's Name, and
        /// AnyNotDefaultValue passes them on by name. Renaming a listed property without editing
        /// this list means it is no longer hidden and no longer affects the toggle, and no compile
        /// error results. The toggle itself has no RegistryValueInfo and holds no stored setting of
        /// its own.
        /// </summary>
        private readonly List<string> PCoIPSessionNegotiationSSL_Parts = new List<string>
        {   // child member names, which are hidden when the above policy is disabled.
            "PCoIPCertificateStoreName_Part",
            "PCoIPCertificateCAStoreName_Part",
            "PCoIPCipherAES128_Part"
        };

        /// <summary>
        /// Specifies how SSL session negotiation connections are established.
        /// </summary>
        protected string cert_store_name = "MY";

        /// <summary>
        /// Specifies how CA certiticate are saved, “ROOT”.
        /// </summary>
        protected string ca_cert_store_name = "ROOT";

        /// <summary>
        /// Controls how SSL session negotiation connections are established.
        /// </summary>
        protected bool ssl_disable_aes_128 = true;

        /// <summary>
        /// Specifies how SSL session negotiation connections are established.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.cert_store_name")]
        [DisplayName("    Name of the Machine account's Certificate Store to search for a certificate:")]
        [Description("Specifies how SSL session negotiation connections are established.\r\n\r\nIn order to satisfy port scanners, enable this 'Configure SSL connections' setting and do the following:\r\n\r\n1. Store the certificate for the Certificate Authority that signed any Server certificate to be used with PCoIP in the Trusted Root certificate store.\r\n2. Configure the agent to load certificates only from the Certificate Store. If the Personal store for the Local Machine is used, leave the CA Certificate store name unchanged with the value, “ROOT” (without the quotes), unless a different store location was used in step 1.\r\n\r\nThe resulting PCoIP Client will satisfy Security Tools such as port scanners.\r\n\r\nIf this 'Configure SSL connections' setting is disabled or not configured:\r\n\r\n1. The endpoint will use certificates Certification Authority certificates from the machine account's “MY” store and Certification Authority certificates from the “ROOT” store.\r\n2. The AES-128 cipher suite will be available.")]
        [DefaultValue("MY")]
        [Browsable(true)]
        public string PCoIPCertificateStoreName_Part
        {
            // There is no check on the value. Null, an empty string or any store name is stored as
            // given, and Equals later compares it through EqualsIgnoreCase rather than Equals.
            get { return cert_store_name; }
            set { cert_store_name = value; }
        }

        /// <summary>
        /// Specifies how CA certiticate are saved, “ROOT”.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.ca_cert_store_name")]
        [DisplayName("    Name of the Machine account's Certificate Store to search for a Certificate Authority's certificate:")]
        [Description("Specifies how SSL session negotiation connections are established.\r\n\r\nIn order to satisfy port scanners, enable this 'Configure SSL connections' setting and do the following:\r\n\r\n1. Store the certificate for the Certificate Authority that signed any Server certificate to be used with PCoIP in the Trusted Root certificate store.\r\n2. Configure the agent to load certificates only from the Certificate Store. If the Personal store for the Local Machine is used, leave the CA Certificate store name unchanged with the value, “ROOT” (without the quotes), unless a different store location was used in step 1.\r\n\r\nThe resulting PCoIP Client will satisfy Security Tools such as port scanners.\r\n\r\nIf this 'Configure SSL connections' setting is disabled or not configured:\r\n\r\n1. The endpoint will use certificates Certification Authority certificates from the machine account's “MY” store and Certification Authority certificates from the “ROOT” store.\r\n2. The AES-128 cipher suite will be available.")]
        [DefaultValue("ROOT")]
        [Browsable(true)]
        public string PCoIPCertificateCAStoreName_Part
        {
            // Like the certificate store name above, the CA store name is stored unchecked. Its
            // field starts at "ROOT", matching the DefaultValue attribute.
            get { return ca_cert_store_name; }
            set { ca_cert_store_name = value; }
        }

        /// <summary>
        /// Specifies how SSL session negotiation connections are established.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.ssl_disable_aes_128", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("    Enforce AES-256 or stronger ciphers for SSL connection negotiation")]
        [Description("Specifies how SSL session negotiation connections are established.\r\n\r\nIn order to satisfy port scanners, enable this 'Configure SSL connections' setting and do the following:\r\n\r\n1. Store the certificate for the Certificate Authority that signed any Server certificate to be used with PCoIP in the Trusted Root certificate store.\r\n2. Configure the agent to load certificates only from the Certificate Store. If the Personal store for the Local Machine is used, leave the CA Certificate store name unchanged with the value, “ROOT” (without the quotes), unless a different store location was used in step 1.\r\n\r\nThe resulting PCoIP Client will satisfy Security Tools such as port scanners.\r\n\r\nIf this 'Configure SSL connections' setting is disabled or not configured:\r\n\r\n1. The endpoint will use certificates Certification Authority certificates from the machine account's “MY” store and Certification Authority certificates from the “ROOT” store.\r\n2. The AES-128 cipher suite will be available.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool PCoIPCipherAES128_Part
        {
            // Unlike the encryption parts further down, this flag is not inverted. The field, the
            // property and its registry value all carry the same value with no negation in
            // between, starting at true.
            get { return ssl_disable_aes_128; }
            set { ssl_disable_aes_128 = value; }
        }

        /// <summary>
        /// Determines whether to apply the 'Configure configure PCoIP session encryption algorithms' setting.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("Configure PCoIP session encryption algorithms")]
        [Description("Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.\r\n\r\nChecking one of the check boxes disables the associated encryption algorithm. You must enable at least one algorithm.\r\n\r\nThis setting applies to both agent and client. The endpoints negotiate the actual session encryption algorithm that is used. If FIPS140-2 approved mode is enabled, the Disable AES-128-GCM encryption value is always overridden so that AES-128-GCM encryption is enabled.\r\n\r\nIf the overall \"Configure SSL Connections\" is disabled or not configured, both the Salsa20-256round12 and AES-128-GCM algorithms are available for negotiation by this endpoint.\r\n\r\nSupported encryption algorithms, in order of preference, are SALSA20/12-256, AES-GCM-128, and AES-GCM-256. By default, all supported encryption algorithms are available for negotiation by this endpoint. \r\n\r\nIf both endpoints are configured to support all 3 algorithms and the connection does not use a Security Gateway (SG), the SALSA20 algorithm will be negotiated and used.  However if the connection uses a SG then SALSA20 is automatically disabled and AES128 will be negotiated and used. If either endpoint or the SG disables SALSA20 and either endpoint disables AES128, then AES256 will be negotiated and used.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(PolicyStateConverter))]
        public bool PCoIPEncryption_Policy { get; set; }

        /// <summary>
        /// Names of the three Disable views grouped under PCoIPEncryption_Policy. The hidden
        /// Enable_* properties that carry the registry values are not listed, so visibility and the
        /// toggle in Load are decided from the Disable views alone. Each Disable view has
        /// DefaultValue(false) and its Enable_* twin has DefaultValue(true), and both read one
        /// field. As a result, a Disable view differs from its default in the same cases as its
        /// twin.
        /// </summary>
        private readonly List<string> PCoIPEncryption_Parts = new List<string>
        {   // child member names, which are hidden when the above policy is disabled.
            "PCoIPDisableSalsa20256Round12_Part",
            "PCoIPDisableAes128Gcm_Part",
            "PCoIPDisableAes256Gcm_Part"
        };

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        protected bool enable_salsa20_256_round12 = true;

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        protected bool enable_aes_128_gcm = true;

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        protected bool enable_aes_256_gcm = true;

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("    Disable Salsa20-256-round12 encryption")]
        [Description("Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.\r\n\r\nChecking one of the check boxes disables the associated encryption algorithm. You must enable at least one algorithm.\r\n\r\nThis setting applies to both agent and client. The endpoints negotiate the actual session encryption algorithm that is used. If FIPS140-2 approved mode is enabled, the Disable AES-128-GCM encryption value is always overridden so that AES-128-GCM encryption is enabled.\r\n\r\nIf the overall \"Configure SSL Connections\" is disabled or not configured, both the Salsa20-256round12 and AES-128-GCM algorithms are available for negotiation by this endpoint.\r\n\r\nSupported encryption algorithms, in order of preference, are SALSA20/12-256, AES-GCM-128, and AES-GCM-256. By default, all supported encryption algorithms are available for negotiation by this endpoint. \r\n\r\nIf both endpoints are configured to support all 3 algorithms and the connection does not use a Security Gateway (SG), the SALSA20 algorithm will be negotiated and used.  However if the connection uses a SG then SALSA20 is automatically disabled and AES128 will be negotiated and used. If either endpoint or the SG disables SALSA20 and either endpoint disables AES128, then AES256 will be negotiated and used.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool PCoIPDisableSalsa20256Round12_Part
        {
            // Reports the negation of the shared enable flag, so the grid shows a checked Disable
            // box when the stored enable value is false. Example: enable_salsa20_256_round12 =
            // true reads here as false, which is the declared default.
            get { return !enable_salsa20_256_round12; }
            // Writing true stores false in the enable field, and that false is what
            // Enable_salsa20_256_round12 then returns.
            set { enable_salsa20_256_round12 = !value; }
        }

        /// <summary>
        /// A second view of the same field, marked Browsable(false) and carrying the registry value
        /// name. This lets the stored setting keep the enable sense while the grid edits the
        /// inverted Disable view. Its DefaultValue(true) is the negation of the Disable view's
        /// DefaultValue(false), so the two defaults describe the same state.
        /// </summary>
        [RegistryValueInfo("pcoip.enable_salsa20_256_round12", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool Enable_salsa20_256_round12
        {
            // A direct read with no negation. Setting either this property or
            // PCoIPDisableSalsa20256Round12_Part changes what the other returns.
            get { return enable_salsa20_256_round12; }
            set { enable_salsa20_256_round12 = value; }
        }

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("    Disable AES-128-GCM encryption")]
        [Description("Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.\r\n\r\nChecking one of the check boxes disables the associated encryption algorithm. You must enable at least one algorithm.\r\n\r\nThis setting applies to both agent and client. The endpoints negotiate the actual session encryption algorithm that is used. If FIPS140-2 approved mode is enabled, the Disable AES-128-GCM encryption value is always overridden so that AES-128-GCM encryption is enabled.\r\n\r\nIf the overall \"Configure SSL Connections\" is disabled or not configured, both the Salsa20-256round12 and AES-128-GCM algorithms are available for negotiation by this endpoint.\r\n\r\nSupported encryption algorithms, in order of preference, are SALSA20/12-256, AES-GCM-128, and AES-GCM-256. By default, all supported encryption algorithms are available for negotiation by this endpoint. \r\n\r\nIf both endpoints are configured to support all 3 algorithms and the connection does not use a Security Gateway (SG), the SALSA20 algorithm will be negotiated and used.  However if the connection uses a SG then SALSA20 is automatically disabled and AES128 will be negotiated and used. If either endpoint or the SG disables SALSA20 and either endpoint disables AES128, then AES256 will be negotiated and used.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool PCoIPDisableAes128Gcm_Part
        {
            // Same inversion as the Salsa20 view: a stored enable_aes_128_gcm = false reads here
            // as true.
            get { return !enable_aes_128_gcm; }
            // Writing false here re-enables the algorithm by storing true in enable_aes_128_gcm.
            set { enable_aes_128_gcm = !value; }
        }

        /// <summary>
        /// The non-browsable, registry-facing view of enable_aes_128_gcm. It and
        /// PCoIPDisableAes128Gcm_Part always return opposite values because both read the one
        /// field.
        /// </summary>
        [RegistryValueInfo("pcoip.enable_aes_128_gcm", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool Enable_aes_128_gcm
        {
            get { return enable_aes_128_gcm; }
            set { enable_aes_128_gcm = value; }
        }

        /// <summary>
        /// Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("    Disable AES-256-GCM encryption")]
        [Description("Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.\r\n\r\nChecking one of the check boxes disables the associated encryption algorithm. You must enable at least one algorithm.\r\n\r\nThis setting applies to both agent and client. The endpoints negotiate the actual session encryption algorithm that is used. If FIPS140-2 approved mode is enabled, the Disable AES-128-GCM encryption value is always overridden so that AES-128-GCM encryption is enabled.\r\n\r\nIf the overall \"Configure SSL Connections\" is disabled or not configured, both the Salsa20-256round12 and AES-128-GCM algorithms are available for negotiation by this endpoint.\r\n\r\nSupported encryption algorithms, in order of preference, are SALSA20/12-256, AES-GCM-128, and AES-GCM-256. By default, all supported encryption algorithms are available for negotiation by this endpoint. \r\n\r\nIf both endpoints are configured to support all 3 algorithms and the connection does not use a Security Gateway (SG), the SALSA20 algorithm will be negotiated and used.  However if the connection uses a SG then SALSA20 is automatically disabled and AES128 will be negotiated and used. If either endpoint or the SG disables SALSA20 and either endpoint disables AES128, then AES256 will be negotiated and used.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool PCoIPDisableAes256Gcm_Part
        {
            // An inverted view of enable_aes_256_gcm, following the same pattern as the two
            // Disable views above.
            get { return !enable_aes_256_gcm; }
            set { enable_aes_256_gcm = !value; }
        }

        /// <summary>
        /// The registry-facing view of the AES-256 flag, in the enable sense and with
        /// DefaultValue(true), hidden from the grid by Browsable(false).
        /// </summary>
        [RegistryValueInfo("pcoip.enable_aes_256_gcm", ValueKind = RegistryValueKind.DWord)]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool Enable_aes_256_gcm
        {
            get { return enable_aes_256_gcm; }
            set { enable_aes_256_gcm = value; }
        }

        /// <summary>
        /// Determines whether to apply the 'Configure the Client UDP port' setting.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("Configure the Client PCoIP UDP port")]
        [Description("Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS). This setting applies to the client only.\r\n\r\nTo configure manually, enter both a UDP port and retry port range. The UDP port value specifies the base UDP port to use. The UDP port range value determines how many additional ports to try if the base port is not available. The range spans from the base port to the sum of the base port and port range. For example, if the base port is 50002 and the port range is 64, the range spans from 50002 to 50066. By default, the base port is 50002 and the port range is 64.\r\n\r\nChecking 'Allow OS to automatically determine UDP port' instructs the client OS to ignore the manually set values and automatically choose a UDP port not in use by other programs.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(PolicyStateConverter))]
        public bool PCoIPUdpClient_Policy { get; set; }

        /// <summary>
        /// Child names for PCoIPUdpClient_Policy, under the same exact-string matching rule as the
        /// SSL list. PCoIPUdpportClientBindToPort_Part is an auto-property rather than a
        /// field-backed one, but it is looked up by name the same way.
        /// </summary>
        private readonly List<string> PCoIPUdpClient_Parts = new List<string>
        {   // child member names, which are hidden when the above policy is disabled.
            "PCoIPUdpport_Part",
            "PCoIPUdpportRange_Part",
            "PCoIPUdpportClientBindToPort_Part"
        };

        /// <summary>
        /// The UDP client port.
        /// </summary>
        protected int client_udpport = 50002;

        /// <summary>
        /// The UDP client port range.
        /// </summary>
        protected int client_udpport_range = 64;

        /// <summary>
        /// Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS).
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.client_udpport", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("    Choose a UDP port:")]
        [Description("Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS). This setting applies to the client only.\r\n\r\nTo configure manually, enter both a UDP port and retry port range. The UDP port value specifies the base UDP port to use. The UDP port range value determines how many additional ports to try if the base port is not available. The range spans from the base port to the sum of the base port and port range. For example, if the base port is 50002 and the port range is 64, the range spans from 50002 to 50066. By default, the base port is 50002 and the port range is 64.\r\n\r\nChecking 'Allow OS to automatically determine UDP port' instructs the client OS to ignore the manually set values and automatically choose a UDP port not in use by other programs.")]
        [DefaultValue(50002)]
        [Browsable(true)]
        public int PCoIPUdpport_Part
        {
            // Returns the stored base port. After the setter it lies in 1025..65535.
            get { return client_udpport; }
            // Ports below 1025 are raised to 1025 and ports above 65535 are lowered to 65535. For
            // example, 80 becomes 1025, 70000 becomes 65535, and 50002 stays.
            set { client_udpport = (value < 1025 ? 1025 : (value > 65535 ? 65535 : value)); }
        }

        /// <summary>
        /// Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS).
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.client_udpport_range", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("    Set the size of the retry port range:")]
        [Description("Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS). This setting applies to the client only.\r\n\r\nTo configure manually, enter both a UDP port and retry port range. The UDP port value specifies the base UDP port to use. The UDP port range value determines how many additional ports to try if the base port is not available. The range spans from the base port to the sum of the base port and port range. For example, if the base port is 50002 and the port range is 64, the range spans from 50002 to 50066. By default, the base port is 50002 and the port range is 64.\r\n\r\nChecking 'Allow OS to automatically determine UDP port' instructs the client OS to ignore the manually set values and automatically choose a UDP port not in use by other programs.")]
        [DefaultValue(64)]
        [Browsable(true)]
        public int PCoIPUdpportRange_Part
        {
            // The retry range is stored separately from the base port, and each is clamped only
            // against its own bounds.
            get { return client_udpport_range; }
            // Bounds are 0 and 64511, which is 65535 minus 1024: -1 becomes 0, 70000 becomes
            // 64511, and 64 stays. With the starting values 50002 and 64, the two fields span
            // ports 50002 to 50066.
            set { client_udpport_range = (value < 0 ? 0 : (value > 64511 ? 64511 : value)); }
        }

        /// <summary>
        /// Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS).
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.client_use_os_udpport", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("    Allow OS to automatically determine UDP port")]
        [Description("Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS). This setting applies to the client only.\r\n\r\nTo configure manually, enter both a UDP port and retry port range. The UDP port value specifies the base UDP port to use. The UDP port range value determines how many additional ports to try if the base port is not available. The range spans from the base port to the sum of the base port and port range. For example, if the base port is 50002 and the port range is 64, the range spans from 50002 to 50066. By default, the base port is 50002 and the port range is 64.\r\n\r\nChecking 'Allow OS to automatically determine UDP port' instructs the client OS to ignore the manually set values and automatically choose a UDP port not in use by other programs.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool PCoIPUdpportClientBindToPort_Part { get; set; }

        /// <summary>
        /// Determines whether to apply the 'Configure PCoIP virtual channels' setting.
        /// </summary>
        [Category("PCoIP Settings")]
        [DisplayName("Configure PCoIP virtual channels")]
        [Description("Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.\r\n\r\nVirtual channels that are used in PCoIP sessions must appear on the virtual channel authorization list. Virtual channels that appear in the unauthorized virtual channel list cannot be used in PCoIP sessions.\r\n\r\nYou can specify a maximum of 15 virtual channels for use in PCoIP sessions.\r\n\r\nSeparate multiple channel names with the vertical bar (|) character. Forexample, the virtual channel authorization string to allow the mksvchan and vdp_rdpvcbridge virtual channels is mksvchan|vdp_vdpvcbridge.\r\n\r\nIf a channel name contains the vertical bar or backslash (\\) character, insert a backslash character before it. For example, type the channel name awk|ward\\channel as awk\\|ward\\channel.\r\n\r\nWhen the authorized virtual channel list is empty, all virtual channels are disallowed. When the unauthorized virtual channel list is empty, all virtual channels are allowed.\r\n\r\nThe virtual channels setting applies to both agent and client. Virtual channels must be enabled on both agent and client for virtual channels to be used.\r\n\r\nThe virtual channels setting provides a separate check box that allows you to disable remote clipboard processing on the PCoIP host. This value applies to the agent only.\r\n\r\nBy default, all virtual channels are enabled, including clipboard processing.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(PolicyStateConverter))]
        public bool PCoIPVchan_Policy { get; set; }

        /// <summary>
        /// Child names for PCoIPVchan_Policy, including the enum-valued PCoIPDisableVchan_Part. As
        /// with the other lists, each string must equal a property name exactly.
        /// </summary>
        private readonly List<string> PCoIPVchan_Parts = new List<string>
        {   // child member names, which are hidden when the above policy is disabled.
            "PCoIPDisableVchan_Part",
            "PCoIPVchanAuthList_Part",
            "PCoIPVchanUnauthList_Part"
        };

        /// <summary>
        ///Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.
        /// </summary>
        protected string vchan_auth_list = "";

        /// <summary>
        ///Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.
        /// </summary>
        protected string vchan_unauth_list = "";

        /// <summary>
        ///Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.vchan_auth_list")]
        [DisplayName("    Enter the authorized virtual channel list:")]
        [Description("Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.\r\n\r\nVirtual channels that are used in PCoIP sessions must appear on the virtual channel authorization list. Virtual channels that appear in the unauthorized virtual channel list cannot be used in PCoIP sessions.\r\n\r\nYou can specify a maximum of 15 virtual channels for use in PCoIP sessions.\r\n\r\nSeparate multiple channel names with the vertical bar (|) character. Forexample, the virtual channel authorization string to allow the mksvchan and vdp_rdpvcbridge virtual channels is mksvchan|vdp_vdpvcbridge.\r\n\r\nIf a channel name contains the vertical bar or backslash (\\) character, insert a backslash character before it. For example, type the channel name awk|ward\\channel as awk\\|ward\\channel.\r\n\r\nWhen the authorized virtual channel list is empty, all virtual channels are disallowed. When the unauthorized virtual channel list is empty, all virtual channels are allowed.\r\n\r\nThe virtual channels setting applies to both agent and client. Virtual channels must be enabled on both agent and client for virtual channels to be used.\r\n\r\nThe virtual channels setting provides a separate check box that allows you to disable remote clipboard processing on the PCoIP host. This value applies to the agent only.\r\n\r\nBy default, all virtual channels are enabled, including clipboard processing.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string PCoIPVchanAuthList_Part
        {
            // The channel list is stored as a single string without parsing. Separators, escapes
            // and the number of entries are not examined in this class.
            get { return vchan_auth_list; }
            set { vchan_auth_list = value; }
        }

        /// <summary>
        ///Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.vchan_unauth_list")]
        [DisplayName("    Enter the unauthorized virtual channel list:")]
        [Description("Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.\r\n\r\nVirtual channels that are used in PCoIP sessions must appear on the virtual channel authorization list. Virtual channels that appear in the unauthorized virtual channel list cannot be used in PCoIP sessions.\r\n\r\nYou can specify a maximum of 15 virtual channels for use in PCoIP sessions.\r\n\r\nSeparate multiple channel names with the vertical bar (|) character. Forexample, the virtual channel authorization string to allow the mksvchan and vdp_rdpvcbridge virtual channels is mksvchan|vdp_vdpvcbridge.\r\n\r\nIf a channel name contains the vertical bar or backslash (\\) character, insert a backslash character before it. For example, type the channel name awk|ward\\channel as awk\\|ward\\channel.\r\n\r\nWhen the authorized virtual channel list is empty, all virtual channels are disallowed. When the unauthorized virtual channel list is empty, all virtual channels are allowed.\r\n\r\nThe virtual channels setting applies to both agent and client. Virtual channels must be enabled on both agent and client for virtual channels to be used.\r\n\r\nThe virtual channels setting provides a separate check box that allows you to disable remote clipboard processing on the PCoIP host. This value applies to the agent only.\r\n\r\nBy default, all virtual channels are enabled, including clipboard processing.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string PCoIPVchanUnauthList_Part
        {
            // Stored unchecked like the authorized list. Both lists start as empty strings,
            // matching their DefaultValue("") attributes, and Equals compares them through
            // EqualsIgnoreCase.
            get { return vchan_unauth_list; }
            set { vchan_unauth_list = value; }
        }

        /// <summary>
        ///Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.enable_vchan", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord)]
        [DisplayName("    Virtual channel setting:")]
        [Description("Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.\r\n\r\nVirtual channels that are used in PCoIP sessions must appear on the virtual channel authorization list. Virtual channels that appear in the unauthorized virtual channel list cannot be used in PCoIP sessions.\r\n\r\nYou can specify a maximum of 15 virtual channels for use in PCoIP sessions.\r\n\r\nSeparate multiple channel names with the vertical bar (|) character. Forexample, the virtual channel authorization string to allow the mksvchan and vdp_rdpvcbridge virtual channels is mksvchan|vdp_vdpvcbridge.\r\n\r\nIf a channel name contains the vertical bar or backslash (\\) character, insert a backslash character before it. For example, type the channel name awk|ward\\channel as awk\\|ward\\channel.\r\n\r\nWhen the authorized virtual channel list is empty, all virtual channels are disallowed. When the unauthorized virtual channel list is empty, all virtual channels are allowed.\r\n\r\nThe virtual channels setting applies to both agent and client. Virtual channels must be enabled on both agent and client for virtual channels to be used.\r\n\r\nThe virtual channels setting provides a separate check box that allows you to disable remote clipboard processing on the PCoIP host. This value applies to the agent only.\r\n\r\nBy default, all virtual channels are enabled, including clipboard processing.")]
        [DefaultValue(VchanMode.Option0)]
        [Browsable(true)]
        public VchanMode PCoIPDisableVchan_Part
        {
            // Any VchanMode value is accepted as given, including an integer cast to the enum that
            // names no member.
            get { return enable_vchan; }
            set { enable_vchan = value; }
        }

        /// <summary>
        /// No initializer, so the field starts at the enum's zero value.
        /// </summary>
        protected VchanMode enable_vchan;

        /// <summary>
        /// This policy sets the size of the client image cache (in MB).
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.image_cache_size_mb", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Set the Image Cache Size in Megabytes (default 250 MB):")]
        [Description("Controls the size of the PCoIP client image cache. The client uses image caching to store portions of the display that were previously transmitted. Image caching reduces the amount of data that is retransmitted.\r\n\r\nThis setting applies only to Windows and Linux clients when View Client, View Agent, and View Connection Server are a View 5.0 or later release.\r\n\r\nWhen this setting is not configured or disabled, PCoIP uses a default client image cache size of 250MB.\r\n\r\nWhen you enable this setting, you can configure a client image cache size from a minimum of 50 MB to a maximum of 1024 MB. The default value is 250MB.")]
        [DefaultValue(250)]
        [Browsable(true)]
        public int PCoIPImageCachingCacheSizeMb_Part
        {
            // Returns the cache size in megabytes. Only values in 50..1024 come out of the setter.
            get { return image_cache_size_mb; }
            // Clamps to 50..1024: 10 becomes 50, 2048 becomes 1024, and 250, the starting value,
            // stays.
            set { image_cache_size_mb = (value < 50 ? 50 : (value > 1024 ? 1024 : value)); }
        }

        /// <summary>
        /// Controls the size of the PCoIP client image cache.
        /// </summary>
        protected int image_cache_size_mb = 250;

        /// <summary>
        /// This policy controls the FIPS140-2 approved mode of operation.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.enable_fips_mode", ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Enable the FIPS 140-2 approved mode of operation")]
        [Description("Determines whether to use only FIPS 140-2 approved cryptographic algorithms and protocols to establish a remote PCoIP connection. Enabling this setting overrides the disabling of AES128-GCM encryption.\r\n\r\nThis setting applies to both agent and client. You can configure either endpoint or both endpoints to operate in FIPS mode. Configuring a single endpoint to operate in FIPS mode limits the encryption algorithms that are available for session negotiation.\r\n\r\nFIPS mode is available for View 4.5 and later. For View 4.0.x and earlier, FIPS mode is not available, and configuring this setting has no effect. When this setting is disabled or not configured, FIPS mode is not used.\r\n\r\n")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool PCoIPFipsMode_Policy
        {
            // A plain bool. Nothing in this class ties it to the encryption flags; turning it on
            // leaves enable_aes_128_gcm as it was.
            get { return enable_fips_mode; }
            set { enable_fips_mode = value; }
        }

        /// <summary>
        /// Controls the FIPS 140-2 approved mode of operation.
        /// </summary>
        protected bool enable_fips_mode = true;

        /// <summary>
        /// This policy configures the PCoIP transport header.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.transport_session_priority", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Configure the PCoIP transport header")]
        [Description("Configures the PCoIP transport header. \r\n\r\nPCoIP transport header is a 32-bit long header which is added to all PCoIP UDP packets (only if the transport header is enabled/supported by both sides). PCoIP transport header allows network devices to make better prioritization/Qos decisions when dealing with network congestions. The transport header is enabled by default.  \r\n\r\nThe transport session priority determines the PCoIP session priority reported in the PCoIP Transport Header. Network devices make better prioritization/Qos decisions based on the specified transport session priority.  The transport session priority value is negotiated by the PCoIP agent and client.  If agent has specified a transport session priority value (high, medium, or low), then the session uses the agent specified session priority.  If only the client has specified a transport session priority (high, medium, or low), then the session uses the client specified session priority.  If neither agent nor client has specified a transport session priority (or specified 'undefined priority'), then the session uses/defaults to the medium session priority.")]
        [DefaultValue(TransportSessionPriority.Undefined)]
        [Browsable(true)]
        public TransportSessionPriority PCoIPTransportHdr_Policy
        {
            // Any TransportSessionPriority value is stored as given. The field starts at
            // Undefined, which is the declared default.
            get { return transport_session_priority; }
            set { transport_session_priority = value; }
        }

        /// <summary>
        /// Controls the transport session priority.
        /// </summary>
        protected TransportSessionPriority transport_session_priority = TransportSessionPriority.Undefined;

        /// <summary>
        /// This policy configures the PCoIP event log verbosity ranging from 0 (least verbose) to 3 (most verbose).
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.event_filter_mode", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Configure PCoIP event log verbosity")]
        [Description("This policy enables the configuration of the PCoIP event log verbosity ranging from 0 (least verbose) to 3 (most verbose).\r\n\r\nWhen this policy is Disabled or Not Configured, the default event log verbosity setting is 2.  When this policy is Configured, the setting controls the verbosity level as described above.\r\n\r\nWhen this setting is modified during an active PCoIP session, it will take effect immediately.")]
        [DefaultValue(2)]
        [Browsable(true)]
        public int PCoIPEventLogFilter_Policy
        {
            get { return event_filter_mode; }
            // Clamps to 0..3: -1 becomes 0, 5 becomes 3, and the starting value 2 stays.
            set { event_filter_mode = (value < 0 ? 0 : (value > 3 ? 3 : value)); }
        }

        /// <summary>
        /// Controls the verbosity level of the PCoIP host (Agent and SG) and client (Windows-based products) event logs. Level can be values [0..3]
        /// </summary>
        protected int event_filter_mode = 2;

        /// <summary>
        /// This policy configures the PCoIP event log cleanup by time.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.event_days_to_keep_log", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Configure PCoIP event log cleanup by time in days")]
        [Description("This policy enables the configuration of the PCoIP event log cleanup by time in days.\r\n\r\nWhen this policy is Configured, the setting controls the log file cleanup by time in days, i.e for a non-zero setting of n, log files older than n days will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by time. When this policy is Disabled or Not Configured, the default event log cleanup by time in days setting is 7.  \r\n\r\nThe log file cleanup is performed once at session startup; any change to the setting will not be applied until the next session.")]
        [DefaultValue(7)]
        [Browsable(true)]
        public int PCoIPEventCleanLogFilesTime_Policy
        {
            get { return event_days_to_keep_log; }
            // Clamps to 0..1000: -3 becomes 0 and 5000 becomes 1000. A value of 0 is within the
            // range and is kept.
            set { event_days_to_keep_log = (value < 0 ? 0 : (value > 1000 ? 1000 : value)); }
        }

        /// <summary>
        /// Controls the cleanup by time in days. i.e. for a non-zero setting of n, log files older than n days will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by time. Time can be in the range [0..1000], with a default 7
        /// </summary>
        protected int event_days_to_keep_log = 7;

        /// <summary>
        /// This policy configures the PCoIP event log cleanup by size.
        /// </summary>
        [Category("PCoIP Settings")]
        [RegistryValueInfo("pcoip.event_size_to_keep_log_mb", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord)]
        [DisplayName("Configure PCoIP event log cleanup by size in MB")]
        [Description("This policy enables the configuration of the PCoIP event log cleanup by size in MB.\r\n\r\nWhen this policy is Configured, the setting controls the log file cleanup by size in MB, i.e for a non-zero setting of m, log files larger than m MB will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by size. When this policy is Disabled or Not Configured, the default event log cleanup by size in MB setting is 100.  \r\n\r\nThe log file cleanup is performed once at session startup; any change to the setting will not be applied until the next session.")]
        [DefaultValue(100)]
        [Browsable(true)]
        public int PCoIPEventCleanLogFilesSize_Policy
        {
            get { return event_size_to_keep_log_mb; }
            // The same 0..1000 clamp as the cleanup time, applied here to megabytes: 1500 becomes
            // 1000, and the starting value is 100.
            set { event_size_to_keep_log_mb = (value < 0 ? 0 : (value > 1000 ? 1000 : value)); }
        }

        /// <summary>
        /// Controls the cleanup size based on the event log file size in megabytes [MB]. i.e. for a non-zero setting of m, log files larger than n MB will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by size. Size can be in the range [0..1000], with a default 100
        /// </summary>
        protected int event_size_to_keep_log_mb = 100;

        /// <summary>
        /// Both constructors only forward to the base class. The field initializers above have
        /// already set every value to its declared default by then, and the four toggles start
        /// false as auto-property defaults.
        /// </summary>
        public HorizonPcoipSettings() : base() { }

        /// <summary>
        /// Forwards the uid to the base constructor. Nothing here loads values or derives the
        /// toggles; in this class only Load and the toggle setters change them.
        /// </summary>
        public HorizonPcoipSettings(Int32 uid) : base(uid) { }

        /// <summary>
        /// Loads the object's properties given its UID and derives the policy toggles from the loaded values.
        /// </summary>
        /// <param name="uid"></param>
        public override bool Load(Int32 uid)
        {
            // The base load runs first so that the fields hold the loaded values before the
            // toggles are derived from them. Deriving the toggles earlier would read the values
            // from before the load.
            bool loaded = base.Load(uid);

            // if any of the child members has a non-default value, set the corresponding policy to true;
            // if all child members have default values, set the corresponding policy to false.
            PCoIPSessionNegotiationSSL_Policy = AnyNotDefaultValue(PCoIPSessionNegotiationSSL_Parts);
            // Example: if the loaded values leave all three Disable views equal to their defaults,
            // this toggle becomes false and GetProperties hides them. If any one algorithm is
            // disabled, the toggle becomes true and all three are shown.
            PCoIPEncryption_Policy = AnyNotDefaultValue(PCoIPEncryption_Parts);
            // Example: a loaded base port of 50010 instead of 50002 is enough to turn this toggle
            // on. That shows all three UDP children, including the two that are still at their
            // defaults.
            PCoIPUdpClient_Policy = AnyNotDefaultValue(PCoIPUdpClient_Parts);
            // The toggles are set whether or not the base load succeeded. A failed load still
            // resets them from whatever values the fields hold at that point.
            PCoIPVchan_Policy = AnyNotDefaultValue(PCoIPVchan_Parts);

            // Returns the base result unchanged; the toggle derivation does not affect it.
            return loaded;
        }

        public override bool Equals(object obj)
        {
            // A null argument is unequal to any instance.
            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any object that is not a HorizonPcoipSettings, including
            // other classes derived from the same base.
            HorizonPcoipSettings other = obj as HorizonPcoipSettings;
            // Casting to object makes this a reference null test rather than a call to the
            // overloaded == operator defined below.
            if ((Object)other == null)
            {
                return false;
            }

            // Hands off to the typed overload, which performs the member comparison.
            return Equals(other);
        }

        /// <summary>
        /// Compares current object with another HorizonPcoipSettings object to see if all 'non-policy' properties are deep equal.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(HorizonPcoipSettings other)
        {
            // This test goes through the overloaded == operator. That operator settles a null
            // argument with ReferenceEquals and its own null checks, and never calls back into
            // Equals in that case.
            if (other == null)
            {
                return false;
            }

            // Every stored setting is compared, including the hidden Enable_* values through their
            // Disable views. The four toggles are not compared, so two objects that differ only in
            // which groups are switched on compare equal. Strings go through EqualsIgnoreCase,
            // while numbers, bools and enums use Equals. The && chain stops at the first mismatch.
            if (PCoIPMaxLinkRate_Part.Equals(other.PCoIPMaxLinkRate_Part)
                && PCoIPMtuSize_Part.Equals(other.PCoIPMtuSize_Part)
                && PCoIPBandwidthFloor_Part.Equals(other.PCoIPBandwidthFloor_Part)
                && PCoIPAudio_Policy.Equals(other.PCoIPAudio_Policy)
                && PCoIPCertificateStoreName_Part.EqualsIgnoreCase(other.PCoIPCertificateStoreName_Part)
                && PCoIPCertificateCAStoreName_Part.EqualsIgnoreCase(other.PCoIPCertificateCAStoreName_Part)
                && PCoIPCipherAES128_Part.Equals(other.PCoIPCipherAES128_Part)
                && PCoIPDisableSalsa20256Round12_Part.Equals(other.PCoIPDisableSalsa20256Round12_Part)
                && PCoIPDisableAes128Gcm_Part.Equals(other.PCoIPDisableAes128Gcm_Part)
                && PCoIPDisableAes256Gcm_Part.Equals(other.PCoIPDisableAes256Gcm_Part)
                && PCoIPUdpport_Part.Equals(other.PCoIPUdpport_Part)
                && PCoIPUdpportRange_Part.Equals(other.PCoIPUdpportRange_Part)
                && PCoIPUdpportClientBindToPort_Part.Equals(other.PCoIPUdpportClientBindToPort_Part)
                && PCoIPDisableVchan_Part.Equals(other.PCoIPDisableVchan_Part)
                && PCoIPVchanAuthList_Part.EqualsIgnoreCase(other.PCoIPVchanAuthList_Part)
                && PCoIPVchanUnauthList_Part.EqualsIgnoreCase(other.PCoIPVchanUnauthList_Part)
                && PCoIPImageCachingCacheSizeMb_Part.Equals(other.PCoIPImageCachingCacheSizeMb_Part)
                && PCoIPFipsMode_Policy.Equals(other.PCoIPFipsMode_Policy)
                && PCoIPTransportHdr_Policy.Equals(other.PCoIPTransportHdr_Policy)
                && PCoIPEventLogFilter_Policy.Equals(other.PCoIPEventLogFilter_Policy)
                && PCoIPEventCleanLogFilesTime_Policy.Equals(other.PCoIPEventCleanLogFilesTime_Policy)
                && PCoIPEventCleanLogFilesSize_Policy.Equals(other.PCoIPEventCleanLogFilesSize_Policy)
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The operator form of equality. It is also what the null test inside
        /// Equals(HorizonPcoipSettings) resolves to.
        /// </summary>
        public static bool operator ==(HorizonPcoipSettings a, HorizonPcoipSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                // Covers the same instance as well as both sides being null.
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                // Exactly one side is null here, because the reference test above already caught
                // the case where both are null.
                return false;
            }

            // Both sides are non-null, so the member comparison decides.
            return a.Equals(b);
        }

        public static bool operator !=(HorizonPcoipSettings a, HorizonPcoipSettings b)
        {
            // Defined through == so that the two operators never disagree.
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }

        #region ICustomTypeDescriptor interface implementation
        // Most methods simply call the .NET default implementation.
        // GetProperties is modified to support dynamic properties.

        public AttributeCollection GetAttributes()
        {
            // Passing true tells TypeDescriptor not to call back into this object's own
            // ICustomTypeDescriptor members; without it, these methods would end up calling
            // themselves. The same argument appears in every forwarding member of this region.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            // Returns the converter for the object as a whole. Per-property converters such as
            // PolicyStateConverter and EnableDisableConverter come with the property descriptors
            // instead.
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Gets the collection of property descriptors for the HorizonPcoipSettings instance.
        /// Child properties are left out while their parent policy is disabled.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Starts from the framework's descriptors for the given attribute filter. It drops a
            // descriptor only when its name is in a group list and that group's toggle is false;
            // names outside all four lists, including the toggles themselves, always pass.
            // Example: with PCoIPUdpClient_Policy false and the other toggles true, the three UDP
            // children are removed and everything else remains. ToArray fixes the result at call
            // time, so a toggle change shows only when the grid asks again, which
            // RefreshProperties on the toggles triggers.
            return new PropertyDescriptorCollection(
                TypeDescriptor.GetProperties(this, attributes, true)
                .Cast<PropertyDescriptor>()
                .Where(p => !PCoIPSessionNegotiationSSL_Parts.Contains(p.Name) || PCoIPSessionNegotiationSSL_Policy)
                .Where(p => !PCoIPEncryption_Parts.Contains(p.Name) || PCoIPEncryption_Policy)
                .Where(p => !PCoIPUdpClient_Parts.Contains(p.Name) || PCoIPUdpClient_Policy)
                .Where(p => !PCoIPVchan_Parts.Contains(p.Name) || PCoIPVchan_Policy)
                .ToArray()
                );
        }

        /// <summary>
        /// Gets the collection of property descriptors for the HorizonPcoipSettings instance.
        /// Child properties are left out while their parent policy is disabled.
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {
            // The same filtering without an attribute filter. Non-browsable properties such as the
            // Enable_* views and KeyPath are therefore included in this result. Keep the four
            // conditions in step with the overload above so that both report the same visible
            // children.
            return new PropertyDescriptorCollection(
                TypeDescriptor.GetProperties(this, true)
                .Cast<PropertyDescriptor>()
                .Where(p => !PCoIPSessionNegotiationSSL_Parts.Contains(p.Name) || PCoIPSessionNegotiationSSL_Policy)
                .Where(p => !PCoIPEncryption_Parts.Contains(p.Name) || PCoIPEncryption_Policy)
                .Where(p => !PCoIPUdpClient_Parts.Contains(p.Name) || PCoIPUdpClient_Policy)
                .Where(p => !PCoIPVchan_Parts.Contains(p.Name) || PCoIPVchan_Policy)
                .ToArray()
                );
        }

        /// <summary>
        /// Return "this".
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor returned by GetProperties is applied to this instance.
            return this;
        }
        #endregion

        /// <summary>
        /// Test if any of the properties have a non-default value, mostly used to determine policy toggling.
        /// </summary>
        /// <param name="propertyNames"></param>
        /// <returns></returns>
        private bool AnyNotDefaultValue(IEnumerable<string> propertyNames)
        {
            // Checks each listed name in order and stops at the first one whose value from
            // GetPropertyValue is not equal to the value from GetDefaultValue; an empty list gives
            // false. The comparison calls Equals on the object returned for the default, so a
            // match needs both values to be of the same type. For example, a boxed int 0 matches
            // an int property holding 0.
            return propertyNames.Any(s => !this.GetDefaultValue(s).Equals(this.GetPropertyValue(s)));
        }
    }
}
