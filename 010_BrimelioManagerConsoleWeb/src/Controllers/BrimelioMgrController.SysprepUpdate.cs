/*
 * Updates a stored Sysprep settings file from a browser form. The action decodes the posted JSON
 * into a dynamic object, fetches the thin client through a session-based remoting client, and
 * looks for a stored settings file whose name equals the decoded Name. It looks only for clients
 * reporting WES7-or-later or Win10-or-later. If such a file loads, each field is overwritten from
 * the decoded values, the object is saved, and its text is sent back through Sysprep_SaveSettings.
 * The browser gets Result "OK" with SettingsExists set to that save's result. Any exception is
 * logged and returned as Result "ERROR" with its message.
 */
namespace Brimelio.Manager.Console.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.ServiceModel;
    using System.Web;
    using System.Web.Mvc;
    using Newtonsoft.Json;
    using Brimelio.Manager.Client;
    using Brimelio.Manager.Common;
    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Sysprep;

    // The Manager Console controller class.
    public partial class BrimelioMgrController : Controller
    {
        // Controller actions
        public ActionResult WindowsSysprepUpdateSetting(
            string tcId,
            string windowsSysprepSetting
        )
        {
            // Parsing, remoting and conversion failures all land in the single catch below, so
            // every error reaches the browser in the same JSON shape.
            try
            {
                // The result is dynamic, so each property read below is bound at run time, and a
                // field the form omits shows up only when that line runs.
                dynamic windowsSysprepSettingParams = System.Web.Helpers.Json.Decode(windowsSysprepSetting);
                // This check runs before any remoting client is created, so bad input never opens
                // a connection.
                if (windowsSysprepSettingParams == null)
                {
                    throw new Exception("Failed to parse the Sysprep settings object.");
                }

                // Create a remoting client.
                using (RemotingPcClient remClient = this.GetRemotingClient(Session))
                {
                    // Retrieve the thin client information.
                    ThinClient tc = remClient.ThinClient_Get(tcId);

                    // Create the Sysprep settings object.
                    SysprepSettings sysprepSettings = null;
                    // sysprepExists gates the whole update. sysprepSaved stays false when no
                    // matching file loads, so that case still returns "OK", with SettingsExists
                    // false.
                    bool sysprepExists = false;
                    bool sysprepSaved = false;

                    // Verify the thin client retrieved.
                    if (tc == null)
                    {
                        // The throw happens inside the using block, so the remoting client is
                        // disposed before the catch logs the error.
                        throw new Exception("Failed to get the Thin Client information for the Sysprep settings.");
                    }

                    // Retrieve an existing Sysprep settings file for the updated thin client.
                    if (tc.WindowsVersion.IsWes7OrLater || tc.WindowsVersion.IsWin10OrLater)
                    {
                        // Only clients on the two Windows families checked above are searched. Any
                        // other client skips the update and gets SettingsExists false.
                        foreach (string filename in remClient.Sysprep_EnumerateSettings())
                        {
                            // With two strings this is an ordinal, case-sensitive match, so
                            // "Kiosk" does not match a stored "kiosk".
                            if (string.Equals(filename, windowsSysprepSettingParams.Name))
                            {
                                // Get the configuration
                                sysprepSettings = new SysprepSettings(
                                    windowsSysprepSettingParams.Name,
                                    tc.WindowsVersion.Version,
                                    tc.WindowsVersion.IsWow64 ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86
                                );

                                // The architecture comes from IsWow64: true gives Amd64, false
                                // gives X86. If LoadXml returns false, sysprepExists stays false,
                                // the loop goes on to the remaining names, and the loaded object
                                // is never used.
                                if (sysprepSettings.LoadXml(remClient.Sysprep_GetSettings(windowsSysprepSettingParams.Name)))
                                {
                                    sysprepExists = true;
                                    // The scan stops at the first file that both matches and
                                    // loads.
                                    break;
                                }
                            }
                        }
                    }

                    // Update the Sysprep settings object with the configuration settings provided.
                    if (sysprepExists)
                    {
                        // Now start updating the sysprep object with the configured settings.
                        List<Locale> configuredInputLocales = new List<Locale>();
                        // Both lists start empty and later replace the loaded ones, so locales and
                        // accounts from the stored file are dropped unless the form sends them
                        // again.
                        List<LocalAccount> configuredLocalAccounts = new List<LocalAccount>();

                        // Configure the Windows settings data
                        sysprepSettings.Name = windowsSysprepSettingParams.Name;
                        // Convert.ToBoolean accepts a JSON boolean or a string such as "true" or
                        // "False". Text like "yes" throws FormatException, which the catch returns
                        // as ERROR.
                        sysprepSettings.AutoLogonEnabled = Convert.ToBoolean(windowsSysprepSettingParams.AutoLogon_Enabled);
                        sysprepSettings.AutoLogonDomain = windowsSysprepSettingParams.AutoLogon_Domain;
                        sysprepSettings.AutoLogonUsername = windowsSysprepSettingParams.AutoLogon_Username;
                        // Both passwords are stored exactly as received, with no check for empty
                        // values.
                        sysprepSettings.AutoLogonPassword = windowsSysprepSettingParams.AutoLogon_Password;
                        sysprepSettings.SystemLocale = windowsSysprepSettingParams.Culture_SystemLocale;
                        sysprepSettings.UILanguage = windowsSysprepSettingParams.Culture_UILanguage;
                        sysprepSettings.UserLocale = windowsSysprepSettingParams.Culture_UserLocale;

                        // For each input locale, if the value is not null or empty, add it to the settings
                        foreach (dynamic il in windowsSysprepSettingParams.Culture_InputLocale)
                        {
                            // Blank and whitespace-only names are skipped. For names "en-US", ""
                            // and " ", only one Locale is added.
                            if (!string.IsNullOrWhiteSpace(il.Name))
                            {
                                configuredInputLocales.Add(new Locale(il.Name));
                            }
                        }
                        // The list is assigned whole, replacing the loaded list rather than
                        // merging with it.
                        sysprepSettings.InputLocales = configuredInputLocales;
                        sysprepSettings.GoToDesktopOnSignIn = Convert.ToBoolean(windowsSysprepSettingParams.Desktop_GoToDesktopOnSignin);
                        sysprepSettings.ShowWindowsStoreAppsOnTaskbar = Convert.ToBoolean(windowsSysprepSettingParams.Desktop_ShowAppsOnTaskbar);

                        // Configure the Display settings data
                        sysprepSettings.ColorDepth = Convert.ToInt32(windowsSysprepSettingParams.Display_ColorDepth);
                        // Width and height come from separate fields. "1920" and "1080" give a
                        // 1920 by 1080 resolution, while a non-numeric value throws
                        // FormatException.
                        sysprepSettings.Resolution = new DisplayResolution(
                            Convert.ToInt32(windowsSysprepSettingParams.Display_HorzResolution),
                            Convert.ToInt32(windowsSysprepSettingParams.Display_VertResolution)
                        );

                        // Configure the time zone settings data
                        // Setting SystemTimeZone resets AutoDaylightSavingsTime, so the zone goes first.
                        sysprepSettings.SystemTimeZone = windowsSysprepSettingParams.Timezone_TimeZone;
                        sysprepSettings.AutoDaylightSavingsTime = Convert.ToBoolean(windowsSysprepSettingParams.Timezone_AutoDaylightTime);

                        // Configure the local user account settings data
                        sysprepSettings.EnableLocalAdmin = Convert.ToBoolean(windowsSysprepSettingParams.UserAccount_EnableLocalAdmin);
                        sysprepSettings.CopyProfile = Convert.ToBoolean(windowsSysprepSettingParams.UserAccount_CopyUserProfile);
                        // The admin password is taken as sent, like the auto-logon password above.
                        sysprepSettings.AdminPassword = windowsSysprepSettingParams.UserAccount_AdminPassword;

                        // For each local account, if the Name value is not null or empty, add it to the settings
                        foreach (dynamic la in windowsSysprepSettingParams.UserAccount_LocalAccounts)
                        {
                            // Only the Name is checked. DisplayName, Description, Group and
                            // Password go into LocalAccount as received, including null or empty
                            // values.
                            if (!string.IsNullOrWhiteSpace(la.Name))
                            {
                                configuredLocalAccounts.Add(
                                    new LocalAccount(
                                        la.Name,
                                        la.DisplayName,
                                        la.Description,
                                        la.Group,
                                        la.Password
                                    )
                                );
                            }
                        }
                        // As with input locales, this replaces any accounts read from the stored
                        // file.
                        sysprepSettings.LocalAccounts = configuredLocalAccounts;

                        // Configure the Windows feature settings data
                        sysprepSettings.EnableStartMenu = Convert.ToBoolean(windowsSysprepSettingParams.WinFeature_EnableStartMenu);
                        // Each feature flag goes through the same Convert.ToBoolean rules as the
                        // Windows settings above.
                        sysprepSettings.ShowPowerButtonOnStartScreen = Convert.ToBoolean(windowsSysprepSettingParams.WinFeature_ShowPowerButton);
                        sysprepSettings.ShowInternetExplorer = Convert.ToBoolean(windowsSysprepSettingParams.WinFeature_ShowInetExplorer);
                        sysprepSettings.ShowWindowsMediaPlayer = Convert.ToBoolean(windowsSysprepSettingParams.WinFeature_ShowMediaPlayer);

                        // Configure the Firewall settings data
                        sysprepSettings.EnableFirewall = Convert.ToBoolean(windowsSysprepSettingParams.Firewall_EnableFirewall);
                        // After these last two flags, the object is saved locally and its string
                        // form is uploaded under the form's Name. sysprepSaved records whether
                        // that upload succeeded.
                        sysprepSettings.DisableFirewallNotifications = Convert.ToBoolean(windowsSysprepSettingParams.Firewall_DisableNotifications);

                        // Save the Sysprep settings object.
                        sysprepSettings.Save();

                        // Save the Sysprep file to the server.
                        sysprepSaved = remClient.Sysprep_SaveSettings(windowsSysprepSettingParams.Name, sysprepSettings.ToString());
                    }

                    // Return the result to the browser.
                    return this.Json(
                        new
                        {
                            Result = "OK",
                            Message = "OK",
                            SettingsExists = sysprepSaved,
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                // Log the error.
                Log.LogException(ex, Log.DebugLogging);
                // The error response has no SettingsExists field, so the browser must check Result
                // before reading it.
                return this.Json(
                    new
                    {
                        Result = "ERROR",
                        Message = ex.Message,
                    }
                );
            } // end of catch block
        } // end of WindowsSysprepUpdateSetting method
    } // end of class
} // end of namespace
