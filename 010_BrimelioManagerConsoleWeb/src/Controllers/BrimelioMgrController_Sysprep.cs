/*
 * Handles a console web request that builds Sysprep settings for one thin client from a JSON
 * string and stores them on the server. The JSON is decoded, and the thin client is fetched
 * through a remoting client. Only a client that passes the WES7-or-later or Windows 10-or-later
 * check gets a SysprepSettings object, filled field by field from the decoded values. Save is
 * called on that object, and its text is then sent to the server under the setting's name. Any
 * exception along the way becomes a JSON error reply instead of escaping the action.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        // ACTIONS

        public ActionResult WindowsSysprepAddSetting(string tcId, string windowsSysprepSetting)
        {
            try
            {
                // Json.Decode yields a dynamic object, so every decodedSetting member read below is
                // bound at run time and a misspelled field name surfaces only as a runtime exception
                // or null.
                var decodedSetting = System.Web.Helpers.Json.Decode(windowsSysprepSetting);
                // When decoding yields no object, throwing here sends the request to the catch
                // block, which returns the error reply.
                if (decodedSetting == null)
                {
                    throw new Exception("Failed to parse the Sysprep settings object.");
                }

                // The using block disposes the remoting client on every exit path, including the
                // normal return and any thrown exception.
                using (RemotingPcClient remotingPcClient = GetRemotingClient(Session))
                {
                    ThinClient tc = remotingPcClient.ThinClient_Get(tcId);
                    Brimelio.Manager.Sysprep.SysprepSettings sysprepSettings = null;

                    bool result = false;
                    bool verified = false;
                    // For a client on an older Windows version, verified and result both stay
                    // false, so no settings are built or sent and the reply carries result false.
                    if (tc == null)
                    {
                        throw new Exception("Failed to get the Thin Client information for the Sysprep settings.");
                    }
                    else if (tc.WindowsVersion.IsWes7OrLater || tc.WindowsVersion.IsWin10OrLater)
                    {
                        // The processor architecture follows the client's IsWow64 flag: true picks
                        // Amd64 and false picks X86.
                        sysprepSettings = new Brimelio.Manager.Sysprep.SysprepSettings(decodedSetting.Name, tc.WindowsVersion.Version, tc.WindowsVersion.IsWow64 ? System.Reflection.ProcessorArchitecture.Amd64 : System.Reflection.ProcessorArchitecture.X86);
                        verified = true;
                    }
                    if (verified)
                    {
                        List<Brimelio.Manager.Sysprep.Locale> allInputLocales = new List<Brimelio.Manager.Sysprep.Locale>();

                        List<Brimelio.Manager.Sysprep.LocalAccount> localAccountList = new List<Brimelio.Manager.Sysprep.LocalAccount>();

                        sysprepSettings.Name = decodedSetting.Name;
                        sysprepSettings.AutoLogonEnabled = Convert.ToBoolean(decodedSetting.AutoLogon_Enabled);
                        sysprepSettings.AutoLogonDomain = decodedSetting.AutoLogon_Domain;
                        sysprepSettings.AutoLogonUsername = decodedSetting.AutoLogon_Username;
                        sysprepSettings.AutoLogonPassword = decodedSetting.AutoLogon_Password;

                        sysprepSettings.SystemLocale = decodedSetting.Culture_SystemLocale;
                        sysprepSettings.UILanguage = decodedSetting.Culture_UILanguage;
                        sysprepSettings.UserLocale = decodedSetting.Culture_UserLocale;
                        // Entries with blank or whitespace-only names are dropped, so input
                        // locales named "en-US" and " " yield a single Locale.
                        foreach (var locale in decodedSetting.Culture_InputLocale)
                        {
                            if (!String.IsNullOrWhiteSpace(locale.Name))
                            {
                                allInputLocales.Add(new Brimelio.Manager.Sysprep.Locale(locale.Name));
                            }
                        }

                        sysprepSettings.InputLocales = allInputLocales;
                        sysprepSettings.GoToDesktopOnSignIn = Convert.ToBoolean(decodedSetting.Desktop_GoToDesktopOnSignin);
                        sysprepSettings.ShowWindowsStoreAppsOnTaskbar = Convert.ToBoolean(decodedSetting.Desktop_ShowAppsOnTaskbar);
                        // The Convert calls accept numbers or text, and text that does not parse
                        // throws and ends in the error reply. A horizontal value of 1920 and a
                        // vertical value of 1080 become a 1920 by 1080 DisplayResolution.
                        sysprepSettings.ColorDepth = Convert.ToInt32(decodedSetting.Display_ColorDepth);
                        sysprepSettings.Resolution = new Brimelio.Manager.Sysprep.DisplayResolution(Convert.ToInt32(decodedSetting.Display_HorzResolution), Convert.ToInt32(decodedSetting.Display_VertResolution));

                        // The submitted time zone is stored whether or not automatic daylight time is on.
                        // Setting SystemTimeZone resets AutoDaylightSavingsTime, so the zone goes first.
                        sysprepSettings.SystemTimeZone = decodedSetting.Timezone_TimeZone;
                        sysprepSettings.AutoDaylightSavingsTime = Convert.ToBoolean(decodedSetting.Timezone_AutoDaylightTime);

                        sysprepSettings.EnableLocalAdmin = Convert.ToBoolean(decodedSetting.UserAccount_EnableLocalAdmin);
                        sysprepSettings.CopyProfile = Convert.ToBoolean(decodedSetting.UserAccount_CopyUserProfile);
                        sysprepSettings.AdminPassword = decodedSetting.UserAccount_AdminPassword;

                        // As with locales, accounts with blank names are skipped. Each kept
                        // account passes its name, display name, description, group and password
                        // to the LocalAccount constructor in that order.
                        foreach (var localAccount in decodedSetting.UserAccount_LocalAccounts)
                        {
                            if (!String.IsNullOrWhiteSpace(localAccount.Name))
                            {
                                localAccountList.Add(new Brimelio.Manager.Sysprep.LocalAccount(localAccount.Name, localAccount.DisplayName, localAccount.Description, localAccount.Group, localAccount.Password));
                            }
                        }

                        sysprepSettings.LocalAccounts = localAccountList;

                        sysprepSettings.EnableStartMenu = Convert.ToBoolean(decodedSetting.WinFeature_EnableStartMenu);
                        sysprepSettings.ShowPowerButtonOnStartScreen = Convert.ToBoolean(decodedSetting.WinFeature_ShowPowerButton);
                        sysprepSettings.ShowInternetExplorer = Convert.ToBoolean(decodedSetting.WinFeature_ShowInetExplorer);
                        sysprepSettings.ShowWindowsMediaPlayer = Convert.ToBoolean(decodedSetting.WinFeature_ShowMediaPlayer);

                        sysprepSettings.EnableFirewall = Convert.ToBoolean(decodedSetting.Firewall_EnableFirewall);
                        sysprepSettings.DisableFirewallNotifications = Convert.ToBoolean(decodedSetting.Firewall_DisableNotifications);

                        // Save is called on the filled object before its ToString text is sent to
                        // the server.
                        sysprepSettings.Save();

                        // Settings are stored under decodedSetting.Name; result carries the server's
                        // success flag back to the console.
                        result = remotingPcClient.Sysprep_SaveSettings(decodedSetting.Name, sysprepSettings.ToString());
                    }
                    // A web and error value of OK only means that no exception occurred. A result
                    // of false covers both an unsupported Windows version and a server that did
                    // not report success.
                    return Json(new { web = "OK", error = "OK", result = result });
                }
            }
            catch (Exception err)
            {
                Log.LogException(err, Log.DebugLogging);
                // The error reply has no result field, and its error text is the exception
                // message, such as the parse or thin-client messages thrown above.
                return Json(new { web = "ERROR", error = err.Message });
            }
        }
    }
}
