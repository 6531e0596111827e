/*
 * Describes the scripted-login policy values for the desktop client: connection target,
 * credentials, window layout, a fixed guest resolution, and USB and plugin switches. Each property
 * is tagged with the registry value name it maps to under the key that KeyPath returns, plus
 * category, display name and description text for a property grid. GetProperties works with
 * LockedGuestSize to hide the width and height entries while that switch is off. Equals compares
 * every exposed setting, so two instances read from identical policy values compare equal.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Serialization;
using DynamicAccess.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Size = System.Drawing.Size;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
  /// <summary>
  /// Serializable, with a type description provider attribute, and also implements
  /// ICustomTypeDescriptor so it can filter which properties a designer sees.
  /// </summary>
  [Serializable]
  [TypeDescriptionProvider(typeof(DA_TypeDescriptionProvider))]
  public  class HorizonClientScriptingSettings : HorizonSettingsBase, IEquatable<HorizonClientScriptingSettings>, ICustomTypeDescriptor
  {
    #region Hiding ancestor members
    
    /// <summary>
    /// Declared with new, so it hides the base class's KeyName; KeyPath returns this constant, so
    /// every instance of this class points at the same client policy key.
    /// </summary>
    private new const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client";

    /// <summary>
    /// Hidden from the grid and read-only because the key is fixed per class rather than edited per
    /// instance.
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


    #region Default Connection


    /// <summary>
    /// The string settings start as "", matching their DefaultValue(""). A fresh instance therefore
    /// matches its declared defaults, and Equals starts out comparing non-null strings.
    /// </summary>
    [Category("Default Connection")]
    [RegistryValueInfo("ServerURL")]
    [DisplayName("Server URL")]
    [Description(@"Determines the URL used by View Client during login. For example: http://view1.example.com")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ServerURL
    {
      get { return serverURL; }
      set { serverURL = value; }
    }

    protected string serverURL = "";

    [Category("Default Connection")]
    [RegistryValueInfo("DomainName")]
    [DisplayName("Logon DomainName")]
    [Description(@"Determines the NETBIOS domain used by View Client during login. For example: EXAMPLE")]
    [DefaultValue("")]
    [Browsable(true)]
    public string DomainName
    {
      get { return domainName; }
      set { domainName = value; }
    }

    protected string domainName = "";

    [Category("Default Connection")]
    [RegistryValueInfo("UserName")]
    [DisplayName("Logon UserName")]
    [Description(@"Determines the username used by View Client during login.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string UserName
    {
      get { return userName; }
      set { userName = value; }
    }

    protected string userName = "";

    /// <summary>
    /// PasswordPropertyText masks the value in a property grid. Equals compares it
    /// case-sensitively, unlike the other string settings.
    /// </summary>
    [Category("Default Connection")]
    [RegistryValueInfo("Password")]
    [DisplayName("Logon Password")]
    [Description(@"Determines the password used by View Client during login.

Warning: this password is stored in plain text by Active Directory")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Browsable(true)]
    public string Password
    {
      get { return password; }
      set { password = value; }
    }

    protected string password = "";


    [Category("Default Connection")]
    [RegistryValueInfo("DesktopName")]
    [DisplayName("DesktopName to select")]
    [Description(@"Determines the default desktop used by View Client during login.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string DesktopName
    {
      get { return desktopName; }
      set { desktopName = value; }
    }

    protected string desktopName = "";




    [Category("Default Connection")]
    [RegistryValueInfo("DesktopLayout")]
    [DisplayName("DesktopLayout")]
    [Description("Determines the display state of the View Client window when the desktop is launched.")]
    [DefaultValue(DesktopLayout.FullScreen)]
    [Browsable(true)]
    public DesktopLayout DesktopLayout
    {
      get { return desktopLayout; }
      set { desktopLayout = value; }
    }

    /// <summary>
    /// Has no initializer, so it holds the enum's zero value until assigned. The DefaultValue
    /// attribute only describes a default for designers; it does not set the field.
    /// </summary>
    protected DesktopLayout desktopLayout;




    /// <summary>
    /// RefreshProperties.All makes a property grid re-query the property list after this value
    /// changes. GetProperties then adds or removes the width and height entries according to the
    /// new value.
    /// </summary>
    [Category("Default Connection")]
    [RegistryValueInfo("LockedGuestSize")]
    [DisplayName("Locked Guest Size")]
    [Description(@"Determines the screen resolution of the remote desktop. Once you have enabled the setting, remote desktop autofit functionality will be disabled. 

Minimum screen size: 640x480 
Maximum screen size: 4096x4096

Note: this setting does not apply to RDP connections")]
    [DefaultValue(false)]
    [Browsable(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool LockedGuestSize { get; set; }

    /// <summary>
    /// The setter clamps to 640–4096: 500 is stored as 640, 5000 as 4096, and 1920 is kept. Written
    /// as a DWord registry value.
    /// </summary>
    [Category("Default Connection")]
    [RegistryValueInfo("LockedGuestWidth", ValueKind = Microsoft.Win32.RegistryValueKind.DWord)]
    [DisplayName("    Locked Width ")]
    [Description(@"Determines the screen resolution of the remote desktop. Once you have enabled the setting, remote desktop autofit functionality will be disabled. 

Minimum screen size: 640x480 
Maximum screen size: 4096x4096

Note: this setting does not apply to RDP connections")]
    [DefaultValue(1600)]
    [Browsable(true)]
    public int LockedGuestWidth
    {
      get { return lockedGuest.Width; }
      set { lockedGuest.Width = value < 640 ? 640 : value > 4096 ? 4096 : value; }
    }

    /// <summary>
    /// The setter clamps to 480–4096: 300 is stored as 480, 9000 as 4096, and 1080 is kept.
    /// </summary>
    [Category("Default Connection")]
    [RegistryValueInfo("LockedGuestHeight", ValueKind = Microsoft.Win32.RegistryValueKind.DWord)]
    [DisplayName("    Locked Height")]
    [Description(@"Determines the screen resolution of the remote desktop. Once you have enabled the setting, remote desktop autofit functionality will be disabled. 

Minimum screen size: 640x480 
Maximum screen size: 4096x4096

Note: this setting does not apply to RDP connections")]
    [DefaultValue(1200)]
    [Browsable(true)]
    public int LockedGuestHeight
    {
      get { return lockedGuest.Height; }
      set { lockedGuest.Height = value < 480 ? 480 : value > 4096 ? 4096 : value; }
    }
    /// <summary>
    /// Compared with PropertyDescriptor.Name in GetProperties, so these strings must stay identical
    /// to the two property names above.
    /// </summary>
    private static readonly string[] LockedGuestSizeSubPolicies =
    {
      "LockedGuestWidth", "LockedGuestHeight"
    };

    /// <summary>
    /// Holds both dimensions in one Size, starting at 1600x1200 to match the DefaultValue
    /// attributes. The initializer does not pass through the clamping setters.
    /// </summary>
    protected Size lockedGuest = new Size(1600, 1200);






    [Category("Default Connection")]
    [RegistryValueInfo("NonInteractive")]
    [DisplayName("Suppress error messages (when fully scripted only)")]
    [Description(@"Determines if error messages are displayed during login.

Note: This property is only applied when the login process is fully scripted, that is, when all the requisite login information has been pre-populated beforehand through policy.

Note: If the login fails on account of incorrect login information being entered, the user is not notified and the View Client wswc.exe process will be terminated automatically.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool NonInteractive { get; set; }


    [Category("Default Connection")]
    [RegistryValueInfo("SingleAutoConnect")]
    [DisplayName("Automatically connect if only one launch item is entitled")]
    [Description(@"Automatically connect to the desktop or app if it is the only one entitled for the login user.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool SingleAutoConnect { get; set; }

    [Category("Default Connection")]
    [RegistryValueInfo("noTSCAddins")]
    [DisplayName("Disable 3rd-party Terminal Services plugins")]
    [Description(@"When this property is set to true, no checking takes place for 3rd-party Terminal Services plugins installed as normal RDP plugins. This setting does not affect View specific plugins, such as USB redirection. If this policy is not configured, the detection and use of 3rd-party plugins is enabled by default.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool NoTSCAddins { get; set; }


    [Category("Default Connection")]
    [RegistryValueInfo("connectUSBOnStartup")]
    [DisplayName("Connect all USB devices to the desktop on launch")]
    [Description(@"Automatically connects all available USB devices on the host to a desktop when that desktop is launched.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool ConnectUSBOnStartup { get; set; }


    [Category("Default Connection")]
    [RegistryValueInfo("connectUSBOnInsert")]
    [DisplayName("Connect USB devices to the desktop when they are plugged in")]
    [Description(@"Automatically connects USB devices when they are plugged in to the host to the desktop with which the user is currently working.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool ConnectUSBOnInsert { get; set; }



    #endregion 

    /// <summary>
    /// Only this constructor resets LockedGuestSize through ResetPropertyValue; the uid overload
    /// leaves it at its field default.
    /// </summary>
    public HorizonClientScriptingSettings()
    {
      this.ResetPropertyValue("LockedGuestSize");
    }

    public HorizonClientScriptingSettings(int uid)
      : base(uid)
    {
      
    }

    /// <summary>
    /// Accepts subclasses too, because the is-check passes for them before the typed Equals runs.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is HorizonClientScriptingSettings && Equals(obj as HorizonClientScriptingSettings);
    }

    /// <summary>
    /// The == null test uses the overloaded operator, which settles null by reference checks before
    /// it could call back into Equals. The strings are compared ignoring case, except Password.
    /// Every listed property must match, so a difference only in ConnectUSBOnInsert still yields
    /// false.
    /// </summary>
    public bool Equals(HorizonClientScriptingSettings other)
    {
      if (other == null) return false;

      if (ServerURL.EqualsIgnoreCase(other.ServerURL) &&
        UserName.EqualsIgnoreCase(other.UserName) &&
        DomainName.EqualsIgnoreCase(other.DomainName) &&
        Password.Equals(other.Password) &&
        DesktopName.EqualsIgnoreCase(other.DesktopName) &&
        DesktopLayout.Equals(other.DesktopLayout) &&
        LockedGuestSize.Equals(other.LockedGuestSize) &&
        LockedGuestWidth.Equals(other.LockedGuestWidth) &&
        LockedGuestHeight.Equals(other.LockedGuestHeight) &&
        NonInteractive.Equals(other.NonInteractive) &&
        SingleAutoConnect.Equals(other.SingleAutoConnect) &&
        NoTSCAddins.Equals(other.NoTSCAddins) &&
        ConnectUSBOnStartup.Equals(other.ConnectUSBOnStartup) &&
        ConnectUSBOnInsert.Equals(other.ConnectUSBOnInsert)
        )
      {
        return true;
      }
      

      return false;
    }

    /// <summary>
    /// ReferenceEquals covers the case where both are null or both are the same instance. The
    /// object casts keep the single-null checks from re-entering this operator.
    /// </summary>
    public static bool operator ==(HorizonClientScriptingSettings a, HorizonClientScriptingSettings b)
    {
      if (ReferenceEquals(a, b))
      {
        return true;
      }

      if ((object)a == null || (object)b == null)
      {
        return false;
      }

      return a.Equals(b);
    }

    /// <summary>
    /// Defined as the negation of ==, so the null handling stays the same for both operators.
    /// </summary>
    public static bool operator !=(HorizonClientScriptingSettings a, HorizonClientScriptingSettings b)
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


    #region ICustomTypeDescriptor

    /// <summary>
    /// Each member passes noCustomTypeDesc true, so TypeDescriptor builds the answer from the
    /// type's metadata instead of calling back into this ICustomTypeDescriptor, which would
    /// recurse.
    /// </summary>
    public AttributeCollection GetAttributes()
    {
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
    /// Keeps every descriptor while LockedGuestSize is true. Otherwise it drops the two names in
    /// LockedGuestSizeSubPolicies: with the switch off, the grid lists every property except Locked
    /// Width and Locked Height.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      return new PropertyDescriptorCollection((from PropertyDescriptor p in TypeDescriptor.GetProperties(this, attributes, true)
                          where (LockedGuestSize || (!LockedGuestSize && !LockedGuestSizeSubPolicies.Contains(p.Name)))
                          select p).ToArray());
    }

    /// <summary>
    /// Applies the same LockedGuestSize filter as the overload above, but without an attribute
    /// filter on the base list.
    /// </summary>
    public PropertyDescriptorCollection GetProperties()
    {
      return new PropertyDescriptorCollection((from PropertyDescriptor p in TypeDescriptor.GetProperties(this, true)
                          where (LockedGuestSize || (!LockedGuestSize && !LockedGuestSizeSubPolicies.Contains(p.Name)))
                          select p).ToArray());
    }

    /// <summary>
    /// Every descriptor returned above belongs to this instance, so the grid reads and writes
    /// values on it directly.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }
    #endregion

  }
}
