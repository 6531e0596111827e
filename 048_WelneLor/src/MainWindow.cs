/*
 * Builds a system report for the window and handles several settings buttons. The report method
 * writes its output only through SystemInfo_AddCategory, SystemInfo_AddSubCategory and
 * SystemInfo_AddItem, so entries appear in call order: operating system, CPU, memory, .NET,
 * drives, IIS data when the web console is installed, cipher suites, then the telveVia components
 * and their settings. Each WMI, registry or drive section has its own try/catch, so a failure adds
 * one error line and the next section still runs. The remaining handlers pass straight to
 * telveVia, except the two save handlers, which rebuild a host history from a combo box before
 * saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace WelneLor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Fills the report from top to bottom, and the order of the calls below is the order of
        /// the output. Lines written before an exception inside a section stay in place, and the
        /// catch then adds its message under that section's category. The telveVia sections have no
        /// try/catch, so an exception there leaves the method.
        /// </summary>
        private void McDebugGenerateSystemInfo()
        {
            try
            {
                SystemInfo_AddCategory("Operating System", false);

                // Each instance returned by the query adds up to three lines, and blank values are
                // skipped. A null property would make ToString throw, which sends control to the
                // operating system catch below.
                using (ManagementObjectSearcher win32OSInfoSearcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    foreach (ManagementObject OSInfo in win32OSInfoSearcher.Get())
                    {
                        string value = OSInfo.GetPropertyValue("Caption").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Type: ", value);
                        }

                        value = OSInfo.GetPropertyValue("Version").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Version: ", value);
                        }

                        value = OSInfo.GetPropertyValue("OSArchitecture").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Architecture: ", value);
                        }
                    }
                }

                // Environment.SystemPageSize is in bytes. This line sits after the loop, so it is
                // written even when the query returns no instances.
                SystemInfo_AddItem("Page Size: ", Environment.SystemPageSize.ToString());
            }
            catch (Exception)
            {
                SystemInfo_AddItem("", "There was an error while reading an operating system value");
            }

            try
            {
                SystemInfo_AddCategory("CPU", true);

                using (ManagementObjectSearcher win32ProcessorSearcher = new ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    foreach (ManagementObject processorInfo in win32ProcessorSearcher.Get())
                    {
                        string value = processorInfo.GetPropertyValue("Name").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Type: ", value);
                        }

                        value = processorInfo.GetPropertyValue("Manufacturer").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Manufacturer: ", value);
                        }

                        value = processorInfo.GetPropertyValue("CurrentClockSpeed").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // CurrentClockSpeed is in MHz, so multiplying by 0.001 gives GHz; for
                            // example, 3400 becomes 3.4. The number is shown without a unit.
                            SystemInfo_AddItem("Clock Speed: ", (0.001f * Convert.ToInt64(value)).ToString());
                        }

                        value = processorInfo.GetPropertyValue("NumberOfCores").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Cores: ", value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                SystemInfo_AddItem("", "There was an error while reading a CPU value");
            }

            try
            {
                SystemInfo_AddCategory("Memory", true);

                // TotalPhysicalMemory is a byte count and goes straight to GetDriveSizeType,
                // unlike the free-memory value below.
                using (ManagementObjectSearcher win32RamInfoSearcher = new ManagementObjectSearcher("select * from Win32_ComputerSystem"))
                {
                    foreach (ManagementObject RamInfo in win32RamInfoSearcher.Get())
                    {
                        string value = RamInfo.GetPropertyValue("TotalPhysicalMemory").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            SystemInfo_AddItem("Installed: ", GetDriveSizeType(Convert.ToInt64(value), 1, true));
                        }
                    }
                }

                using (ManagementObjectSearcher win32RamFreeSearcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    foreach (ManagementObject RamFree in win32RamFreeSearcher.Get())
                    {
                        string value = RamFree.GetPropertyValue("FreePhysicalMemory").ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // FreePhysicalMemory is reported in kilobytes, so it is multiplied by
                            // 1024 to give bytes; for example, 8388608 KB becomes 8589934592
                            // bytes. The long suffix keeps the product in 64-bit arithmetic.
                            SystemInfo_AddItem("Available: ", GetDriveSizeType(Convert.ToInt64(value) * 1024L, 1, true));
                        }
                    }
                }
            }
            catch (Exception)
            {
                SystemInfo_AddItem("", "There was an error while reading a memory value");
            }

            try
            {
                SystemInfo_AddCategory(".NET Frameworks", true);

                // The same NDP key is opened again further down for the v4 client lookup. Here
                // every subkey whose name starts with "v" is listed.
                using (RegistryKey NDPKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
                {
                    // If the key is missing, NDPKey is null, the loop runs over an empty array,
                    // and no framework lines are written.
                    foreach (String versionKeyName in NDPKey?.GetSubKeyNames() ?? new string[] { })
                    {
                        if (versionKeyName.StartsWith("v"))
                        {
                            RegistryKey versionKey = NDPKey?.OpenSubKey(versionKeyName);
                            string versionString = versionKey?.GetValue("Version", "")?.ToString() ?? "";
                            string installString = versionKey?.GetValue("Install", "")?.ToString() ?? "";

                            // A version key with a blank Install value adds nothing. Otherwise its
                            // key name and Version value are added as a pair, and Version may be
                            // empty.
                            if (!String.IsNullOrWhiteSpace(installString))
                            {
                                SystemInfo_AddItem("Framework: ", versionKeyName);
                                SystemInfo_AddItem("Version: ", versionString);
                            }
                        }
                    }
                }

                // Maps the minimum Release value for each version to a display name. The loop
                // below keeps the name of the last entry whose key does not exceed the installed
                // release.
                Dictionary<string, string> clientReleaseVersions = new Dictionary<string, string>()
                {
                    {"378389","4.5"},
                    {"378675","4.5.1"}, 
                    {"379893","4.5.2"}, 
                    {"393295","4.6"}, 
                    {"394254","4.6.1"}, 
                    {"394802","4.6.2"}, 
                    {"460798","4.7"}, 
                    {"461308","4.7.1"}, 
                    {"461808","4.7.2"}, 
                    {"528040","4.8"}
                };

                using (RegistryKey NDPKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
                {
                    foreach (string versionKeyName in NDPKey?.GetSubKeyNames() ?? new string[] { })
                    {
                        // Only the exact "v4" key is searched, and its subkeys whose names start
                        // with "Client" carry the Release value.
                        if (versionKeyName.Equals("v4"))
                        {
                            RegistryKey versionKey = NDPKey?.OpenSubKey(versionKeyName);

                            foreach (string keyName in versionKey?.GetSubKeyNames() ?? new string[] { })
                            {
                                if (keyName.StartsWith("Client"))
                                {
                                    RegistryKey clientKey = versionKey.OpenSubKey(keyName);
                                    // A missing Release value becomes the default 0, which matches
                                    // no entry, so fwName keeps the raw Version string. If
                                    // clientKey is null, the whole chain gives "", Convert.ToInt32
                                    // throws on each entry, and the empty catch keeps fwName
                                    // unchanged.
                                    string releaseVer = clientKey?.GetValue("Release", 0).ToString() ?? "";
                                    string fwVer = clientKey?.GetValue("Version", 0).ToString() ?? "";
                                    string fwName = fwVer;

                                    // Every entry is checked and fwName is overwritten on each
                                    // match, so the last match visited wins. For example, release
                                    // 461814 is at least 461808 but below 528040, and with the
                                    // ascending list the result is "4.7.2".
                                    foreach (KeyValuePair<string, string> kvp in clientReleaseVersions)
                                    {
                                        try
                                        {
                                            if (Convert.ToInt32(releaseVer) >= Convert.ToInt32(kvp.Key))
                                            {
                                                fwName = kvp.Value;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    SystemInfo_AddItem("Framework: ", fwName);
                                    SystemInfo_AddItem("Version: ", fwVer);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                SystemInfo_AddItem("There was an error while reading the .NET version", "");
            }

            try
            {
                SystemInfo_AddCategory("Connected Drives:", true);

                DriveInfo[] aDriveInfo;
                aDriveInfo = DriveInfo.GetDrives();

                // Each drive gets its own try/catch, so a drive whose properties cannot be read is
                // skipped and the rest are still listed.
                foreach (DriveInfo oDrive in aDriveInfo)
                {
                    string name = "";
                    string label = "";
                    string type = "";
                    string format = "";
                    string size = "";
                    string free = "";
                    // All six values are read before anything is written, so a drive appears with
                    // all six lines or not at all.
                    bool throwError = false;

                    try
                    {
                        // Strips the ":\" from the root name, so "C:\" becomes "C".
                        name = oDrive.Name.ToString().Replace(":\\", "");
                        label = oDrive.VolumeLabel.ToString();
                        type = oDrive.DriveType.ToString();
                        format = oDrive.DriveFormat.ToString();
                        size = GetDriveSizeType(oDrive.TotalSize, 1, false);
                        free = GetDriveSizeType(oDrive.AvailableFreeSpace, 1, false);
                    }
                    catch (Exception)
                    {
                        throwError = true;
                    }
                    finally
                    {
                        if (!throwError)
                        {
                            SystemInfo_AddItem("Drive Letter: ", name);
                            SystemInfo_AddItem("", "Volume Label: " + label);
                            SystemInfo_AddItem("", "Drive Type: " + type);
                            SystemInfo_AddItem("", "Drive Format: " + format);
                            SystemInfo_AddItem("", "Total Size: " + size);
                            SystemInfo_AddItem("", "Free Space: " + free);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers a failure of GetDrives or of the output calls, and it
                // adds the exception message after the fixed text.
                SystemInfo_AddItem("", "There was an error while reading a drive value");
                SystemInfo_AddItem("", ex.Message.ToString());
            }

            // The IIS and feature sections run only when the web console is installed. toAdd
            // collects the optional-feature names to look up for the detected operating system.
            if (telveVia.WcIsInstalled)
            {
                List<string> toAdd = new List<string>();

                try
                {
                    SystemInfo_AddCategory("IIS", true);

                    // If the InetStp key is missing, rk is null and the IIS category stays empty.
                    // The "Version " prefix is removed, so "Version 10.0" is shown as "10.0".
                    using (RegistryKey rk = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey("SOFTWARE\\Microsoft\\InetStp\\"))
                    {
                        if (rk != null)
                        {
                            SystemInfo_AddItem("Type: ", rk.GetValue("SetupString", "").ToString());
                            SystemInfo_AddItem("Version: ", rk.GetValue("VersionString", "").ToString().Replace("Version ", ""));
                        }
                    }
                }
                catch (Exception)
                {
                    SystemInfo_AddItem("", "There was an error while reading the IIS value");
                }

                // This category is added outside the try, so it appears even when the feature
                // lookup fails.
                SystemInfo_AddCategory("IIS Features", true);

                try
                {
                    ManagementObjectSearcher win32OSInfoSearcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(new WqlObjectQuery("SELECT * FROM Win32_OptionalFeature"));
                    // The optional-feature collection is fetched once here and reused for every
                    // name in toAdd below.
                    ManagementObjectCollection collection = searcher.Get();

                    foreach (ManagementObject OSversion in win32OSInfoSearcher.Get())
                    {
                        string name = OSversion.GetPropertyValue("Caption").ToString();

                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            // Keeps only letters, digits and spaces, so a caption with "8.1"
                            // becomes "81" and can match "Windows 81"; both names lead to the same
                            // case anyway.
                            name = System.Text.RegularExpressions.Regex.Replace(name.ToString(), "[^A-Za-z0-9 ]", "");

                            // Find returns the first entry contained in the caption, so order
                            // matters. "Server 2008 R2" and "Server 2012 R2" come before "Server
                            // 2008" and "Server 2012", which lets an R2 caption pick the R2 entry
                            // instead of the shorter name it also contains.
                            string match = new List<string>()
                                 {
                                        "Windows 7",
                                        "Windows 8",
                                        "Windows 81",
                                        "Windows 10",
                                        "Server 2008 R2",
                                        "Server 2012 R2",
                                        "Server 2016",
                                        "Server 2019",
                                        "Server 2022",
                                        "Server 2008",
                                        "Server 2012"
                                 }.Find(s => name.Contains(s));

                            // A caption that matches no entry leaves toAdd empty, and the feature
                            // category then has no lines.
                            if (match != null)
                            {
                                switch (match)
                                {
                                    case "Windows 7":
                                    case "Server 2008 R2":
                                        toAdd.Add("NetFx3"); //ADDED TO EXTEND FUNCTIONAL SUPPORT TO NET 3.5 and WCF/HTTPS
                                        toAdd.Add("IIS-WebServerRole");
                                        toAdd.Add("IIS-WebServerManagementTools");
                                        toAdd.Add("IIS-ManagementConsole");
                                        toAdd.Add("IIS-ISAPIExtensions");
                                        toAdd.Add("IIS-ISAPIFilter");
                                        toAdd.Add("IIS-ASP");
                                        toAdd.Add("IIS-CommonHttpFeatures");
                                        toAdd.Add("IIS-DefaultDocument");
                                        toAdd.Add("IIS-StaticContent");
                                        toAdd.Add("IIS-Security");
                                        toAdd.Add("IIS-BasicAuthentication");
                                        toAdd.Add("IIS-RequestFiltering");
                                        toAdd.Add("WAS-WindowsActivationService");
                                        toAdd.Add("WAS-ProcessModel");
                                        toAdd.Add("WAS-ConfigurationAPI");
                                        toAdd.Add("RSA/SHA512");
                                        break;
                                    case "Windows 8":
                                    case "Windows 81":
                                    case "Windows 10":
                                        toAdd.Add("NetFx4-AdvSrvs"); //ADDED TO EXTEND FUNCTIONAL SUPPORT TO HTTPS
                                        toAdd.Add("IIS-WebServerRole");
                                        toAdd.Add("IIS-WebServerManagementTools");
                                        toAdd.Add("IIS-ManagementConsole");
                                        toAdd.Add("IIS-ISAPIExtensions");
                                        toAdd.Add("IIS-ISAPIFilter");
                                        toAdd.Add("IIS-ASP");
                                        toAdd.Add("IIS-CommonHttpFeatures");
                                        toAdd.Add("IIS-DefaultDocument");
                                        toAdd.Add("IIS-StaticContent");
                                        toAdd.Add("IIS-Security");
                                        toAdd.Add("IIS-BasicAuthentication");
                                        toAdd.Add("IIS-RequestFiltering");
                                        toAdd.Add("NetFx4Extended-ASPNET45");
                                        toAdd.Add("IIS-NetFxExtensibility45");
                                        toAdd.Add("IIS-ASPNET45");
                                        toAdd.Add("IIS-WebSockets");
                                        toAdd.Add("WAS-WindowsActivationService");
                                        toAdd.Add("WAS-ProcessModel");
                                        toAdd.Add("WAS-ConfigurationAPI");
                                        toAdd.Add("WCF-Services45");
                                        toAdd.Add("WCF-TCP-PortSharing45");
                                        toAdd.Add("WCF-TCP-Activation45");
                                        toAdd.Add("WCF-HTTP-Activation45");
                                        toAdd.Add("RSA/SHA512");
                                        break;
                                    case "Server 2008":
                                    case "Server 2012":
                                        // This throw jumps to the feature catch, so these two
                                        // systems show the error line instead of feature states.
                                        throw new InvalidOperationException();
                                    case "Server 2012 R2":
                                    case "Server 2016":
                                    // These two names are in the match list, so Find can return
                                    // them and these case labels are reached.
                                    case "Server 2019":
                                    case "Server 2022":
                                        toAdd.Add("IIS-WebServerRole");
                                        toAdd.Add("NetFx4");
                                        toAdd.Add("NetFx4ServerFeatures");
                                        toAdd.Add("IIS-WebServerManagementTools");
                                        toAdd.Add("IIS-ManagementConsole");
                                        toAdd.Add("IIS-ISAPIExtensions");
                                        toAdd.Add("IIS-ISAPIFilter");
                                        toAdd.Add("IIS-ASP");
                                        toAdd.Add("IIS-CommonHttpFeatures");
                                        toAdd.Add("IIS-DefaultDocument");
                                        toAdd.Add("IIS-StaticContent");
                                        toAdd.Add("IIS-Security");
                                        toAdd.Add("IIS-BasicAuthentication");
                                        toAdd.Add("IIS-RequestFiltering");
                                        toAdd.Add("NetFx4Extended-ASPNET45");
                                        toAdd.Add("IIS-NetFxExtensibility45");
                                        toAdd.Add("IIS-ASPNET45");
                                        toAdd.Add("IIS-WebSockets");
                                        toAdd.Add("WAS-WindowsActivationService");
                                        toAdd.Add("WAS-ProcessModel");
                                        toAdd.Add("WAS-ConfigurationAPI");
                                        toAdd.Add("WCF-Services45");
                                        toAdd.Add("WCF-TCP-PortSharing45");
                                        toAdd.Add("WCF-TCP-Activation45");
                                        toAdd.Add("WCF-HTTP-Activation45");
                                        toAdd.Add("UpdateServices");
                                        toAdd.Add("RSA/SHA512");
                                        break;
                                }
                            }
                        }
                    }

                    // Output follows the order of toAdd, and the collection is scanned once for
                    // each name. A name that matches no feature Name adds no line.
                    foreach (string item in toAdd)
                    {
                        foreach (ManagementObject service in collection)
                        {
                            if (item == service["Name"].ToString())
                            {
                                // An InstallState of 1 is shown as Enabled, and any other value is
                                // shown as Disabled. The feature's Caption is used as the label,
                                // not its Name.
                                SystemInfo_AddItem(service["Caption"].ToString() + ": ", Convert.ToInt32(service["InstallState"]) == 1 ? "Enabled" : "Disabled");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    SystemInfo_AddItem("", "There was an error while reading the feature values");
                }
            }

            try
            {
                SystemInfo_AddCategory("Cryptography Ciphers", true);

                // Reads the multi-string Functions value under this SSL configuration key and
                // writes one Suite line for each entry.
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)
                                            .OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Cryptography\\Configuration\\Local\\SSL\\00010003", true))
                {
                    if (rk != null)
                    {
                        // When Functions is absent, the string default is not a string array, so
                        // the cast gives null and the loop throws; the cryptography catch then
                        // adds its line.
                        foreach (string item in rk.GetValue("Functions", "") as string[])
                        {
                            SystemInfo_AddItem("Suite: ", item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                SystemInfo_AddItem("", "There was an error while reading the cryptography values");
            }

            // This category is always added, and each installed component adds one version line,
            // so with none installed it is empty.
            SystemInfo_AddCategory("telveNia Software", true);

            if (telveVia.MsIsInstalled)
                SystemInfo_AddItem("Manager Server: ", telveVia.MsPackageVersion);
            if (telveVia.McIsInstalled)
                SystemInfo_AddItem("Manager Console: ", telveVia.McPackageVersion);
            if (telveVia.CcIsInstalled)
                SystemInfo_AddItem("Secure Connector: ", telveVia.CcPackageVersion);
            if (telveVia.WcIsInstalled)
                SystemInfo_AddItem("Web Console: ", telveVia.WcPackageVersion);

            // The category heading is written even when the server is not installed; only its
            // settings depend on MsIsInstalled.
            SystemInfo_AddCategory("Manager Server Settings", true);

            if (telveVia.MsIsInstalled)
            {
                // Looks up the adapter whose Id equals the selected adapter Id. An empty or null
                // display string is shown as "Adapter Not Found".
                string networkAdapterDisplayText = telveVia.MsNetAdapters.FirstOrDefault(a => a.Id == telveVia.MsSelectedNetAdapterId).DisplayString;
                SystemInfo_AddSubCategory("Network", true);
                SystemInfo_AddItem("Network Adapter: ", String.IsNullOrEmpty(networkAdapterDisplayText) ? "Adapter Not Found" : networkAdapterDisplayText);
                SystemInfo_AddItem("Remoting Port: ", telveVia.MsRemotingPort.ToString());
                SystemInfo_AddItem("Secure Connector Relay Code: ", telveVia.CcRelayCode);
                SystemInfo_AddItem("Bypass Proxy: ", telveVia.MsBypassProxy.ToString());
                SystemInfo_AddItem("Allow TLS 1: ", telveVia.MsAllowTls1.ToString());
                SystemInfo_AddItem("Allow TLS 1.1: ", telveVia.MsAllowTls11.ToString());
                SystemInfo_AddSubCategory("Discovery", true);
                SystemInfo_AddItem("Broadcast Discovery Timeout: ", telveVia.MsDiscoveryTimeoutSeconds.ToString() + " seconds");
                SystemInfo_AddItem("Use Broadcast Discovery: ", telveVia.MsDiscoveryBroadcast.ToString());
                SystemInfo_AddItem("Use Ping Discovery: ", telveVia.MsICMPDiscovery.ToString());
                SystemInfo_AddItem("Ping Timeout: ", telveVia.MsICMPDiscoveryTimeout.ToString() + " milliseconds");
                SystemInfo_AddItem("Use TCP Discovery: ", telveVia.MsTCPDiscovery.ToString());
                SystemInfo_AddItem("Enable Auto Discovery: ", telveVia.MsAutoDiscovery.ToString());
                SystemInfo_AddItem("Discovery Interval: ", telveVia.MsDiscoveryTimeoutSeconds.ToString() + " seconds");
                SystemInfo_AddSubCategory("Advanced", true);
                SystemInfo_AddItem("Hide Grouped Clients: ", telveVia.MsHideGroupedRootClientEntries.ToString());
                SystemInfo_AddItem("RPC Discovery Timeout: ", telveVia.MsAgentRpcTimeoutSeconds.ToString() + " seconds");
                SystemInfo_AddItem("Wake-On-LAN Port: ", telveVia.MsWOLPort.ToString());
                SystemInfo_AddItem("PXE Enable Boot Server: ", telveVia.MsBootServerEnabled.ToString());
                SystemInfo_AddItem("PXE TFTP Host: ", telveVia.MsTFTPHost);
                SystemInfo_AddItem("PXE Enable TFTP Server: ", telveVia.MsTFTPServerEnabled.ToString());
                SystemInfo_AddItem("PXE TFTP Root Path: ", telveVia.MsTFTPRootPath);
                SystemInfo_AddItem("PXE TFTP Timeout: ", telveVia.MsTFTPTimeoutSeconds.ToString() + " seconds");
                SystemInfo_AddItem("PXE TFTP MTU: ", telveVia.MsTFTPMtu.ToString());
                SystemInfo_AddItem("PXE TFTP Allow File Upload: ", telveVia.MsTFTPAllowWrite.ToString());
                SystemInfo_AddItem("PXE TFTP Allow Overwritting: ", telveVia.MsTFTPAllowOverwrite.ToString());
                SystemInfo_AddItem("Log Level: ", telveVia.MsLoggingLevel.GetName());
                SystemInfo_AddItem("Firmware Upload Timeout: ", telveVia.MsFwTimeoutMinutes.ToString() + " minutes");
                SystemInfo_AddSubCategory("Image Store", true);
                SystemInfo_AddItem("Share Path: ", telveVia.ImageStoreSharePath);
            }

            // Each component section below is written only when its IsInstalled flag is set, and
            // its values come straight from telveVia properties.
            if (telveVia.McIsInstalled)
            {
                SystemInfo_AddCategory("Manager Console", true);
                SystemInfo_AddItem("Manager Server Host: ", telveVia.McMgrHost);
                SystemInfo_AddItem("Remoting Port: ", telveVia.McMgrPort.ToString());
                SystemInfo_AddItem("Refresh Interval: ", telveVia.McRefreshIntervalSeconds.ToString() + " seconds");
                SystemInfo_AddItem("Show Client Config Tab: ", telveVia.McShowClientConfig.ToString());
            }

            if (telveVia.CcIsInstalled)
            {
                SystemInfo_AddCategory("Secure Connector", true);
                SystemInfo_AddSubCategory("Network", true);
                SystemInfo_AddItem("Secure Connector Port: ", telveVia.CcPort.ToString());
                SystemInfo_AddItem("Allow TLS 1: ", telveVia.CcAllowTls1.ToString());
                SystemInfo_AddItem("Allow TLS 1.1: ", telveVia.CcAllowTls11.ToString());
                SystemInfo_AddItem("Exclude Weak Ciphers: ", telveVia.CcDisableWeakCiphers.ToString());
                SystemInfo_AddSubCategory("Console", true);
                SystemInfo_AddItem("Web Console Host: ", telveVia.CcWcAddress.ToString());
                SystemInfo_AddItem("Web Console Port: ", telveVia.CcWcPort.ToString());
                SystemInfo_AddItem("Web Console Disable External: ", telveVia.CcWcDisableExternal.ToString());
                SystemInfo_AddItem("Web Console Enable Internal: ", telveVia.CcWcEnableInternal.ToString());
                SystemInfo_AddItem("Web Console Internal Port: ", telveVia.CcWcInternalPort.ToString());
                SystemInfo_AddSubCategory("Manager", true);
                SystemInfo_AddItem("Manager Server Host: ", telveVia.CcMgrHost);
                SystemInfo_AddItem("Relay Code: ", telveVia.CcRelayCode);
                SystemInfo_AddSubCategory("Advanced", true);
                SystemInfo_AddItem("Log Level: ", telveVia.CcLoggingLevel.GetName());
                SystemInfo_AddItem("Secure Agent Authorization: ", telveVia.CcEnableCAA.ToString());
                SystemInfo_AddItem("On Demand Port Allocation: ", telveVia.CcEnableOnDemandPort.ToString());
                SystemInfo_AddItem("On Demand Port Start: ", telveVia.CcOnDportStart.ToString());
                SystemInfo_AddItem("On Demand Port Count: ", telveVia.CcOnDportCount.ToString());
                SystemInfo_AddItem("On Demand Port Timeout: ", telveVia.CcOnDtimeout.ToString());
            }

            if (telveVia.WcIsInstalled)
            {
                SystemInfo_AddCategory("Web Console:", true);
                SystemInfo_AddSubCategory("Network", true);
                SystemInfo_AddItem("Web Console Port: ", telveVia.WcPort.ToString());
                SystemInfo_AddItem("Manager Server Host: ", telveVia.WcMgrHost);
                SystemInfo_AddItem("Remoting Port: ", telveVia.WcMgrPort.ToString());
                SystemInfo_AddSubCategory("Users", true);
                SystemInfo_AddItem("IP Login Attempts: ", telveVia.WcIPMaxFailedAttempts.ToString());
                SystemInfo_AddItem("User Login Attempts: ", telveVia.WcUserMaxFailedAttempts.ToString());
                SystemInfo_AddItem("IP Lockout Time: ", telveVia.WcIPLockTimeMinutes.ToString() + " minutes");
                SystemInfo_AddItem("User Lockout Time: ", telveVia.WcUserLockTimeMinutes.ToString() + " minutes");
                SystemInfo_AddItem("Private Inactivity Time: ", telveVia.WcPrivateActivityTimerMinutes.ToString() + " minutes");
                SystemInfo_AddItem("Public Inactivity Time: ", telveVia.WcPublicActivityTimerMinutes.ToString() + " minutes");
            }
        }

        private void DnsAddRadio_Check()
        {
            // Deleting the existing records under this name before adding means a repeated add
            // does not leave the earlier records in place.
            telveVia.MsMgrSettings.SelectedNetAdapter.DeleteExistingSrvRecords("_tzmgr_discovery._udp");
            telveVia.MsMgrSettings.SelectedNetAdapter.AddDnsSrvRecord("_tzmgr_discovery._udp", 0, 100, 52500);
        }

        private void DnsDeleteRadio_Check()
        {
            // This handler removes the SRV records that the add handler creates.
            telveVia.MsMgrSettings.SelectedNetAdapter.DeleteExistingSrvRecords("_tzmgr_discovery._udp");
        }

        /// <summary>
        /// Restarts the service through telveVia; nothing in this window is changed here.
        /// </summary>
        private void ServiceRestartButton_Click()
        {
            telveVia.MsRestartService();
        }

        /// <summary>
        /// Rebuilds the console's host history from the combo box, then saves it. Because the query
        /// keeps only strings that occur exactly once, a host listed twice is dropped completely;
        /// for example, items A, B, A with current host C give B, C.
        /// </summary>
        private void McSaveButton_Click()
        {
            string[] newHist;
            List<string> list;

            // First we create a query that extracts the items we want to keep (only unique strings with no duplicates)
            var query = from x in mcManagerHostCombo.Items.Cast<string>()
                        group x by x into g
                        where g.Count() == 1
                        select g.Key;

            // We then evaluate the query as a list
            list = query.ToList();

            // Add the current host if it is not already listed
            if (!list.Contains(telveVia.McMgrHost))
            {
                // The current host goes at the end of the list, and because of the Contains check
                // it is never added twice.
                list.Add(telveVia.McMgrHost);
            }

            // Create an array from our qualifying items
            newHist = list.ToArray();

            // Assign that array to the property that sets the combo box
            telveVia.McMgrHistory = newHist;

            // Save everything
            telveVia.McSaveSettings();
        }

        /// <summary>
        /// Follows the same history rebuild as the console save handler, using the web console
        /// combo box and host. After saving, it asks telveVia to create both shortcuts.
        /// </summary>
        private void WcSaveButton_Click()
        {
            string[] newHist;
            List<string> list;

            // First we create a query that extracts the items we want to keep (only unique strings with no duplicates)
            var query = from x in wcManagerHostCombo.Items.Cast<string>()
                        group x by x into g
                        where g.Count() == 1
                        select g.Key;

            // We then evaluate the query as a list
            list = query.ToList();

            // Add the current host if it is not already listed
            if (!list.Contains(telveVia.WcMgrHost))
            {
                list.Add(telveVia.WcMgrHost);
            }

            // Create an array from our qualifying items
            newHist = list.ToArray();

            // Assign that array to the property that sets the combo box
            telveVia.WcMgrHistory = newHist;

            // Save everything
            telveVia.WcSaveSettings();

            // Check our WC settings and update shortcut if needed
            telveVia.WcCreateDesktopShortcut();
            telveVia.WcCreateStartupFolderShortcut();
        }

        /// <summary>
        /// Passes straight to telveVia, which applies the site port.
        /// </summary>
        private void SetSitePortButton_Click()
        {
            telveVia.WcSetSitePort();
        }
    }
}
