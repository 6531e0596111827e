using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    internal partial class ObderenAgentManager
    {
        #region Client Config Management

        /// <summary>
        /// Imports the client's current XML Config into the client's model <see cref="XmlConfigObject"/>,
        /// then removes any configuration overrides from the model and the client.
        /// </summary>
        /// <param name="tc">The <see cref="ThinClient"/>.</param>
        /// <param name="overridesRemoved">
        /// OUT: A <see cref="Boolean"/> that indicates whether any overrides were removed.
        /// </param>
        /// <returns>
        /// A <see cref="Boolean"/> that indicates whether the overrides were removed successfully.
        /// </returns>
        public static bool RemoveClientCfgOverrides(ThinClient tc, out bool overridesRemoved)
        {
            // success starts false, so every early return below reports failure.
            bool success = false;
            string host = string.Empty;
            bool isViaRelay = false;
            string xmlRegString = string.Empty;
            overridesRemoved = false;

            if (tc == null)
            {
                ServerLog.LogError($"Client entry is null.");
                return false;
            }

            if (!tc.SupportsXmlConfig)
            {
                // host has not been resolved yet, so this log line shows it empty.
                ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Client does not support XML Config architecture.");
                return false;
            }

            ConnectionInfo info = AgentConnections.GetInfo(tc.Id);
            if (info != null)
            {
                host = info.HostString;
                isViaRelay = info.UsingWsRelay;
            }
            else
            {
                host = tc.LastIP;
            }

            #region Lock ID

            // Make sure only one task updates the configuration for the client ID.
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) ID has been locked by another task.");
                // Unlike the other checks this throws, so callers must handle IdLockedException.
                // No lock has been taken yet, so nothing needs releasing.
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) Client is not online.");
                return false;
            }
            if (!DAOXmlConfigObject.Exists(tc.Id))
            {
                ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) Could not find client configuration.");
                return false;
            }

            host = OndemandPort(tc, host, "lhttp");

            #endregion Lock ID

            try
            {
                // The lock is taken inside the try so the finally always releases it, including on
                // every early return below. The IsLocked check above and this call are separate
                // steps.
                MgrThinClient.Instance.LockId(tc.Id, nameof(RemoveClientCfgOverrides));

                host = OndemandPort(tc, host, "lhttp");

                #region Import Current Registry files

                string clientConfigPath = GetConfigPath($@"{tc.Id}\retrieved", true);

                // Retrieve the XML Config manifest.
                Dictionary<string, string> manifest = _GetXmlConfigManifest(host, clientConfigPath, isViaRelay);
                if (manifest == null)
                {
                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to get XML Config manifest.");
                    return false;
                }

                // Insert a new entry into the registry database with the manifest.
                if (!InsertXmlConfigEntry(tc))
                {
                    ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) Failed to insert new configuration entry.");
                    return false;
                }

                // Retrieve the current XML Config registry files.
                if (!_GetXmlConfigFiles(host, clientConfigPath, isViaRelay))
                {
                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to get XML Config files.");
                    return false;
                }

                // Merge the current into the database.
                if ((success = ImportXmlConfigRegistry(tc.Id, manifest, clientConfigPath)))
                {
                    // Keep track of any custom images uploaded to the client.
                    ProcessCustomUiImages(tc.Id, host);

                    // Clean up the retrieved files.
                    TryDeleteDirectory(clientConfigPath);
                }

                #endregion Import Current Registry files

                #region Remove configuration overrides

                // Locate the client's configuration registry object.
                Int32 configurationObjectId = DAOXmlConfigObject.FindConfigObjectId(tc.Id);

                // Generate the full path of all overrides directories in the manifest using the model.
                List<XmlConfigRegKey> overrideKeys = manifest?.Keys
                    .Where(k => k.Contains("/override", StringComparison.OrdinalIgnoreCase))
                    .Select(k => new XmlConfigRegKey(k, "config.xml"))
                    .ToList();
                // Reached even when the import above failed. success is then set again by the
                // export step or by the no-overrides branch. manifest is non-null here, and each
                // key containing "/override" in any case yields one key with "config.xml".
                if (!overrideKeys.IsNullOrEmpty())
                {
                    foreach (XmlConfigRegKey key in overrideKeys)
                    {
                        ServerLog.LogDebug($"Removing client override '{key.FullPath}' ...");

                        // Remove the registry value and associated files, as needed...
                        DAOXmlRegistry.DeleteValue(configurationObjectId, key.FullPath);
                    }

                    #region Export the updated Model

                    // Export the registry model to a new virtual storage container.
                    if ((success = ExportXmlConfigRegistry(tc.Id, clientConfigPath, out xmlRegString, overrideKeys)))
                    {
                        // xmlRegString holds the output path produced by the export.
                        DirectoryInfo directory = new DirectoryInfo(xmlRegString);
                        // Check to make sure we actually have some files to return in the output path
                        // for the subsequent JSON "overridesRemoved" check
                        if (directory.Exists)
                        {
                            // An empty export directory means nothing is left to push. Only the
                            // TcPlus platform still runs _CleanXmlConfigConns. Other platforms
                            // return success with overridesRemoved left false.
                            if (directory.GetFileSystemInfos().IsNullOrEmpty())
                            {
                                // TCL does not require the overrides directory in the XmlReg.zip to remove the overrides during the XmlConfigPut(),
                                // it simply uses the manifest to do so and therefore needs to always proceed on from here
                                if (tc.PlatformName.EqualsIgnoreCase(LinuxPlatform.TcPlus.ToString()))
                                {
                                    _CleanXmlConfigConns(host);
                                }
                                else
                                {
                                    // Skip last steps and return since no more changes are needed to the XML Config
                                    return success;
                                }
                            }
                            else
                            {
                                // success is reassigned here and then narrowed by the put. A
                                // failed put leaves success false with no log entry, and the
                                // exported files are not deleted.
                                if ((success = PackXmlConfigFiles(xmlRegString)))
                                {
                                    // Load the client registry changes, sync and activate.
                                    if ((success &= _PutXmlConfigFiles(host, xmlRegString, isViaRelay)))
                                    {
                                        // Note: Overrides are debeloped based on the manifest and they will be kept intact if something bad happens with the call to client
                                        // The overrides flag only indicates weather the files did trigger an overrides cleanup
                                        overridesRemoved = _CommitXmlConfig(host);
                                        // overridesRemoved reflects only the commit result.
                                        // success stays true even when the commit reports that
                                        // nothing was removed.
                                        if (overridesRemoved)
                                        {
                                            ServerLog.LogMessage($"({tc.Name}, {tc.Id}, {host}) Successfully removed client XML Config overrides.");
                                        }
                                        else
                                        {
                                            ServerLog.LogWarning($"({tc.Name}, {tc.Id}, {host}) No client XML Config overrides were removed.");
                                        }
                                        // Clean up the exported files.
                                        TryDeleteDirectory(xmlRegString);
                                    }
                                }
                                else
                                {
                                    ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to pack XML Config registry files.");
                                }
                            }
                        }
                        else
                        {
                            // A missing export directory keeps success true from the export but
                            // leaves overridesRemoved false.
                            ServerLog.LogDebug(Level.Warning, $"({tc.Name}, {tc.Id}, {host}) No exported XML Config registry files found.");
                        }
                    }
                    else
                    {
                        ServerLog.LogError($"({tc.Name}, {tc.Id}, {host}) Failed to export XML Config registry files.");
                    }

                    #endregion Export the updated Model
                }
                else
                {
                    // No overrides to be cleaned up, is fine, return successful...
                    success = true;

                    // A manifest without override keys counts as success, and nothing is pushed to
                    // the client.
                    ServerLog.LogDebug(Level.Warning, $"({tc.Name}, {tc.Id}, {host}) No client XML Config overrides found in manifest.");
                }

                #endregion Remove configuration overrides
            }
            finally
            {
                // Runs for every exit after LockId, including exceptions thrown by the steps
                // above.
                MgrThinClient.Instance.UnlockId(tc.Id, nameof(RemoveClientCfgOverrides));
            }

            return success;
        }

        /// <summary>
        /// Compares the XML Config values against the client's stored registry, removing the values
        /// that did not change and setting the image store URLs where needed.
        /// </summary>
        /// <param name="tc">The <see cref="ThinClient"/>.</param>
        /// <param name="xmlConfigValues">The XML Config values to process.</param>
        /// <returns>The XML Config values that still need to be updated.</returns>
        protected static List<XmlConfigRegKey> _CleanUpConfigDiffs(ThinClient tc, List<XmlConfigRegKey> xmlConfigValues)
        {
            // The input is returned as is, which may be null, so callers must handle a null
            // result.
            if (tc == null || xmlConfigValues == null || xmlConfigValues.Count == 0)
            {
                ServerLog.LogDebug($"({tc?.Name}, {tc?.Id}) No XML Config values to process.");
                return xmlConfigValues;
            }

            // Without a stored config object nothing is compared, and every value is returned
            // unchanged.
            Int32 configObjectId = DAOXmlConfigObject.FindConfigObjectId(tc.Id);
            if (configObjectId <= 0)
            {
                ServerLog.LogDebug($"({tc.Name}, {tc.Id}) No XML Config object found for client.");
                return xmlConfigValues;
            }

            // Process each config value individually. We removed any values that we are not updating.
            foreach (XmlConfigRegKey value in xmlConfigValues.Where(c => c != null).ToList())
            {
                if (value.FullPath.Equals("user/hardware/networkconfig/config.xml"))
                {
                    XElement xmlConfig = XElement.Parse(CollapseEmptyElements(value.Value));

                    // Grab the static IP flag from the existing config, if it exists.
                    XElement tcpipUseStaticIp = xmlConfig.Descendants("_string")
                        .FirstOrDefault(x => x.Attribute("value").Value.Equals("tcpip_use_static_ip"));
                    if (tcpipUseStaticIp != null && !tcpipUseStaticIp.Value.IsEmpty())
                    {
                        // Drop the value if a static IP configuration is used.
                        if (Boolean.TryParse(tcpipUseStaticIp.Value, out Boolean useStatic) & useStatic)
                        {
                            xmlConfigValues.Remove(value);
                        }
                    }
                    else
                    {
                        // Both the client text and the stored text are expected to hold a values
                        // element. SequenceEqual throws ArgumentNullException on a null sequence.
                        IEnumerable<XElement> clientValues = xmlConfig.Element("values")?.Elements("value");

                        // Retrieve the registry entry for this client
                        string existingConfigToCompareAgainst =
                            DAOXmlRegistry.GetXmlRegValue(configObjectId, value.FullPath)?.Value;
                        // With no stored entry, the value is kept exactly as received and is not
                        // reformatted.
                        if (!existingConfigToCompareAgainst.IsEmpty())
                        {
                            // The comparison is by deep value and by order, so reordered entries
                            // count as a change.
                            IEnumerable<XElement> regFileValues = XElement.Parse(CollapseEmptyElements(existingConfigToCompareAgainst))
                                .Element("values")?.Elements("value");
                            // Compare both...
                            if (clientValues.SequenceEqual(regFileValues, new XNodeEqualityComparer()))
                            {
                                xmlConfigValues.Remove(value);
                            }
                            else
                            {
                                // Re-serialized with an XML declaration, collapsed empty elements
                                // and exactly one trailing newline. UpdateMd5 must follow so the
                                // checksum matches the new text.
                                value.Value = CollapseEmptyElements("<?xml version=\"1.0\"?>\n" + xmlConfig).TrimEnd() + "\n";
                                value.UpdateMd5();
                            }
                        }
                    }
                }
                else if (value.FullPath.Equals("user/system/desktop/config.xml"))
                {
                    // Both base URLs depend on whether the client is reached through the relay.
                    string wallpaperBaseUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/wallpapers/";
                    string screensaverBaseUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/screensavers/";

                    XElement xmlConfig = XElement.Parse(CollapseEmptyElements(value.Value));
                    XElement valuesElement = xmlConfig.Element("values");
                    if (valuesElement != null)
                    {
                        IEnumerable<XElement> clientValues = valuesElement.Elements("value");

                        // Drop the wallpaper URL and any empty images URL.
                        clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WP_URL")).Remove();
                        // Every value element needs a V10_COMPNAME_VALUE child, and an IMAGES_URL
                        // also needs a selectedValue child. The LINQ to XML Remove extension
                        // copies the matches before detaching them, so removing while querying is
                        // fine.
                        clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL")
                            && val.Element("selectedValue").Value.IsEmpty()).Remove();

                        // selectedValue holds the base URL as UTF-8 bytes in Base64. For example,
                        // a URL text "abc" is stored as "YWJj".
                        XElement imagesUrl = new XElement("value",
                            new XElement(V10_COMPNAME_VALUE, "IMAGES_URL"),
                            new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(wallpaperBaseUrl))),
                            new XElement("desc", "Base URL to download images from Manager"),
                            new XElement("type", "string"));

                        // Retrieve the registry entry for this client
                        string existingConfigToCompareAgainst =
                            DAOXmlRegistry.GetXmlRegValue(configObjectId, "user/system/desktop/config.xml")?.Value;
                        if (!existingConfigToCompareAgainst.IsEmpty())
                        {
                            IEnumerable<XElement> regFileValues = XElement.Parse(CollapseEmptyElements(existingConfigToCompareAgainst))
                                .Element("values")?.Elements("value");
                            // Empty stored IMAGES_URL entries are stripped the same way as on the
                            // client side, so they never count as a difference.
                            regFileValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL")
                                && val.Element("selectedValue").Value.IsEmpty()).Remove();

                            // An images URL identical to the one we would set is not a difference.
                            XElement regImagesUrl = regFileValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                            // Only the first stored IMAGES_URL is checked. Dropping it when it
                            // deep-equals the generated element lets a client list without
                            // IMAGES_URL still compare equal. XNodeEqualityComparer returns false
                            // when the stored element is null, so nothing is removed then.
                            if (new XNodeEqualityComparer().Equals(regImagesUrl, imagesUrl))
                            {
                                regImagesUrl.Remove();
                            }

                            // Compare both...
                            if (clientValues.SequenceEqual(regFileValues, new XNodeEqualityComparer()))
                            {
                                xmlConfigValues.Remove(value);
                            }
                            else
                            {
                                // clientValues is a lazy query over the children of the values
                                // element, so this sequence is re-read after ReplaceWith. Skip(1)
                                // then passes over the newly inserted element and removes every
                                // later IMAGES_URL.
                                IEnumerable<XElement> clientImagesUrls = clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                                XElement clientImagesUrl = clientImagesUrls?.FirstOrDefault();
                                if (clientImagesUrl != null)
                                {
                                    // Replace the first images URL and drop any duplicates.
                                    clientImagesUrl.ReplaceWith(imagesUrl);
                                    clientImagesUrls?.Skip(1).Remove();
                                }
                                else
                                {
                                    // Without an existing IMAGES_URL, the new one goes right after
                                    // WALLPAPER, or at the end of the list when there is no
                                    // WALLPAPER.
                                    XElement wallpaper = clientValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WALLPAPER"));
                                    if (wallpaper != null)
                                    {
                                        wallpaper.AddAfterSelf(imagesUrl);
                                    }
                                    else
                                    {
                                        valuesElement.Add(imagesUrl);
                                    }
                                }

                                // Serialized after the IMAGES_URL change so the pushed text and
                                // its checksum include it.
                                value.Value = CollapseEmptyElements("<?xml version=\"1.0\"?>\n" + xmlConfig).TrimEnd() + "\n";
                                value.UpdateMd5();
                            }
                        }

                        // Point the slideshow screensaver to the image store.
                        XElement screensaverType = clientValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("SS_TYPE"));
                        // The match is case-insensitive. The == true comparison also covers a
                        // missing SS_TYPE or selectedValue.
                        if (screensaverType?.Element("selectedValue")?.Value.Equals("glslideshow", StringComparison.OrdinalIgnoreCase) == true)
                        {
                            XElement screensaverImagesUrl = clientValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("SS_IMAGES_URL"));
                            if (screensaverImagesUrl != null)
                            {
                                // An existing SS_IMAGES_URL is overwritten in place, keeping its
                                // position and other children.
                                screensaverImagesUrl.Element("selectedValue").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(screensaverBaseUrl));
                            }
                            else
                            {
                                valuesElement.Add(new XElement("value",
                                    new XElement(V10_COMPNAME_VALUE, "SS_IMAGES_URL"),
                                    new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(screensaverBaseUrl))),
                                    new XElement("desc", "Base URL to download screensaver images from Manager"),
                                    new XElement("type", "string")));
                            }

                            // Serialized after the SS_IMAGES_URL change so the pushed text and
                            // its checksum include it.
                            value.Value = CollapseEmptyElements("<?xml version=\"1.0\"?>\n" + xmlConfig).TrimEnd() + "\n";
                            value.UpdateMd5();
                        }
                    }
                }
                else if (value.FullPath.Equals("user/software/imprivata/config.xml"))
                {
                    string wallpaperBaseUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/wallpapers/";

                    XElement xmlConfig = XElement.Parse(CollapseEmptyElements(value.Value));
                    XElement valuesElement = xmlConfig.Element("values");
                    if (valuesElement != null)
                    {
                        IEnumerable<XElement> clientValues = valuesElement.Elements("value");

                        // Drop the wallpaper URL and any empty images URL.
                        clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WP_URL")).Remove();
                        // Same clean-up as the desktop branch. This branch has no screensaver
                        // step.
                        clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL")
                            && val.Element("selectedValue").Value.IsEmpty()).Remove();

                        XElement imagesUrl = new XElement("value",
                            new XElement(V10_COMPNAME_VALUE, "IMAGES_URL"),
                            new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(wallpaperBaseUrl))),
                            new XElement("desc", "Base URL to download images from Manager"),
                            new XElement("type", "string"));

                        // Retrieve the registry entry for this client
                        string existingConfigToCompareAgainst =
                            DAOXmlRegistry.GetXmlRegValue(configObjectId, value.FullPath)?.Value;
                        if (!existingConfigToCompareAgainst.IsEmpty())
                        {
                            IEnumerable<XElement> regFileValues = XElement.Parse(CollapseEmptyElements(existingConfigToCompareAgainst))
                                .Element("values")?.Elements("value");
                            regFileValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL")
                                && val.Element("selectedValue").Value.IsEmpty()).Remove();

                            // An images URL identical to the one we would set is not a difference.
                            XElement regImagesUrl = regFileValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                            // Same rule as the desktop branch. Only the first stored IMAGES_URL is
                            // checked, and it is dropped only when it equals the generated one.
                            if (new XNodeEqualityComparer().Equals(regImagesUrl, imagesUrl))
                            {
                                regImagesUrl.Remove();
                            }

                            // Compare both...
                            if (clientValues.SequenceEqual(regFileValues, new XNodeEqualityComparer()))
                            {
                                xmlConfigValues.Remove(value);
                            }
                            else
                            {
                                IEnumerable<XElement> clientImagesUrls = clientValues?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                                XElement clientImagesUrl = clientImagesUrls?.FirstOrDefault();
                                if (clientImagesUrl != null)
                                {
                                    // Replace the first images URL and drop any duplicates.
                                    clientImagesUrl.ReplaceWith(imagesUrl);
                                    clientImagesUrls?.Skip(1).Remove();
                                }
                                else
                                {
                                    // Here the new IMAGES_URL is placed after Background instead
                                    // of WALLPAPER.
                                    XElement background = clientValues?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("Background"));
                                    if (background != null)
                                    {
                                        background.AddAfterSelf(imagesUrl);
                                    }
                                    else
                                    {
                                        valuesElement.Add(imagesUrl);
                                    }
                                }

                                // Serialized after the IMAGES_URL change so the pushed text and
                                // its checksum include it.
                                value.Value = CollapseEmptyElements("<?xml version=\"1.0\"?>\n" + xmlConfig).TrimEnd() + "\n";
                                value.UpdateMd5();
                            }
                        }
                    }
                }
                else
                {
                    XElement xmlConfig = XElement.Parse(CollapseEmptyElements(value.Value));
                    IEnumerable<XElement> clientValues = xmlConfig.Element("values")?.Elements("value");

                    // Retrieve the registry entry for this client
                    string existingConfigToCompareAgainst =
                        DAOXmlRegistry.GetXmlRegValue(configObjectId, value.FullPath)?.Value;
                    // With no stored entry, the value is kept exactly as received and is not
                    // reformatted.
                    if (!existingConfigToCompareAgainst.IsEmpty())
                    {
                        IEnumerable<XElement> regFileValues = XElement.Parse(CollapseEmptyElements(existingConfigToCompareAgainst))
                            .Element("values")?.Elements("value");
                        // Compare both...
                        if (clientValues.SequenceEqual(regFileValues, new XNodeEqualityComparer()))
                        {
                            xmlConfigValues.Remove(value);
                        }
                        else
                        {
                            // Same output format as the other branches, and the checksum is
                            // refreshed after the text changes.
                            value.Value = CollapseEmptyElements("<?xml version=\"1.0\"?>\n" + xmlConfig).TrimEnd() + "\n";
                            value.UpdateMd5();
                        }
                    }
                }
            }

            return xmlConfigValues;
        }

        /// <summary>
        /// Collapses empty XML elements into self-closing tags.
        /// </summary>
        /// <param name="xml">The XML text.</param>
        /// <returns>The XML text with empty elements collapsed.</returns>
        private static string CollapseEmptyElements(string xml)
        {
            // Applied to client and stored text alike before parsing, and to the re-serialized
            // output. Whitespace before "/>" is dropped, and an element closed immediately becomes
            // self-closing: "<a />" and "<a></a>" both become "<a/>".
            return Regex.Replace(xml, @"[ \t]+\/>|\><\/[^\>]+\>", "/>");
        }
        #endregion Client Config Management
    }
}
