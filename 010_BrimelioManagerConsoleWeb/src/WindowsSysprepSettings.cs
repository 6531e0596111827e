/*
 * Flattens a SysprepSettings object into prefixed properties for the web console. Where a choice
 * exists, each current value comes with its list of allowed values: locales, color depths,
 * resolutions, time zones and local groups. The parameterless constructor fills in values from a
 * new SysprepSettings built for X86 and named "Default". The other constructor copies from a given
 * instance and can rename it. String setters turn null or empty input into an empty string, but
 * the constructors write fields directly, so strings copied from the source can stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Sysprep;

namespace Brimelio.Manager.Console.Web
{
   public class WindowsSysprepSettings
   {
      /// <summary>
      /// If an exception occurs, copying stops at that point. Fields already assigned keep their
      /// values, the rest stay at default values (null, false, 0), and nothing is logged.
      /// </summary>
      public WindowsSysprepSettings()
      {
         try
         {
            SysprepSettings sps = new SysprepSettings(null, System.Reflection.ProcessorArchitecture.X86);
            // The name is always "Default" and is not taken from sps.
            name = "Default";
            autoLogon_Enabled = sps.AutoLogonEnabled;
            autoLogon_Domain = sps.AutoLogonDomain;
            autoLogon_Username = sps.AutoLogonUsername;
            autoLogon_Password = sps.AutoLogonPassword;
            culture_InputLocale = sps.InputLocales;
            // Culture_InputLocale holds the selected locales from sps, while this is the shared
            // static Locale.LOCALES table, the same for every instance.
            culture_InputLocales = Locale.LOCALES;
            culture_SystemLocale = sps.SystemLocale;
            // The UI language starts as the system locale, so both fields begin equal.
            culture_UILanguage = sps.SystemLocale;
            culture_UserLocale = sps.UserLocale;
            desktop_GoToDesktopOnSignin = sps.GoToDesktopOnSignIn;
            desktop_ShowAppsOnTaskbar = sps.ShowWindowsStoreAppsOnTaskbar;
            // The choice lists for color depths, resolutions and time zones come from static
            // members, not from sps.
            display_ColorDepths = SysprepSettings.ColorDepths;
            display_ColorDepth = sps.ColorDepth;
            display_Resolution = sps.Resolution;
            display_Resolutions = DisplayResolution.Resolutions;
            display_HorzResolution = sps.HorizontalResolution;
            display_VertResolution = sps.VerticalResolution;
            // The enum is stored as its name, so ProcessorArchitecture.X86 becomes "X86".
            cpu_TargetProcArch = sps.ProcessorArchitecture.ToString();
            timezone_AutoDaylightTime = sps.AutoDaylightSavingsTime;
            timezone_TimeZone = sps.SystemTimeZone;
            timezone_TimeZones = SysprepSettings.GetTimeZones();
            userAccount_EnableLocalAdmin = sps.EnableLocalAdmin;
            userAccount_CopyUserProfile = sps.CopyProfile;
            userAccount_AdminPassword = sps.AdminPassword;
            userAccount_LocalAccounts = sps.LocalAccounts;
            userAccount_LocalGroups = LocalAccount.LOCAL_GROUPS.ToList();
            // A missing OS version becomes an empty string, not null.
            version_TargetOS = sps.OsVersion != null ? sps.OsVersion.ToString() : "";
            winFeature_EnableStartMenu = sps.EnableStartMenu;
            winFeature_ShowPowerButton = sps.ShowPowerButtonOnStartScreen;
            winFeature_ShowInetExplorer = sps.ShowInternetExplorer;
            winFeature_ShowMediaPlayer = sps.ShowWindowsMediaPlayer;
            firewall_EnableFirewall = sps.EnableFirewall;
            firewall_DisableNotifications = sps.DisableFirewallNotifications;
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Copies every setting from sysprepSettings. If sysprepSettings is null, nothing is
      /// assigned, and every field keeps its default, including null strings and lists.
      /// </summary>
      public WindowsSysprepSettings(SysprepSettings sysprepSettings, string newName = "")
      {
         if (sysprepSettings != null)
         {
            // A non-blank newName replaces the source name. newName "  " is blank, so the source
            // name is kept.
            if (!string.IsNullOrWhiteSpace(newName))
            {
               name = newName;
            }
            else
            {
               // The field is written directly and skips the Name setter, so a null source name
               // stays null.
               name = sysprepSettings.Name;
            }
            autoLogon_Enabled = sysprepSettings.AutoLogonEnabled;
            autoLogon_Domain = sysprepSettings.AutoLogonDomain;
            autoLogon_Username = sysprepSettings.AutoLogonUsername;
            autoLogon_Password = sysprepSettings.AutoLogonPassword;
            culture_InputLocale = sysprepSettings.InputLocales;
            culture_InputLocales = Locale.LOCALES;
            culture_SystemLocale = sysprepSettings.SystemLocale;
            // As in the other constructor, the UI language copies the system locale.
            culture_UILanguage = sysprepSettings.SystemLocale;
            culture_UserLocale = sysprepSettings.UserLocale;
            desktop_GoToDesktopOnSignin = sysprepSettings.GoToDesktopOnSignIn;
            desktop_ShowAppsOnTaskbar = sysprepSettings.ShowWindowsStoreAppsOnTaskbar;
            display_ColorDepths = SysprepSettings.ColorDepths;
            display_ColorDepth = sysprepSettings.ColorDepth;
            display_Resolution = sysprepSettings.Resolution;
            display_Resolutions = DisplayResolution.Resolutions;
            display_HorzResolution = sysprepSettings.HorizontalResolution;
            display_VertResolution = sysprepSettings.VerticalResolution;
            cpu_TargetProcArch = sysprepSettings.ProcessorArchitecture.ToString();
            timezone_AutoDaylightTime = sysprepSettings.AutoDaylightSavingsTime;
            timezone_TimeZone = sysprepSettings.SystemTimeZone;
            timezone_TimeZones = SysprepSettings.GetTimeZones();
            userAccount_EnableLocalAdmin = sysprepSettings.EnableLocalAdmin;
            userAccount_CopyUserProfile = sysprepSettings.CopyProfile;
            userAccount_AdminPassword = sysprepSettings.AdminPassword;
            userAccount_LocalAccounts = sysprepSettings.LocalAccounts;
            // ToList builds a new list for each instance, so changes to UserAccount_LocalGroups do
            // not touch LOCAL_GROUPS.
            userAccount_LocalGroups = LocalAccount.LOCAL_GROUPS.ToList();
            version_TargetOS = sysprepSettings.OsVersion != null ? sysprepSettings.OsVersion.ToString() : "";
            winFeature_EnableStartMenu = sysprepSettings.EnableStartMenu;
            winFeature_ShowPowerButton = sysprepSettings.ShowPowerButtonOnStartScreen;
            winFeature_ShowInetExplorer = sysprepSettings.ShowInternetExplorer;
            winFeature_ShowMediaPlayer = sysprepSettings.ShowWindowsMediaPlayer;
            firewall_EnableFirewall = sysprepSettings.EnableFirewall;
            firewall_DisableNotifications = sysprepSettings.DisableFirewallNotifications;
         }
      }

      protected string name;
      /// <summary>
      /// The setter maps null or empty input to an empty string, and the other string properties
      /// below follow the same rule. The constructors bypass it.
      /// </summary>
      public string Name { get => name; set => name = !String.IsNullOrEmpty(value) ? value : ""; }

      protected bool autoLogon_Enabled;
      public bool AutoLogon_Enabled { get => autoLogon_Enabled; set => autoLogon_Enabled = value; }

      protected string autoLogon_Domain;
      public string AutoLogon_Domain { get => autoLogon_Domain; set => autoLogon_Domain = !String.IsNullOrEmpty(value) ? value : ""; }

      protected string autoLogon_Username;
      public string AutoLogon_Username { get => autoLogon_Username; set => autoLogon_Username = !String.IsNullOrEmpty(value) ? value : ""; }

      protected string autoLogon_Password;
      public string AutoLogon_Password { get => autoLogon_Password; set => autoLogon_Password = !String.IsNullOrEmpty(value) ? value : ""; }

      protected List<Locale> culture_InputLocale;
      /// <summary>
      /// The setter stores null as given, unlike the string properties.
      /// </summary>
      public List<Locale> Culture_InputLocale { get => culture_InputLocale; set => culture_InputLocale = value; }

      protected SortedList<string, string> culture_InputLocales;
      /// <summary>
      /// SortedList keeps the locale table ordered by key.
      /// </summary>
      public SortedList<string, string> Culture_InputLocales { get => culture_InputLocales; set => culture_InputLocales = value; }

      protected string culture_SystemLocale;
      public string Culture_SystemLocale { get => culture_SystemLocale; set => culture_SystemLocale = !String.IsNullOrEmpty(value) ? value : ""; }

      protected string culture_UILanguage;
      public string Culture_UILanguage { get => culture_UILanguage; set => culture_UILanguage = !String.IsNullOrEmpty(value) ? value : ""; }

      protected string culture_UserLocale;
      public string Culture_UserLocale { get => culture_UserLocale; set => culture_UserLocale = !String.IsNullOrEmpty(value) ? value : ""; }

      protected bool desktop_GoToDesktopOnSignin;
      public bool Desktop_GoToDesktopOnSignin { get => desktop_GoToDesktopOnSignin; set => desktop_GoToDesktopOnSignin = value; }

      protected bool desktop_ShowAppsOnTaskbar;
      public bool Desktop_ShowAppsOnTaskbar { get => desktop_ShowAppsOnTaskbar; set => desktop_ShowAppsOnTaskbar = value; }

      protected int[] display_ColorDepths;
      /// <summary>
      /// Has no setter, so the color depth choices come only from the constructors.
      /// </summary>
      public int[] Display_ColorDepths { get => display_ColorDepths; }

      protected int display_ColorDepth;
      /// <summary>
      /// The setter accepts any int and does not check it against Display_ColorDepths.
      /// </summary>
      public int Display_ColorDepth { get => display_ColorDepth; set => display_ColorDepth = value; }

      protected DisplayResolution display_Resolution;
      /// <summary>
      /// Display_Resolution and the separate horizontal and vertical values are stored
      /// independently, so setting one does not update the others.
      /// </summary>
      public DisplayResolution Display_Resolution { get => display_Resolution; set => display_Resolution = value; }

      protected List<DisplayResolution> display_Resolutions;
      public List<DisplayResolution> Display_Resolutions { get => display_Resolutions; set => display_Resolutions = value; }

      protected int display_HorzResolution;
      public int Display_HorzResolution { get => display_HorzResolution; set => display_HorzResolution = value; }

      protected int display_VertResolution;
      public int Display_VertResolution { get => display_VertResolution; set => display_VertResolution = value; }

      protected string cpu_TargetProcArch;
      /// <summary>
      /// Holds an architecture name such as "X86", and any non-empty text is accepted.
      /// </summary>
      public string Cpu_TargetProcArch { get => cpu_TargetProcArch; set => cpu_TargetProcArch = !String.IsNullOrEmpty(value) ? value : ""; }

      protected bool timezone_AutoDaylightTime;
      public bool Timezone_AutoDaylightTime { get => timezone_AutoDaylightTime; set => timezone_AutoDaylightTime = value; }

      protected string timezone_TimeZone;
      /// <summary>
      /// Any non-empty text is accepted, and nothing checks it against the keys of
      /// Timezone_TimeZones.
      /// </summary>
      public string Timezone_TimeZone { get => timezone_TimeZone; set => timezone_TimeZone = !String.IsNullOrEmpty(value) ? value : ""; }

      protected SortedDictionary<string, TimeZoneInfo> timezone_TimeZones;
      /// <summary>
      /// Read-only, and SortedDictionary keeps the time zones ordered by their string key.
      /// </summary>
      public SortedDictionary<string, TimeZoneInfo> Timezone_TimeZones { get => timezone_TimeZones; }

      protected bool userAccount_EnableLocalAdmin;
      public bool UserAccount_EnableLocalAdmin { get => userAccount_EnableLocalAdmin; set => userAccount_EnableLocalAdmin = value; }

      protected bool userAccount_CopyUserProfile;
      public bool UserAccount_CopyUserProfile { get => userAccount_CopyUserProfile; set => userAccount_CopyUserProfile = value; }

      protected string userAccount_AdminPassword;
      public string UserAccount_AdminPassword { get => userAccount_AdminPassword; set => userAccount_AdminPassword = !String.IsNullOrEmpty(value) ? value : ""; }

      protected List<LocalAccount> userAccount_LocalAccounts;
      /// <summary>
      /// The setter stores null as given.
      /// </summary>
      public List<LocalAccount> UserAccount_LocalAccounts { get => userAccount_LocalAccounts; set => userAccount_LocalAccounts = value; }

      protected List<string> userAccount_LocalGroups;
      public List<string> UserAccount_LocalGroups { get => userAccount_LocalGroups; set => userAccount_LocalGroups = value; }

      protected string version_TargetOS;
      /// <summary>
      /// Empty when the source had no OS version.
      /// </summary>
      public string Version_TargetOS { get => version_TargetOS; set => version_TargetOS = !String.IsNullOrEmpty(value) ? value : ""; }

      protected bool winFeature_EnableStartMenu;
      public bool WinFeature_EnableStartMenu { get => winFeature_EnableStartMenu; set => winFeature_EnableStartMenu = value; }

      protected bool winFeature_ShowPowerButton;
      public bool WinFeature_ShowPowerButton { get => winFeature_ShowPowerButton; set => winFeature_ShowPowerButton = value; }

      protected bool winFeature_ShowInetExplorer;
      public bool WinFeature_ShowInetExplorer { get => winFeature_ShowInetExplorer; set => winFeature_ShowInetExplorer = value; }

      protected bool winFeature_ShowMediaPlayer;
      public bool WinFeature_ShowMediaPlayer { get => winFeature_ShowMediaPlayer; set => winFeature_ShowMediaPlayer = value; }

      protected bool firewall_EnableFirewall;
      public bool Firewall_EnableFirewall { get => firewall_EnableFirewall; set => firewall_EnableFirewall = value; }

      protected bool firewall_DisableNotifications;
      public bool Firewall_DisableNotifications { get => firewall_DisableNotifications; set => firewall_DisableNotifications = value; }
   }
}
