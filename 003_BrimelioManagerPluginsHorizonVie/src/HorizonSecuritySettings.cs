/*
 * Describes the security policy values for the desktop client, stored under a Security subkey of
 * the client policy key that KeyPath returns. Each property names its registry value through
 * RegistryValueInfo; a few add options such as writing enums as 32-bit integers or using their own
 * subkey. Properties whose declared default is true, a non-zero enum or a preset string get
 * explicit backing fields initialized to that default, because plain auto-properties would start
 * at false or zero. Equals compares every setting, using case-insensitive comparisons for the
 * server list and the cipher string.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
#endregion

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
  /// <summary>
  /// Serializable and equatable. Unlike the scripting settings class, it does not filter its
  /// property list, so every browsable property always shows.
  /// </summary>
  [Serializable]
  public class HorizonSecuritySettings : HorizonSettingsBase, IEquatable<HorizonSecuritySettings>
  {
    
    #region Hiding ancestor members
    
    /// <summary>
    /// Hides the base KeyName, and KeyPath returns it, placing these values one level below the
    /// client key.
    /// </summary>
    private new const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client\Security";

    /// <summary>
    /// Read-only and hidden from the grid, so the key cannot be edited per instance.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    public override string KeyPath
    {
      get
      {
        return KeyName;
      }
    }
    #endregion

    [Category("Security Settings")]
    [RegistryValueInfo("LogInAsCurrentUser_Display")]
    [DisplayName("Display option to Log in as current user")]
    [Description(@"Determines if the Log in as current user checkbox is visible in the Windows View Client.

This setting is enabled by default.

If this option is set to 'off', the user will not be able to override the 'Default value of Log in as current user checkbox' option.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool LogInAsCurrentUser_Display
    {
      get { return logInAsCurrentUser_Display; }
      set { logInAsCurrentUser_Display = value; }
    }

    /// <summary>
    /// Starts true to agree with DefaultValue(true); an auto-property here would start false.
    /// </summary>
    protected bool logInAsCurrentUser_Display = true;


    [Category("Security Settings")]
    [RegistryValueInfo("LogInAsCurrentUser")]
    [DisplayName("Default value of the 'Log in as current user' checkbox")]
    [Description(@"Sets whether the 'Log in as current user' checkbox is checked by default.

This setting is disabled by default.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool LogInAsCurrentUser { get; set; }


    /// <summary>
    /// The attribute carries its own KeyPath, so this list maps to a dedicated subkey rather than
    /// the Security key. StringCollectionEditor lets the grid edit the list as lines of text.
    /// </summary>
    [Category("Security Settings")]
    [RegistryValueInfo("BrokersTrustedForDelegation", KeyPath = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client\Security\BrokersTrustedForDelegation")]
    [DisplayName("Servers Trusted For Delegation")]
    [Description(@"Sets the list of View Connection Servers that are allowed to have credentials delegated to them. This is used with 'Log in as current user'.

By default all servers are trusted.

You can add servers using any of 3 different formats:
domain\system$
system$@domain.dom
SPN (Service Principal Name).")]
    [DefaultValue(typeof(List<String>), "{ }")]
    [Browsable(true)]
    [Editor("System.Windows.Forms.Design.StringCollectionEditor,System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public List<string> BrokersTrustedForDelegation
    {
      get { return brokersTrustedForDelegation; }
      // Stores the given list reference itself, so later changes to the caller's list show up here
      // too.
      set { brokersTrustedForDelegation = value; }
    }

    /// <summary>
    /// Starts as an empty list, meaning no servers are listed until some are added.
    /// </summary>
    protected List<string> brokersTrustedForDelegation = new List<string>();


    [Category("Security Settings")]
    [RegistryValueInfo("IgnoreRevocation")]
    [DisplayName("Ignore certificate revocation problems")]
    [Description(@"Determines if errors associated with a revoked server certificate are ignored.

These errors occur when the certificate sent by the server has been revoked or the client cannot verify the certificate's revocation status.

This setting is disabled by default.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IgnoreRevocation { get; set; }


    /// <summary>
    /// EnumAsInt32 asks for the enum to be written as a 32-bit integer value. The backing field
    /// starts at WarnButAllow to match the declared default.
    /// </summary>
    [Category("Security Settings")]
    [RegistryValueInfo("CertCheckMode", EnumAsInt32 = true)]
    [DisplayName("Certificate verification mode")]
    [Description(@"Configures the certificate checking behavior of the View Client.

When this property is set to 'No Security', no certificate checking is performed.

When this property is set to 'Warn But Allow', the user is warned but allowed to proceed if the server certificate is self-signed. If the server certificate is self-signed, the certificate name is allowed to not match the server name. This is the default value.

When this property is set to 'Full Security', all certificate errors are reported to the user and they are not allowed to connect to the server.")]
    [DefaultValue(CertCheckMode.WarnButAllow)]
    [Browsable(true)]
    public CertCheckMode CertCheckMode
    {
      get { return certCheckMode; }
      set { certCheckMode = value; }
    }

    protected CertCheckMode certCheckMode = CertCheckMode.WarnButAllow;


    [Category("Security Settings")]
    [RegistryValueInfo("EnableSmartCardSSO")]
    [DisplayName("Enable Single Sign-On for smart card authentication")]
    [Description(@"Enables Single Sign-On for smart card authentication. This requires the View Client to store the encrypted smart card PIN in memory momentarily before submitting it to the View Connection Server.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool EnableSmartCardSSO
    {
      get { return enableSmartCardSSO; }
      set { enableSmartCardSSO = value; }
    }

    protected bool enableSmartCardSSO = true;


    [Category("Security Settings")]
    [RegistryValueInfo("EnableJumplist")]
    [DisplayName("Enable jump list integration")]
    [Description(@"Enables adding a jump list to the View Client icon in the taskbar on Windows 7 and later to allow users to easily connect to recent View Connection Servers and remote desktops. This feature is enabled by default.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool EnableJumplist
    {
      get { return enableJumplist; }
      set { enableJumplist = value; }
    }

    protected bool enableJumplist = true;


    [Category("Security Settings")]
    [RegistryValueInfo("AllowCmdLineCredentials")]
    [DisplayName("Allow command line credentials")]
    [Description(@"Allow credentials such as a password or PIN to be provided via command line parameters.

This setting is enabled by default.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool AllowCmdLineCredentials
    {
      get { return allowCmdLineCredentials; }
      set { allowCmdLineCredentials = value; }
    }

    protected bool allowCmdLineCredentials = true;


    /// <summary>
    /// Also written as a 32-bit integer, and its field starts at Enable, the declared default.
    /// </summary>
    [Category("Security Settings")]
    [RegistryValueInfo("EnableTicketSSLAuth", EnumAsInt32 = true)]
    [DisplayName("Enable SSL encrypted framework channel")]
    [Description(@"Enable SSL encrypted framework channel

Enable: Enable SSL, allow fallback to desktops with no SSL support
Disable: Disable SSL
Enforce: Enable SSL, refuse to connect to desktops with no SSL support")]
    [DefaultValue(TicketSSLAuthMode.Enable)]
    [Browsable(true)]
    public TicketSSLAuthMode EnableTicketSSLAuth
    {
      get { return enableTicketSSLAuth; }
      set { enableTicketSSLAuth = value; }
    }

    protected TicketSSLAuthMode enableTicketSSLAuth = TicketSSLAuthMode.Enable;


    /// <summary>
    /// This and the following three deprecated switches are plain auto-properties, so they start
    /// false, which matches their DefaultValue(false).
    /// </summary>
    [Category("Security Settings")]
    [RegistryValueInfo("IgnoreCertCnInvalid")]
    [DisplayName("Ignore incorrect SSL certificate common name (host name field) [Deprecated]")]
    [Description(@"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with incorrect server certificate common names are disabled.

This error occurs when the common name on the certificate does not correlate with the hostname of the server that sends it.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IgnoreCertCnInvalid { get; set; }


    [Category("Security Settings")]
    [RegistryValueInfo("IgnoreCertDateInvalid")]
    [DisplayName("Ignore bad SSL certificate date received from the server [Deprecated]")]
    [Description(@"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with invalid server certificate dates are disabled.

This error occurs when the date on certificate sent by the server has passed.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IgnoreCertDateInvalid { get; set; }




    [Category("Security Settings")]
    [RegistryValueInfo("IgnoreUnknownCa")]
    [DisplayName("Ignore unknown certificate authority problems [Deprecated]")]
    [Description(@"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with an unknown certification authority on the server certificate are ignored.

This error occurs when the certificate sent by the server is signed by an untrusted third-party authority.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IgnoreUnknownCa { get; set; }



    [Category("Security Settings")]
    [RegistryValueInfo("IgnoreWrongUsage")]
    [DisplayName("Ignore incorrect usage problems [Deprecated]")]
    [Description(@"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with incorrect usage of a server certificate are ignored.

This error occurs when the certificate sent by the server intended for some purpose other than verifying the identity of the sender and encrypting server communications.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IgnoreWrongUsage { get; set; }


    /// <summary>
    /// The description concatenates DefaultSSLCipherList. That only compiles because it is a const,
    /// since attribute arguments must be compile-time constants.
    /// </summary>
    [Category("Security Settings")]
    [RegistryValueInfo("SSLCipherList")]
    [DisplayName("Configures SSL protocols and cryptographic algorithms")]
    [Description(@"Configures cipher list to restrict the use of certain cryptographic algorithms and protocols before establishing an encrypted SSL connection. The cipher list consists of one or more cipher strings separated by colons. Note that all cipher strings are case sensitive.

If the feature is enabled, the default value is: 
   '" + DefaultSSLCipherList + @"'

That means: SSL v3.0, TLS v1.0 and TLS v1.1 are enabled(SSL v2.0 and TLS v1.2 are disabled). Cipher suites using 128 or 256 bit AES and remove anonymous DH algorithms, then sort the current cipher list in order of encryption algorithm key length.

Reference link for the configuration:
http://www.openssl.org/docs/apps/ciphers.html#")]
    [DefaultValue(DefaultSSLCipherList)]
    [Browsable(true)]
    public string SSLCipherList
    {
      get { return sslCipherList; }
      set { sslCipherList = value; }
    }
    /// <summary>
    /// One constant feeds the description text, the DefaultValue attribute and the field
    /// initializer below, so changing it keeps all three consistent.
    /// </summary>
    public const string DefaultSSLCipherList = "SSLv3:TLSv1:TLSv1.1:AES:!aNULL:@STRENGTH";
    protected string sslCipherList = DefaultSSLCipherList;
    
    
    /// <summary>
    /// Nothing to do here; the field initializers already give every setting its declared default.
    /// </summary>
    public HorizonSecuritySettings()
    {
      
    }

    public HorizonSecuritySettings(int uid)
      : base(uid)
    {
      
    }

    /// <summary>
    /// Any HorizonSecuritySettings, including a subclass instance, passes the is-check and goes on
    /// to the typed comparison.
    /// </summary>
    public override bool Equals(Object obj)
    {
      return obj is HorizonSecuritySettings && Equals(obj as HorizonSecuritySettings);
    }
    
    /// <summary>
    /// The overloaded == settles a null argument by reference checks before any field is read.
    /// </summary>
    public bool Equals(HorizonSecuritySettings other)
    {
      if (other == null) return false;
      
      // The broker lists must have the same order and length, with items compared ignoring case:
      // ["Srv$"] equals ["srv$"], but ["a","b"] does not equal ["b","a"]. The cipher string is
      // compared ignoring case as well.
      return
        LogInAsCurrentUser_Display == other.logInAsCurrentUser_Display &&
        LogInAsCurrentUser == other.LogInAsCurrentUser &&
        BrokersTrustedForDelegation.SequenceEqual(other.BrokersTrustedForDelegation, StringComparer.OrdinalIgnoreCase) &&
        IgnoreRevocation == other.IgnoreRevocation &&
        CertCheckMode == other.CertCheckMode && 
        EnableSmartCardSSO == other.EnableSmartCardSSO && 
        EnableJumplist == other.EnableJumplist && 
        AllowCmdLineCredentials == other.AllowCmdLineCredentials && 
        EnableTicketSSLAuth == other.EnableTicketSSLAuth && 
        IgnoreCertCnInvalid == other.IgnoreCertCnInvalid && 
        IgnoreCertDateInvalid == other.IgnoreCertDateInvalid && 
        IgnoreUnknownCa == other.IgnoreUnknownCa && 
        IgnoreWrongUsage == other.IgnoreWrongUsage && 
        SSLCipherList.EqualsIgnoreCase(other.SSLCipherList);
    }

    /// <summary>
    /// ReferenceEquals returns true when both are null or both are the same instance. The object
    /// casts test for a single null without re-entering this operator.
    /// </summary>
    public static bool operator ==(HorizonSecuritySettings a, HorizonSecuritySettings b)
    {
      if (ReferenceEquals(a, b))
      {
        return true;
      }

      if (((object)a == null) || ((object)b == null))
      {
        return false;
      }

      return a.Equals(b);
    }

    public static bool operator !=(HorizonSecuritySettings a, HorizonSecuritySettings b)
    {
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
  }
}
