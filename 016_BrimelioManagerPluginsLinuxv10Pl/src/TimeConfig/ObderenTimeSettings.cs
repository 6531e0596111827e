/*
 * Holds one client's time settings (time zone, NTP flag and NTP server) and moves them to and from
 * the clock.cfg key under the system key in the remote registry. The static constructor builds
 * REG_KEY and parses the zone resource once into the shared TimeZoneList. The instance constructor
 * uses that list to pick a default zone, and FindTimeZone uses it to resolve stored names. Load,
 * Save and Delete each reach the key through OpenRegKey, and Copy is a Load from one uid followed
 * by a Save to another.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.TimeConfig {
public class ObderenTimeSettings : ICloneable, IEquatable<ObderenTimeSettings>
{

  /// <summary>
  /// Assigned once in the static constructor.
  /// </summary>
  public static readonly String REG_KEY;

  public const String TIMEZONE_VALUE_NAME = "timezone";
  public const String USE_NTP_VALUE_NAME = "use_ntp";
  public const String NTP_SERVER_VALUE_NAME = "ntp_server";

  public const String DEFAULT_TIMEZONE = "America/Phoenix";

  /// <summary>
  /// Shared by all instances and sorted by zone name, because it comes from ParseZoneTab.
  /// </summary>
  public static List<ObderenTimeZone> TimeZoneList;

  private String ntpServer = "";

  public bool UseNTP { get; set; }
  public String TimeServer { 
    get { return ntpServer; }
    set { ntpServer = value; }
  }
  public ObderenTimeZone TimeZone { get; set; }

  /// <summary>
  /// The empty list is replaced at once by the parsed one, so the first assignment has no effect on
  /// the result.
  /// </summary>
  static ObderenTimeSettings() {
    REG_KEY = Path.Combine(Resources.SystemRegKey, "clock.cfg");
    TimeZoneList = new List<ObderenTimeZone>();
    TimeZoneList = ObderenTimeZone.ParseZoneTab(Resources.zone);
  }

  /// <summary>
  /// A new instance has no zone yet, so the default is always looked up; if DEFAULT_TIMEZONE is
  /// missing from the list, TimeZone stays null.
  /// </summary>
  public ObderenTimeSettings() : base() {
    if (TimeZone == null)
      TimeZone = TimeZoneList.Find(x => x.Name.Equals(DEFAULT_TIMEZONE, StringComparison.OrdinalIgnoreCase)) as ObderenTimeZone;
  }

  /// <summary>
  /// Returns the key handle when the root opens, otherwise -1; only Save passes create as true.
  /// </summary>
  public static int OpenRegKey(int uid, bool create=false) {
    int parentKey = -1;
    RemotingClient rclient = RemotingClient.Instance;
    if ((parentKey = rclient.Reg_OpenRoot(uid, create)) > 0) {
      return rclient.Reg_OpenKey(parentKey, REG_KEY, create);
    }
    return -1;
  }

  /// <summary>
  /// An unknown name yields an empty zone, not null. A linked entry is swapped for its target: a
  /// name whose AliasOf is "X/New" resolves to the "X/New" entry. If that target is missing, an
  /// empty zone is returned. Only one link step is followed.
  /// </summary>
  private static ObderenTimeZone FindTimeZone(String tzName) {
    ObderenTimeZone tz = TimeZoneList.Find(x => x.Name.EqualsIgnoreCase(tzName)) as ObderenTimeZone;

    if (tz == null) {
      tz = new ObderenTimeZone();

    // non-linked zones won't have an alias
    } else if (!tz.AliasOf.IsEmpty()) {
      String alias = tz.AliasOf;
      tz = TimeZoneList.Find(x => x.Name.Equals(alias, StringComparison.OrdinalIgnoreCase)) as ObderenTimeZone;
      if (tz == null) {
        tz = new ObderenTimeZone();
      }
    }

    return tz;
  }

  /// <summary>
  /// Any exception is logged and swallowed, so the caller gets the defaults plus whatever values
  /// were read before the failure.
  /// </summary>
  public static ObderenTimeSettings Load(int uid) {
    int key = -1;
    RemotingClient rclient = null;
    ObderenTimeSettings retVal = new ObderenTimeSettings();
    try {
      rclient = RemotingClient.Instance;
      if ((key = OpenRegKey(uid)) > 0) {
        retVal.TimeZone   = FindTimeZone(rclient.Reg_GetValue(key, TIMEZONE_VALUE_NAME).String);
        retVal.UseNTP     = rclient.Reg_GetValue(key, USE_NTP_VALUE_NAME).Boolean;
        retVal.TimeServer = rclient.Reg_GetValue(key, NTP_SERVER_VALUE_NAME).String;
      }
    } catch (Exception e) {
      ConsoleLog.LogException(e, true);
    }
    return retVal;
  }

  /// <summary>
  /// The stored zone is TimeZone.Value, so an alias is saved under its link target, and UseNTP is
  /// saved as a lowercase string. If the key cannot be opened or created, nothing is written.
  /// </summary>
  public void Save(int uid) {
    int key = -1;
    RemotingClient rclient = RemotingClient.Instance;
    if ((key = OpenRegKey(uid, true)) > 0) {
      rclient.Reg_SetValue(key, RegistryValueKind.String, TIMEZONE_VALUE_NAME, TimeZone.Value);
      rclient.Reg_SetValue(key, RegistryValueKind.String, USE_NTP_VALUE_NAME, ConfigBool.ToLowerString(UseNTP));
      rclient.Reg_SetValue(key, RegistryValueKind.String, NTP_SERVER_VALUE_NAME, TimeServer);

      rclient.ClientCfg_UpdateConfigUuid(uid);
    }
  }

  /// <summary>
  /// Opens without create, so a missing key causes no delete and no uuid update.
  /// </summary>
  public static void Delete(int uid) {
    int key = -1;
    RemotingClient rclient = RemotingClient.Instance;
    if ((key = OpenRegKey(uid)) > 0) {
      rclient.Reg_DeleteKey(key);
      rclient.ClientCfg_UpdateConfigUuid(uid);
    }
  }

  /// <summary>
  /// A source without stored settings copies the defaults to the destination.
  /// </summary>
  public static void Copy(int srcid, int dstid) {
    ObderenTimeSettings timeSettings = Load(srcid);
    timeSettings.Save(dstid);
  }

  /// <summary>
  /// Shallow copy: the clone and the original share the same TimeZone object.
  /// </summary>
  public object Clone() {
    return this.MemberwiseClone();
  }

  public override bool Equals(object obj) {
    if (obj == null) { return false; }
    ObderenTimeSettings s = obj as ObderenTimeSettings;
    if ((object)s == null) { return false; }
    return Equals(s);
  }

  /// <summary>
  /// TimeServer is compared case-insensitively; TimeZone uses the field-by-field equality of
  /// ObderenTimeZone.
  /// </summary>
  public bool Equals(ObderenTimeSettings other) {
    if (other == null) { return false; }
    return ( TimeZone.Equals(other.TimeZone)
          && UseNTP.Equals(other.UseNTP) 
          && TimeServer.EqualsIgnoreCase(other.TimeServer) );
  }

  public static bool operator ==(ObderenTimeSettings a, ObderenTimeSettings b) {
    if (Object.ReferenceEquals(a, b)) { return true; }
    if (((object)a == null) || ((object)b == null)) { return false; }
    return a.Equals(b);
  }

  public static bool operator !=(ObderenTimeSettings a, ObderenTimeSettings b) {
    return !(a == b);
  }

  public override int GetHashCode() {
    return base.GetHashCode();
  }

}

}
