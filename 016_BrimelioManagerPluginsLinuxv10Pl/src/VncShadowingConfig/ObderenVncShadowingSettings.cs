/*
 * Holds the VNC shadowing options for one configuration uid and moves them to and from the remote
 * registry key REG_KEY through RemotingClient. OpenRegKey returns a positive handle on success.
 * Load, Save and Delete all go through it, and Copy chains Load into Save. Equality compares all
 * eight stored values, so a loaded copy can be checked against an edited one.
 */
using System;
using System.IO;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.VncShadowingConfig
{
  public class ObderenVncShadowingSettings : ICloneable, IEquatable<ObderenVncShadowingSettings> {
    public static readonly string REG_KEY = Path.Combine(Properties.Resources.SystemRegKey, "vnc.cfg");

    /// <summary>
    /// Key passed to ObderenCrypto for both Encode on save and Decode on load, so the stored
    /// password value can only be read back with this same key.
    /// </summary>
    private const string CRYPT_KEY = "<CRYPT_KEY>";

    public bool DisableVnc { get; set; }
    public bool OnBoot { get; set; }
    /// <summary>
    /// Derived and never stored: OnBoot true gives OnDemand false, and the reverse.
    /// </summary>
    public bool OnDemand { get { return !OnBoot; } }
    public bool ShowAccept { get; set; }
    /// <summary>
    /// Starts true, so a settings object whose key was never read reports auto-accept on.
    /// </summary>
    private bool autoAccept = true;
    public bool AutoAccept { 
      get {
        return this.autoAccept;
      } 
      set
      {
        this.autoAccept = value;
      } }

    public const int DEFAULT_TIMEOUT = 5;
    public int Timeout { get; set; }
    public bool Protected { get; set; }
    private string password = "";
    public string Password { get {
        return this.password;
      }
    
      set
      {
        this.password = value;
      } }
    public bool ConnectMessages { get; set; }

    public const string DISABLE_VNC_VALUE_NAME = "disable_vnc";
    public const string ON_BOOT_VALUE_NAME = "on_boot";
    public const string SHOW_ACCEPT_VALUE_NAME = "show_accept";
    public const string AUTO_ACCEPT_VALUE_NAME = "auto_accept";
    public const string TIMEOUT_VALUE_NAME = "timeout";
    public const string PROTECTED_VALUE_NAME = "protected";
    public const string PASSWORD_VALUE_NAME = "password";
    public const string CONNECT_MESSAGES_VALUE_NAME = "connect_messages";

    public ObderenVncShadowingSettings() {
      ;
    }

    /// <summary>
    /// With create false, a missing root or key yields a non-positive result. The -1 is returned
    /// only when the root itself fails to open.
    /// </summary>
    public static int OpenRegKey(int uid, bool create = false) {
      int regroot = -1;
      RemotingClient client = RemotingClient.Instance;

      if (0 < (regroot = client.Reg_OpenRoot(uid, create)))
        return client.Reg_OpenKey(regroot, REG_KEY, create: create);
      else
        return -1;
    }

    /// <summary>
    /// If the key cannot be opened, defaults come back: AutoAccept true, an empty Password, Timeout
    /// 0 and every other flag false. If a read throws, the exception is logged, the fields already
    /// read keep their values, and the rest stay at defaults.
    /// </summary>
    public static ObderenVncShadowingSettings Load(int uid) {
      int regkey = -1;
      RemotingClient client = RemotingClient.Instance;
      ObderenVncShadowingSettings rtn = new ObderenVncShadowingSettings();
      try {
        if (0 < (regkey = OpenRegKey(uid, false))) {
          rtn.DisableVnc = client.Reg_GetValue(regkey, DISABLE_VNC_VALUE_NAME).Boolean;
          rtn.OnBoot = client.Reg_GetValue(regkey, ON_BOOT_VALUE_NAME).Boolean;
          rtn.ShowAccept = client.Reg_GetValue(regkey, SHOW_ACCEPT_VALUE_NAME).Boolean;
          rtn.AutoAccept = client.Reg_GetValue(regkey, AUTO_ACCEPT_VALUE_NAME).Boolean;
          rtn.Timeout = (int)client.Reg_GetValue(regkey, TIMEOUT_VALUE_NAME).DWord;
          rtn.Protected = client.Reg_GetValue(regkey, PROTECTED_VALUE_NAME).Boolean;
          rtn.Password = Toolkit.ObderenCrypto.Decode(CRYPT_KEY, client.Reg_GetValue(regkey, PASSWORD_VALUE_NAME).String);
          rtn.ConnectMessages = client.Reg_GetValue(regkey, CONNECT_MESSAGES_VALUE_NAME).Boolean;
        }
      }
      catch (Exception ex) {
        Logging.ConsoleLog.LogException(ex, true);
      }
      return rtn;
    }

    /// <summary>
    /// Opens with create true, so a missing key is made. Every value, Timeout included, is written
    /// as a String kind; a Timeout of 5 is stored as "5". Nothing is written if the handle is not
    /// positive.
    /// </summary>
    public void Save(int uid) {
      int regkey = -1;
      RemotingClient client = RemotingClient.Instance;

      if (0 < (regkey = OpenRegKey(uid, true))) {
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, DISABLE_VNC_VALUE_NAME, ConfigBool.ToLowerString(DisableVnc));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, ON_BOOT_VALUE_NAME, ConfigBool.ToLowerString(OnBoot));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, SHOW_ACCEPT_VALUE_NAME, ConfigBool.ToLowerString(ShowAccept));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, AUTO_ACCEPT_VALUE_NAME, ConfigBool.ToLowerString(AutoAccept));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, TIMEOUT_VALUE_NAME, Timeout.ToString());
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, PROTECTED_VALUE_NAME, ConfigBool.ToLowerString(Protected));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, PASSWORD_VALUE_NAME, Toolkit.ObderenCrypto.Encode(CRYPT_KEY, this.Password));
        client.Reg_SetValue(regkey, Microsoft.Win32.RegistryValueKind.String, CONNECT_MESSAGES_VALUE_NAME, ConfigBool.ToLowerString(ConnectMessages));
      }
    }

    /// <summary>
    /// Opens without create, so a missing key is left alone.
    /// </summary>
    public static void Delete(int uid) {
      int regkey = -1;

      if (0 < (regkey = OpenRegKey(uid))) {
        RemotingClient.Instance.Reg_DeleteKey(regkey);
      }
    }

    /// <summary>
    /// If the source key is missing, Load returns defaults and those defaults are written to the
    /// destination, creating its key.
    /// </summary>
    public static void Copy(int srcid, int dstid) {
      ObderenVncShadowingSettings.Load(srcid).Save(dstid);
    }
    #region ICloneable Members

    /// <summary>
    /// Shallow copy; the clone shares the Password string, which cannot be changed in place.
    /// </summary>
    public object Clone() {
      return this.MemberwiseClone();
    }
    #endregion
    #region IEquatable<ObderenVncShadowingSettings> Members

    public override bool Equals(object obj) {
      if (null == obj)
        return false;

      // The as cast returns null for any other type, which gives false.
      ObderenVncShadowingSettings objAsClass = obj as ObderenVncShadowingSettings;
      if (null == objAsClass)
        return false;

      return this.Equals(objAsClass);
    }

    public bool Equals(ObderenVncShadowingSettings other) {
      if (other == null)
        return false;

      if (
        this.DisableVnc.Equals(other.DisableVnc)
        && this.OnBoot.Equals(other.OnBoot)
        && this.ShowAccept.Equals(other.ShowAccept)
        && this.AutoAccept.Equals(other.AutoAccept)
        && this.Timeout.Equals(other.Timeout)
        && this.Protected.Equals(other.Protected)
        && this.Password.Equals(other.Password)
        && this.ConnectMessages.Equals(other.ConnectMessages)
      )
        return true;
      else
        return false;
    }
    public static bool operator ==(ObderenVncShadowingSettings a, ObderenVncShadowingSettings b) {
      // Covers both sides being null, and the same instance, before any member is read.
      if (System.Object.ReferenceEquals(a, b))
        return true;

      // Casting to object keeps the null test from calling this operator again.
      if (((object)a == null) || ((object)b == null))
        return false;

      return a.Equals(b);
    }

    public static bool operator !=(ObderenVncShadowingSettings a, ObderenVncShadowingSettings b) {
      return !(a == b);
    }
    #endregion
    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }
}
