/*
 * Fetches a thin client's extended JSON info, copies selected fields into its ThinClient record,
 * sends template config back to clients, and pulls customization images from clients into the
 * share repository. _ProcessExtendedInfo first checks that the polled host's wired eth0 MAC
 * matches the client Id, then updates each field in its own try block, so one bad section leaves
 * the others untouched. SendConfigInfo(ThinClient) resolves a host, builds a templates JSON
 * object, and _SendConfigInfo posts it as a base64 CGI argument. ProcessCustomUiImages reads the
 * client's stored imported XML config, queues wallpaper, desktop, screensaver and branding images
 * with their MD5 hashes, and hands them to _DownloadCustomImages, or to _DownloadWallpaper on
 * clients without get_image. Both download helpers impersonate the share account for remote UNC
 * repositories and skip files whose local MD5 matches the given hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Newtonsoft.Json.Linq;
using System.IO;

namespace Brimelio.Manager.Server.TC
{
    partial class ObderenAgentManager
    {
        /// <summary>
        /// Fields absent from the JSON leave the matching ThinClient property unchanged, except
        /// Templates, which is reassigned from whatever the JSON holds.
        /// </summary>
        private static void _ProcessExtendedInfo(string host, ref ThinClient tc)
        {
            // A null result means no extended info could be obtained, and the record is left
            // untouched.
            JObject? info = _GetExtendedInfo(host.ToString());
            if (info == null)
            {
                return;
            }

            // make sure we're polling the right client
            try
            {
                // Picks the wired NIC whose name is "eth0"; with no interface array or no such NIC
                // the method stops before writing anything.
                if (info["hardware"]?["network_interfaces"] is not JArray ifaces)
                {
                    return;
                }

                // The '!' operators assume every NIC entry has both a type and a name field; a
                // missing one throws into the catch below.
                JToken? iface = ifaces.FirstOrDefault(nic =>
                    nic.Value<string>("type")!.Equals("wired", StringComparison.OrdinalIgnoreCase) &&
                    nic.Value<string>(V10_COMPNAME_VALUE)!.Equals("eth0", StringComparison.OrdinalIgnoreCase));

                if (iface == null)
                {
                    return;
                }

                // Colons are stripped so the MAC can be compared with the Id, e.g.
                // "00:11:22:33:44:55" becomes "001122334455", and the Id must then equal
                // "10Z001122334455", ignoring case.
                string? hw_addr = iface.Value<string>("hw_addr")?.Replace(":", string.Empty);

                // A mismatch means the host now answers for another device, so its data must not
                // be written onto this record.
                if (StringExtensions.IsEmpty(hw_addr) || !tc.Id.Equals("10Z" + hw_addr, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            #region license type
            // update license type
            try
            {
                // An empty or missing license type leaves LicenseType as it was; a non-empty value
                // that does not parse into RposLicenseType sets NONE.
                string? license = (string?)info["software"]?["license"]?["type"];

                if (!StringExtensions.IsEmpty(license))
                {
                    tc.LicenseType = EnumHelper.TryParse<RposLicenseType>(license, out RposLicenseType value, false)
                        ? value
                        : RposLicenseType.NONE;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            #endregion

            #region firmware addons
            try
            {
                // Nulls and blanks are dropped, values are trimmed, and duplicates are removed
                // ignoring case, e.g. [" A ", "a", "", "B"] gives "A" and "B", stored as "A;B".
                List<string>? addons = (info["software"]?["firmware"]?["addons"] as JArray)?
                    .Select(t => t.Value<string>())?.Where(s => !string.IsNullOrWhiteSpace(s))?.Select(s => s!.Trim())?
                    .Distinct(StringComparer.OrdinalIgnoreCase)?.ToList();

                // An empty or missing addon list keeps the previous FirmwareAddons value.
                if (addons is { Count: > 0 })
                {
                    tc.FirmwareAddons = string.Join(";", addons);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            #endregion

            #region login history
            try
            {
                // Only the last entry of login_history is used.
                JArray? loginHistory = info["software"]?["vdi"]?["login_history"] as JArray;

                if (loginHistory is { Count: > 0 })
                {
                    JToken lastLogin = loginHistory.Last();
                    string? domain = lastLogin.Value<string>("domain");

                    if (!StringExtensions.IsEmpty(domain))
                    {
                        // With a domain the result reads client:domain/username, e.g.
                        // "PC1:CORP/jdoe"; without one it is "PC1:jdoe".
                        tc.LastVdiUserLogin = lastLogin.Value<string>("client")
                                              + ":" + domain + "/" + lastLogin.Value<string>("username");
                    }
                    else
                    {
                        tc.LastVdiUserLogin = lastLogin.Value<string>("client")
                                              + ":" + lastLogin.Value<string>("username");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            #endregion

            #region templates
            try
            {
                // If any template entry is not a JSON object, Cast throws before the assignment,
                // so Templates keeps its old value; if the array is missing, Templates becomes
                // null.
                tc.Templates = (info["software"]?["config_info"]?["templates"]
                                as JArray)?.Cast<JObject>().Select(o => new TemplateInfo(o)).ToList();

                if (tc.Templates != null)
                {
                    // template_name lists every template name separated by ", ", in JSON order.
                    tc.template_name = string.Join(", ", tc.Templates.Select(t => t.Name));

                    // The last template in the list supplies the applied date, and only when it
                    // has one.
                    TemplateInfo? currentTemplate = tc.Templates.LastOrDefault();

                    if (currentTemplate != null && currentTemplate.AppliedDateTime != null)
                    {
                        tc.TemplateAppliedDate = currentTemplate.AppliedDateTime;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            #endregion

            #region bios info
            try
            {
                // Model and version are set independently; each is written only when non-empty.
                string? bios_model = (string?)info["hardware"]?["bios"]?["model"];
                if (!StringExtensions.IsEmpty(bios_model))
                {
                    tc.BiosModel = bios_model;
                }
                string? bios_version = (string?)info["hardware"]?["bios"]?["version"];
                if (!StringExtensions.IsEmpty(bios_version))
                {
                    tc.BiosVersion = bios_version;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            #endregion

            #region Store extended info

            // The compact JSON goes into tc.Info even when some sections above failed.
            try
            {
                // save it within extended info to be saved to database
                tc.Info["ExtendedInfo"] = info.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            #endregion
        }

        /// <summary>
        /// Returns true only when the client supports set_config_info, the HTTP call succeeds, and
        /// the response text does not contain "error" (case-sensitive).
        /// </summary>
        private static bool _SendConfigInfo(string host, JObject info)
        {
            bool retVal = false;

            if (SupportsMethod(host.ToString(), MethodName.set_config_info))
            {
                string response;

                // The JSON is UTF-8 encoded, base64 encoded, then URL encoded so that base64 '+',
                // '/' and '=' reach the CGI intact as the value of "info".
                string cgiArg = "info="
                                + WebUtility.UrlEncode(Convert.ToBase64String(
                                    Encoding.UTF8.GetBytes(info.ToString(Newtonsoft.Json.Formatting.None))));

                if (HttpAgent.GetCgiResponse(false, host, MethodName.set_config_info.Cgi(), out response,
                        new[] { cgiArg }))
                {
                    // Any response containing the substring "error" counts as a failure and is
                    // logged with the host.
                    if (response.Contains("error"))
                    {
                        ServerLog.LogError($"_SendConfigInfo: error '{response}' from {host}");
                    }
                    else
                    {
                        retVal = true;
                    }
                }
                else
                {
                    ServerLog.LogError("_SendConfigInfo: http call failed");
                }
            }
            else
            {
                ServerLog.LogDebug("_SendConfigInfo: method not supported");
            }

            return retVal;
        }

        /// <summary>
        /// Wraps the templates as {"templates":[...]} using each TemplateInfo.ToJson(); a null or
        /// empty templates array returns false without contacting the host.
        /// </summary>
        public static bool SendConfigInfo(string host, params TemplateInfo[] templates)
        {
            JObject info = new();
            JArray templateArray = new();

            if (templates is { Length: > 0 })
            {
                foreach (TemplateInfo template in templates)
                {
                    templateArray.Add(template.ToJson());
                }

                info["templates"] = templateArray;

                return _SendConfigInfo(host, info);
            }

            return false;
        }

        /// <summary>
        /// A null client or no templates returns false before any host lookup.
        /// </summary>
        public static bool SendConfigInfo(ThinClient tc, params TemplateInfo[] templates)
        {
            if (tc == null || templates == null || templates.Length == 0)
            {
                return false;
            }

            // preference: active IP address
            string host;
            // An active agent connection's host string is preferred; LastIP is used only when no
            // connection info exists for the client Id.
            ConnectionInfo? info = AgentConnections.GetInfo(tc.Id);
            if (info != null)
            {
                host = info.HostString;
                bool usingWsRelay = info.UsingWsRelay;
            }
            else
            {
                host = tc.LastIP;
            }

            // do resolve again so onDemandInfo is updated from AgentConnections
            host = OndemandPort(tc, host, "lhttp");

            return SendConfigInfo(host, templates);
        }

        #region customizations (wallpaper, screensaver, cobranding)

        /// <summary>
        /// Returns false without downloading when the method is unsupported, the share is
        /// inaccessible, impersonation fails, or the named file already exists with a matching hash
        /// or with no hash given; any exception is logged and also yields false.
        /// </summary>
        private static bool _DownloadWallpaper(string host, string? filename = null, string? md5Hash = null)
        {
            bool success = false;

            string repoPath = ShareSettings.Instance.SharePath;

            try
            {
                if (!SupportsMethod(host.ToString(), MethodName.get_wallpaper))
                {
                    ServerLog.LogWarning("\"get_wallpaper\" method not supported.");
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError($"Unable to access share path '{repoPath}'.");
                    return false;
                }

                // The impersonation object is disposed in the finally block on every exit from the
                // inner try, including the early returns.
                WinImpersonation impl = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password);
                try
                {
                    // Impersonation is attempted only for UNC paths that are not local; if it
                    // throws, the method returns false.
                    if (NetPath.IsUnc(repoPath) && !NetPath.IsLocal(repoPath))
                    {
                        try
                        {
                            impl.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex);
                            return false;
                        }
                    }

                    string wallpath = repoPath.AppendPath(WALLPAPERS_REPOSITORY);

                    // With no filename there is nothing to compare, so the download always runs.
                    if (!string.IsNullOrWhiteSpace(filename))
                    {
                        string filepath = Path.Combine(wallpath, Path.GetFileName(filename)); // docs say Unix/Windows separators ok

                        // Only the file-name part of the client's path is used, so the local copy
                        // is looked up directly in the wallpaper folder.
                        if (File.Exists(filepath))
                        {
                            string localMd5 = MD5Helper.CalcMD5Checksum(filepath);

                            // avoid resending files whose md5 match
                            if (!string.IsNullOrWhiteSpace(md5Hash))
                            {
                                // Hashes compare ignoring case; a match skips the download, a
                                // mismatch lets it overwrite the local file.
                                if (localMd5.EqualsIgnoreCase(md5Hash))
                                {
                                    ServerLog.LogDebug($"\"{filepath}\" ({localMd5}) already exists.");
                                    return false;
                                }
                                else
                                {
                                    ServerLog.LogDebug($"Overwriting existing \"{filepath}\" ({localMd5}) with \"{filename}\" ({md5Hash}).");
                                }
                            }
                            else
                            {
                                ServerLog.LogDebug($"\"{filepath}\" ({localMd5}) already exists.");
                                return false;
                            }
                        }
                    }

                    // overwrite is true so a file with a differing hash is replaced.
                    success = HttpAgent.CgiDownloadFileToPath(host, MethodName.get_wallpaper.Cgi(), wallpath,
                            out _,
                            overwrite: true);
                }
                finally
                {
                    impl?.Dispose();
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return success;
        }

        /// <summary>
        /// Downloads every image into repoSubfolder of the share and returns true only when every
        /// entry was downloaded; an entry skipped because its file already exists also makes the
        /// result false, as does an empty or null array.
        /// </summary>
        private static bool _DownloadCustomImages(string host, string repoSubfolder = WALLPAPERS_REPOSITORY, params UiImageInfo[] uiImageInfos)
        {
            string repoPath = ShareSettings.Instance.SharePath;
            string cgi;

            try
            {
                if (uiImageInfos == null || uiImageInfos.Length == 0)
                {
                    return false;
                }

                // get_image is preferred; get_wallpaper only serves as a support check here, since
                // each request below is built from the get_image CGI.
                if (SupportsMethod(host.ToString(), MethodName.get_image))
                {
                    cgi = MethodName.get_image.Cgi();
                }
                else if (SupportsMethod(host.ToString(), MethodName.get_wallpaper))
                {
                    cgi = MethodName.get_wallpaper.Cgi();
                }
                else
                {
                    ServerLog.LogWarning("Neither \"get_image\" nor \"get_wallpaper\" methods seemed to be supported.");
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError($"Unable to access share path '{repoPath}'.");
                    return false;
                }

                // customizations will only download if a hash value for Filename is not found by default
                // they should be overwritten if a non-empty hash value does not match 

                bool success = true;

                // Same impersonation pattern as _DownloadWallpaper: remote UNC paths only,
                // disposed in finally, impersonation failure returns false.
                WinImpersonation impl = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password);
                try
                {
                    if (NetPath.IsUnc(repoPath) && !NetPath.IsLocal(repoPath))
                    {
                        try
                        {
                            impl.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex);
                            return false;
                        }
                    }

                    // The target folder is created if missing, so a fresh share can receive the
                    // first images.
                    string uploadPath = repoPath.AppendPath(repoSubfolder);

                    if (!Directory.Exists(uploadPath)) { Directory.CreateDirectory(uploadPath); }

                    foreach (UiImageInfo uiImage in uiImageInfos)
                    {
                        // Entries with a blank Filename skip the existence check and are always
                        // requested.
                        if (!string.IsNullOrWhiteSpace(uiImage.Filename))
                        {
                            string filename = Path.GetFileName(uiImage.Filename);
                            string filepath = Path.Combine(uploadPath, filename);

                            // An existing file with a matching hash, or with no hash supplied, is
                            // skipped and counts against success.
                            if (File.Exists(filepath))
                            {
                                string localMd5 = MD5Helper.CalcMD5Checksum(filepath);

                                // avoid resending files whose md5 match
                                if (!string.IsNullOrWhiteSpace(uiImage.Md5Hash))
                                {
                                    if (localMd5.EqualsIgnoreCase(uiImage.Md5Hash))
                                    {
                                        ServerLog.LogDebug($"\"{filepath}\" ({localMd5}) already exists.");
                                        success = false;
                                        continue;
                                    }
                                    else
                                    {
                                        ServerLog.LogDebug($"Overwriting existing \"{filepath}\" ({localMd5}) with \"{uiImage.Filename}\" ({uiImage.Md5Hash}).");
                                    }
                                }
                                else
                                {
                                    ServerLog.LogDebug($"\"{filepath}\" ({localMd5}) already exists.");
                                    success = false;
                                    continue;
                                }
                            }
                        }

                        // The name query uses ConfigValueName when set, else Filename, e.g.
                        // ConfigValueName "WALLPAPER" with Filename "bg.png" requests
                        // name=WALLPAPER and saves as bg.png; screensaver entries have an empty
                        // ConfigValueName and so request their "screensaver/..." path.
                        success &= HttpAgent.CgiDownloadFileToPath(host,
                            $"{MethodName.get_image.Cgi()}?name={(!uiImage.ConfigValueName.IsEmpty() ? uiImage.ConfigValueName : uiImage.Filename)}", uploadPath, out _, Path.GetFileName(uiImage.Filename),
                            overwrite: true);
                    }
                }
                finally
                {
                    // Disposing here also covers the continue and return paths inside the loop.
                    impl?.Dispose();
                }

                // The &= keeps success false once any download fails, while the loop still tries
                // the remaining entries.
                return success;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        // this should be called only when the source file is still known to have the asset in it
        private static bool ProcessCustomUiImages(string tcId, string host)
        {
            // Images are gathered here and downloaded in one batch at the end; XML parse errors
            // and '!' null dereferences are not caught in this method and reach the caller.
            List<UiImageInfo> downloads = new List<UiImageInfo>();

            // read the complete XML and retrieve XML node contents matching config.xml layout (desktop, prox card)

            XmlConfigObject? importedConfig = DAOXmlConfigObject.Get(tcId);

            // Without a stored imported config nothing is downloaded; the error is logged and
            // false returned.
            if (importedConfig != null)
            {
                // The support check is done once and decides whether each found image is queued.
                bool supportsGetImage = SupportsMethod(host, MethodName.get_image);

                // The desktop config.xml supplies the wallpaper, desktop image and screensaver
                // entries.
                XmlConfigRegKey? desktopConfigKey = DAOXmlRegistry.GetXmlRegValue(importedConfig.Id, "user/system/desktop/config.xml");

                if (desktopConfigKey != null)
                {
                    // Each setting is a <value> element whose V10_COMPNAME_VALUE child holds the
                    // key (compared case-sensitively) and whose selectedValue child holds the
                    // setting.
                    IEnumerable<XElement>? configValues = XElement.Parse(desktopConfigKey.Value)?.Descendants("value");

                    if (configValues != null)
                    {
                        #region import wallpaper

                        // Missing key or missing selectedValue gives null and the section is
                        // skipped.
                        string? selectedValue = configValues.FirstOrDefault(
                        val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("WALLPAPER")
                        )?.Element("selectedValue")?.Value;

                        if (selectedValue != null)
                        {
                            string? filename;

                            // The file name is the text after the last '/', e.g.
                            // "/home/wall/bg.png" gives "bg.png"; a value ending in '/' gives an
                            // empty name and is skipped.
                            string[]? dirComponents = selectedValue.Split('/');

                            if (dirComponents != null)
                            {
                                filename = dirComponents.LastOrDefault();
                            }
                            else
                            {
                                filename = null;
                            }

                            if (!string.IsNullOrWhiteSpace(filename))
                            {
                                string? md5Hash = configValues.FirstOrDefault(
                                    val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("WP_MD5")
                                    )?.Element("selectedValue")?.Value;

                                // The wallpaper's MD5 setting is read from WP_MD5 and may be null,
                                // in which case an existing local file is never replaced.
                                if (supportsGetImage)
                                {
                                    downloads.Add(new UiImageInfo("WALLPAPER", filename, md5Hash));
                                }
                                else if (SupportsMethod(host, MethodName.get_wallpaper))
                                {
                                    // On clients with get_wallpaper but not get_image, the method
                                    // returns this result at once and the later sections are not
                                    // processed.
                                    return _DownloadWallpaper(host, filename, md5Hash);
                                }
                            }
                        }
                        #endregion

                        #region import desktop image

                        // The desktop image is queued only on clients supporting get_image;
                        // otherwise it is ignored.
                        string? selectedValueDesktop = configValues.FirstOrDefault(
                            val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("DESKTOP_IMG")
                            )?.Element("selectedValue")?.Value;

                        if (selectedValueDesktop != null)
                        {
                            string? filename_DI;

                            string[]? dirComponents = selectedValueDesktop.Split('/');

                            if (dirComponents != null)
                            {
                                filename_DI = dirComponents.LastOrDefault();
                            }
                            else
                            {
                                filename_DI = null;
                            }

                            if (!string.IsNullOrWhiteSpace(filename_DI))
                            {
                                string? md5Hash = configValues.FirstOrDefault(
                                    val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("DESKTOP_IMG_MD5")
                                    )?.Element("selectedValue")?.Value;

                                if (supportsGetImage)
                                {
                                    downloads.Add(new UiImageInfo("DESKTOP_IMG", filename_DI, md5Hash));
                                }
                            }
                        }

                        #endregion

                        #region import screensaver(s)

                        // added support for multiple screensavers on firmware 5.5.0

                        string? selectedValueScreensavers = configValues.FirstOrDefault(
                            val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("SS_LIST")
                            )?.Element("selectedValue")?.Value;

                        // The list alternates names and hashes separated by commas, semicolons or
                        // line breaks.
                        if (!string.IsNullOrWhiteSpace(selectedValueScreensavers))
                        {
                            // Slashes become backslashes and quotes, spaces, tabs and edge slashes
                            // are trimmed, then items pair up by index/2; e.g. "ss/a.jpg, H1;
                            // ss/b.jpg" gives [ss\a.jpg, H1] and [ss\b.jpg], the second dropped
                            // for length 1 and the first kept only if H1 matches rxMd5Checksum.
                            UiImageInfo[]? screensaverUiImages = selectedValueScreensavers!

                                .Split([',', ';', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries)

                                .Select(s => s.Replace('/', '\\').Trim(' ', '\t', '\'', '"', '/', '\\'))

                                .Where(s => !string.IsNullOrWhiteSpace(s))

                                .Select((v, i) => new { value = v, index = i })
                                .GroupBy(x => x.index / 2) // screensaver-name, md5 pairs; https://stackoverflow.com/questions/3873383/linq-chunk-into-groups-of-n-items

                                .Select(g => g.Select(x => x.value).ToArray())
                                .Where(a => a.Length == 2 && rxMd5Checksum.IsMatch(a[1]))

                                .Select(a => new UiImageInfo(string.Empty, "screensaver/" + a[0], a[1]))

                            .ToArray();

                            // Screensavers go to their own repository folder in a separate call.
                            _DownloadCustomImages(host, SCREENSAVERS_REPOSITORY, screensaverUiImages);
                        }

                        #endregion
                    }
                }

                #region import branding

                // This second config.xml key supplies the background, prox card and co-branding
                // images, all queued for the wallpaper repository.
                XmlConfigRegKey? credentialConfigKey = DAOXmlRegistry.GetXmlRegValue(importedConfig.Id, "user/software/imprivata/config.xml");

                if (credentialConfigKey != null)
                {
                    IEnumerable<XElement>? configValues = XElement.Parse(credentialConfigKey.Value)?.Descendants("value");

                    if (configValues != null)
                    {
                        string? selectedValue;

                        #region import background

                        // selectedValue is reused for each branding key in turn; each section
                        // reads its own *_MD5 key for the hash.
                        selectedValue = configValues.FirstOrDefault(
                            val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("Background")
                            )?.Element("selectedValue")?.Value;

                        if (selectedValue != null)
                        {
                            string? filename;

                            string[]? dirComponents = selectedValue.Split('/');

                            if (dirComponents != null)
                            {
                                filename = dirComponents.LastOrDefault();
                            }
                            else
                            {
                                filename = null;
                            }

                            if (!string.IsNullOrWhiteSpace(filename))
                            {
                                string? filehash = configValues.FirstOrDefault(
                                    val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("Background_MD5")
                                    )?.Element("selectedValue")?.Value;

                                // Branding images, like the desktop image, are queued only when
                                // get_image is supported.
                                if (supportsGetImage)
                                {
                                    downloads.Add(new UiImageInfo("Background", filename, filehash));
                                }
                            }
                        }

                        #endregion

                        #region import prox card

                        selectedValue = configValues.FirstOrDefault(
                            val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("ProxCardImage")
                            )?.Element("selectedValue")?.Value;

                        if (selectedValue != null)
                        {
                            string? filename;

                            string[]? dirComponents = selectedValue.Split('/');

                            if (dirComponents != null)
                            {
                                filename = dirComponents.LastOrDefault();
                            }
                            else
                            {
                                filename = null;
                            }

                            if (!string.IsNullOrWhiteSpace(filename))
                            {
                                string? filehash = configValues.FirstOrDefault(
                                    val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("ProxCardImage_MD5")
                                    )?.Element("selectedValue")?.Value;

                                if (supportsGetImage)
                                {
                                    downloads.Add(new UiImageInfo("ProxCardImage", filename, filehash));
                                }
                            }
                        }

                        #endregion

                        #region import banner (co-branding)

                        selectedValue = configValues.FirstOrDefault(
                            val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("CoBranding")
                            )?.Element("selectedValue")?.Value;

                        if (selectedValue != null)
                        {
                            string? filename;

                            string[]? dirComponents = selectedValue.Split('/');

                            if (dirComponents != null)
                            {
                                filename = dirComponents.LastOrDefault();
                            }
                            else
                            {
                                filename = null;
                            }

                            if (!string.IsNullOrWhiteSpace(filename))
                            {
                                string? filehash = configValues.FirstOrDefault(
                                    val => val.Element(V10_COMPNAME_VALUE)!.Value.Equals("CoBranding_MD5")
                                    )?.Element("selectedValue")?.Value;

                                if (supportsGetImage)
                                {
                                    downloads.Add(new UiImageInfo("CoBranding", filename, filehash));
                                }
                            }
                        }

                        #endregion
                    }
                }

                #endregion

                // An empty queue makes _DownloadCustomImages return false without contacting the
                // client.
                return _DownloadCustomImages(host, WALLPAPERS_REPOSITORY, downloads.ToArray());
            }
            else
            {
                // Reached only when no imported config is stored for tcId.
                ServerLog.LogError($"({tcId}, {host}) Unable to read imported configuration.");
            }

            return false;
        }

        #endregion
    }
}
