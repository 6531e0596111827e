/*
 * Builds a plain-text system report when the user picks a save location, then writes it to that
 * file. The report is one list of lines, filled in a fixed order: operating system, CPU, memory,
 * installed .NET Framework versions, drives, IIS and its features, SSL cipher suites, and then the
 * telveNia components and their settings read from telveVia. Each machine section runs in its own
 * try/catch/finally. A failure adds one error line and keeps the lines already gathered, and the
 * finally always adds a spacer entry, so one bad query never stops the later sections. Nothing is
 * gathered or written if the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Management;
using System.Net;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.DirectoryServices;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using ComboBox = System.Windows.Controls.ComboBox;
using Panel = System.Windows.Controls.Panel;
using RadioButton = System.Windows.Controls.RadioButton;
using CheckBox = System.Windows.Controls.CheckBox;
using NetFwTypeLib;
using System.Windows.Input;
using System.Windows.Automation.Peers;

namespace WelneLor {
	public partial class MainWindow : Window {
		/// <summary>
		/// Click handler that does all of its work on the UI thread, so the window stays busy while
		/// the WMI and registry queries run.
		/// </summary>
		private void btnSysInfo_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.SaveFileDialog sfDialog = new System.Windows.Forms.SaveFileDialog();
			// The suggested file name; AddExtension appends .txt when the user types a name
			// without an extension.
			sfDialog.FileName = "telvenia-system-info.txt";
			sfDialog.AddExtension = true;
			sfDialog.Filter = "Text Files|*.txt";
			sfDialog.Title = "Save System Info";
			// Only OK continues. Any other result leaves the method without building the report or
			// touching a file.
			if (sfDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Each entry becomes one line in the file, because the writer at the end calls
				// WriteLine once per entry.
				List<string> sys_info = new List<string>();
				sys_info.Add("========================================");
				sys_info.Add("System Information");
				sys_info.Add("========================================");
				// A "\r\n" entry plus WriteLine's own line break gives two blank lines in the
				// file; this spacing is repeated between all sections.
				sys_info.Add("\r\n");
				sys_info.Add("OS:");
				sys_info.Add("-------------------------");
				// GetPropertyValue(...).ToString() throws when a property is null, so one missing
				// WMI value drops the rest of this section to the catch, which adds a single error
				// line.
				try
				{
					// One block of lines is added per returned instance; blank or whitespace-only
					// values are left out instead of written as empty fields.
					foreach (ManagementObject info in new ManagementObjectSearcher("select * from Win32_OperatingSystem").Get())
					{
						// windows version
						string active_value = info.GetPropertyValue("Caption").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Type: " + active_value); }

						// windows subversion
						active_value = info.GetPropertyValue("Version").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Version: " + active_value); }

						// windows architecture
						active_value = info.GetPropertyValue("OSArchitecture").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Architecture: " + active_value); }

						// windows manufacturer
						active_value = info.GetPropertyValue("Manufacturer").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("OS Manufacturer: " + active_value); }
					}

					//page size
					sys_info.Add("Page Size: " + System.Environment.SystemPageSize.ToString());
				}
				catch (Exception) { sys_info.Add("There was an error while reading an operating system value"); }
				finally { sys_info.Add("\r\n"); }

				// Same pattern as the OS section. If there are several Win32_Processor instances,
				// each one adds its own Type, Manufacturer, Clock Speed and Cores lines.
				try
				{
					sys_info.Add("CPU:");
					sys_info.Add("-------------------------");
					foreach (ManagementObject info in new ManagementObjectSearcher("select * from Win32_Processor").Get())
					{
						// cpu type
						string active_value = info.GetPropertyValue("Name").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Type: " + active_value); }

						// cpu manufacturer
						active_value = info.GetPropertyValue("Manufacturer").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Manufacturer: " + active_value); }

						// cpu clock speed
						active_value = info.GetPropertyValue("CurrentClockSpeed").ToString();
						// CurrentClockSpeed is in MHz, so multiplying by .001 gives GHz as a
						// float; for example, 3400 is written as "Clock Speed: 3.4".
						if (!string.IsNullOrWhiteSpace(active_value))
						{
							sys_info.Add("Clock Speed: " + (.001f * Convert.ToInt64(active_value)).ToString());
						}

						// cpu cores
						active_value = info.GetPropertyValue("NumberOfCores").ToString();
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Cores: " + active_value); }
					}
				}
				catch (Exception) { sys_info.Add("There was an error while reading a CPU value"); }
				finally { sys_info.Add("\r\n"); }

				// Memory is read from two WMI classes: the total from Win32_ComputerSystem and the
				// free amount from Win32_OperatingSystem.
				try
				{
					sys_info.Add("Memory:");
					sys_info.Add("-------------------------");
					foreach (ManagementObject info in new ManagementObjectSearcher("select * from Win32_ComputerSystem").Get())
					{
						// installed memory
						string active_value = info.GetPropertyValue("TotalPhysicalMemory").ToString();
						// TotalPhysicalMemory is already a byte count and goes straight to
						// GetDriveSizeType for formatting.
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Installed: " + GetDriveSizeType(Convert.ToInt64(active_value), 1, true)); }
					}
					foreach (ManagementObject info in new ManagementObjectSearcher("select * from Win32_OperatingSystem").Get())
					{
						// free memory
						string active_value = info.GetPropertyValue("FreePhysicalMemory").ToString();
						// FreePhysicalMemory is in kilobytes, so it is multiplied by 1024 to give
						// bytes, the same unit as the installed total; 2,097,152 KB becomes
						// 2,147,483,648 bytes.
						if (!string.IsNullOrWhiteSpace(active_value)) { sys_info.Add("Available: " + GetDriveSizeType(Convert.ToInt64(active_value) * 1024, 1, true)); }
					}
				}
				catch (Exception) { sys_info.Add("There was an error while reading a memory value"); }
				finally { sys_info.Add("\r\n"); }

				try
				{
					// source: https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
					sys_info.Add(".NET Frameworks:");
					sys_info.Add("-------------------------");
					// If the NDP key is missing, OpenSubKey returns null and the next line throws.
					// The catch below then writes the exception message into the report after the
					// error text.
					using (RegistryKey key = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
					{
						// First pass: lists every subkey whose name starts with "v" and that has
						// an Install value. Any value counts, even 0; only a missing value, which
						// reads back as "", is skipped.
						foreach (string keyName in key.GetSubKeyNames())
						{
							if (keyName.StartsWith("v"))
							{
								RegistryKey ndpKey = key.OpenSubKey(keyName);
								string version = ndpKey.GetValue("Version", "").ToString();
								// The Version value is read before this check, but it is only
								// written for subkeys that pass it.
								if (!string.IsNullOrWhiteSpace(ndpKey.GetValue("Install", "").ToString()))
								{
									sys_info.Add("Framework: " + keyName);
									sys_info.Add("Version: " + version);
								}
							}
						}

						Dictionary<string/*ReleaseKey*/, string/*Version*/> UnlistedDotNetVersions = new Dictionary<string, string>();
						UnlistedDotNetVersions.Add("378389", "4.5");
						UnlistedDotNetVersions.Add("378675", "4.5.1 installed with Windows 8.1 or Windows Server 2012 R2");
						UnlistedDotNetVersions.Add("378758", "4.5.1 installed on Windows 8, Windows 7 SP1, or Windows Vista SP2");
						UnlistedDotNetVersions.Add("379893", "4.5.2");
						UnlistedDotNetVersions.Add("393295", "4.6");
						UnlistedDotNetVersions.Add("393297", "4.6");
						UnlistedDotNetVersions.Add("394254", "4.6.1");
						UnlistedDotNetVersions.Add("394271", "4.6.1");
						UnlistedDotNetVersions.Add("394802", "4.6.2");
						UnlistedDotNetVersions.Add("394806", "4.6.2");
						UnlistedDotNetVersions.Add("460798", "4.7");
						UnlistedDotNetVersions.Add("460805", "4.7");
						UnlistedDotNetVersions.Add("461308", "4.7.1");
						UnlistedDotNetVersions.Add("461310", "4.7.1");
						UnlistedDotNetVersions.Add("461808", "4.7.2");
						UnlistedDotNetVersions.Add("528040", "4.8");
						UnlistedDotNetVersions.Add("528049", "4.8");
						UnlistedDotNetVersions.Add("528372", "4.8");

						// Maps the v4 Release DWORD, as a string, to a readable version. The keys
						// rise in the order listed, which the loop below relies on.
						Dictionary<string/*ReleaseKey*/, string/*Version*/> dotNetVersions = new Dictionary<string, string>()
						{
							{ "378389", "4.5"   },
							{ "378675", "4.5.1" },
							{ "379893", "4.5.2" },
							{ "393295", "4.6"   },
							{ "394254", "4.6.1" },
							{ "394802", "4.6.2" },
							{ "460798", "4.7"   },
							{ "461308", "4.7.1" },
							{ "461808", "4.7.2" },
							{ "528040", "4.8"   }
						};

						// Second pass: only the "v4" subkey is opened, to turn its Release number
						// into a version name.
						foreach (string keyName in key.GetSubKeyNames())
						{
							if (keyName.Equals("v4"))
							{
								RegistryKey ndpKey = key.OpenSubKey(keyName);
								foreach (string key4_Name in ndpKey.GetSubKeyNames())
								{
									// Only subkeys whose names start with "Client" are reported,
									// so a Full subkey under v4 adds no lines.
									if (key4_Name.StartsWith("Client"))
									{
										RegistryKey ndp4Key = ndpKey.OpenSubKey(key4_Name);
										// A missing Release or Version value reads back as 0,
										// which becomes the string "0".
										string releaseKey = ndp4Key.GetValue("Release", 0).ToString(), versionKey = ndp4Key.GetValue("Version", 0).ToString();
										string versionString = versionKey;
										// Every entry whose key is at or below Release overwrites
										// versionString, so the last such entry enumerated wins.
										// With the entries enumerated as listed, Release 461810
										// passes 461808 but not 528040 and yields "4.7.2". If no
										// entry matches (Release "0"), the raw Version string is
										// kept.
										foreach (KeyValuePair<string, string> dotNetVersion in dotNetVersions)
										{
											try
											{
												// A Release that cannot be parsed as an Int32 throws
												// here; the empty catch skips just that comparison
												// and the loop goes on.
												if (Convert.ToInt32(releaseKey) >= Convert.ToInt32(dotNetVersion.Key))
												{
													versionString = dotNetVersion.Value;
												}
											}
											catch { }
										}

										sys_info.Add("Framework: " + versionString);
										sys_info.Add("Version: " + versionKey);
									}
								}
							}
						}
					}
				}
				catch (Exception ex) { sys_info.Add(".NET: There was an error while reading a .NET value\r\n"+ex.Message); }
				finally { sys_info.Add("\r\n"); }


				// Each drive has its own inner try, so one failing drive is skipped without ending
				// the loop over the rest.
				try
				{
					sys_info.Add("Connected Drives:");
					sys_info.Add("-------------------------");
					foreach (DriveInfo drive in DriveInfo.GetDrives())
					{
						string letter = "", label = "", type = "", format = "", size = "", left = "";
						bool has_error = false;
						// DriveInfo throws on VolumeLabel, DriveFormat or the size properties for
						// a drive that is not ready, such as an empty optical drive. has_error
						// then suppresses the whole block for that drive, so no half-filled drive
						// entry is written.
						try
						{
							// Trims the root path to the bare letter; "C:\" becomes "C".
							letter = drive.Name.ToString().Replace(":\\",""); // drive letter
							label = drive.VolumeLabel.ToString(); // drive volume label
							type = drive.DriveType.ToString(); // drive type

							format = drive.DriveFormat.ToString(); // drive format
							size = GetDriveSizeType(drive.TotalSize); // drive total size
							left = GetDriveSizeType(drive.AvailableFreeSpace); // drive free space
						}
						catch (Exception) { has_error = true; }
						finally {
							// Lines are added only from the finally, and only when every property
							// read succeeded, so each drive's six lines appear together or not at
							// all.
							if (!has_error)
							{
								sys_info.Add("Drive Letter: " + letter);
								sys_info.Add("Volume Label: " + label);
								sys_info.Add("Drive Type: " + type);
								sys_info.Add("Drive Format: " + format);
								sys_info.Add("Total Size: " + size);
								sys_info.Add("Free Space: " + left);
								sys_info.Add("\r\n");
							}
						}
					}
				}
				catch (Exception) { sys_info.Add("There was an error while reading a drive value"); }
				finally { sys_info.Add("\r\n"); }


				// The IIS and IIS feature sections appear only when telveVia.WcIsInstalled is
				// true.
				if (telveVia.WcIsInstalled)
				{
					try
					{
						sys_info.Add("IIS:");
						sys_info.Add("-------------------------");
						// A missing InetStp key returns null, and the null check below then leaves
						// only the section header in the report.
						using (RegistryKey key = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\InetStp\"))
						{
							if (key != null)
							{
								sys_info.Add("Type: " + key.GetValue("SetupString", ""));
								// Strips the "Version " prefix, so a stored "Version 10.0" is
								// written as "Version: 10.0".
								sys_info.Add("Version: " + key.GetValue("VersionString", "").ToString().Replace("Version ", ""));
							}
						}
					}
					catch (Exception) { sys_info.Add("There was an error while reading the IIS value"); }
					finally { sys_info.Add("\r\n"); }
					
					sys_info.Add("IIS Features:");
					sys_info.Add("-------------------------");
					try
					{
						// The feature names to report are chosen from the OS caption. The full
						// Win32_OptionalFeature collection is fetched once and matched against
						// that list afterwards.
						List<string> features_to_use = new List<string>();
						ManagementObjectSearcher os_searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
						ManagementObjectSearcher features_searcher = new ManagementObjectSearcher(new WqlObjectQuery("SELECT * FROM Win32_OptionalFeature"));
						ManagementObjectCollection features_collection = features_searcher.Get();
						foreach (ManagementObject info in os_searcher.Get())
						{    //operating system
							string full_name = info.GetPropertyValue("Caption").ToString(); //name of os
							if (!string.IsNullOrWhiteSpace(full_name))
							{
								// Removing punctuation turns "8.1" into "81", which is why the
								// search list below holds "Windows 81".
								full_name = Regex.Replace(full_name.ToString(), "[^A-Za-z0-9 ]", ""); //remove non alphanumeric
								// Find returns the first list entry contained in the caption, so
								// order matters. "Server 2008 R2" and "Server 2012 R2" come before
								// their plain forms, so R2 captions don't fall into the throwing
								// cases. A "Windows 8.1" caption matches "Windows 8" first, which
								// is the same branch anyway. A caption matching nothing leaves the
								// list empty.
								var found = new List<string>(new[] { "Windows 7", "Windows 8", "Windows 81", "Windows 10", "Server 2008 R2", "Server 2012 R2", "Server 2016", "Server 2019", "Server 2022", "Server 2008", "Server 2012" }).Find(s => full_name.Contains(s));
								if (found != null)
								{
									switch (found)
									{
										// Throwing here sends control to the catch below, which
										// writes the feature error line instead of any feature
										// states.
										case "Server 2008":
										case "Server 2012":
											throw new InvalidOperationException();
										case "Windows 7":
										case "Server 2008 R2":
											features_to_use.Add("NetFx3");
											features_to_use.Add("IIS-WebServerRole");
											features_to_use.Add("IIS-WebServerManagementTools");
											features_to_use.Add("IIS-ManagementConsole");
											features_to_use.Add("IIS-ISAPIExtensions");
											features_to_use.Add("IIS-ISAPIFilter");
											features_to_use.Add("IIS-ASP");
											features_to_use.Add("IIS-CommonHttpFeatures");
											features_to_use.Add("IIS-DefaultDocument");
											features_to_use.Add("IIS-StaticContent");
											features_to_use.Add("IIS-Security");
											features_to_use.Add("IIS-BasicAuthentication");
											features_to_use.Add("IIS-RequestFiltering");
											features_to_use.Add("WAS-WindowsActivationService");
											features_to_use.Add("WAS-ProcessModel");
											features_to_use.Add("WAS-ConfigurationAPI");
											features_to_use.Add("RSA/SHA512");
										break;
										case "Windows 8":
										case "Windows 81":
										case "Windows 10":
											features_to_use.Add("NetFx4-AdvSrvs");
											features_to_use.Add("IIS-WebServerRole");
											features_to_use.Add("IIS-WebServerManagementTools");
											features_to_use.Add("IIS-ManagementConsole");
											features_to_use.Add("IIS-ISAPIExtensions");
											features_to_use.Add("IIS-ISAPIFilter");
											features_to_use.Add("IIS-ASP");
											features_to_use.Add("IIS-CommonHttpFeatures");
											features_to_use.Add("IIS-DefaultDocument");
											features_to_use.Add("IIS-StaticContent");
											features_to_use.Add("IIS-Security");
											features_to_use.Add("IIS-BasicAuthentication");
											features_to_use.Add("IIS-RequestFiltering");
											features_to_use.Add("NetFx4Extended-ASPNET45");
											features_to_use.Add("IIS-NetFxExtensibility45");
											features_to_use.Add("IIS-ASPNET45");
											features_to_use.Add("IIS-WebSockets");
											features_to_use.Add("WAS-WindowsActivationService");
											features_to_use.Add("WAS-ProcessModel");
											features_to_use.Add("WAS-ConfigurationAPI");
											features_to_use.Add("WCF-Services45");
											features_to_use.Add("WCF-TCP-PortSharing45");
											features_to_use.Add("WCF-TCP-Activation45");
											features_to_use.Add("WCF-HTTP-Activation45");
											features_to_use.Add("RSA/SHA512");
										break;
										// The Windows Server versions in this group share one
										// list, which adds UpdateServices to the Windows 8/10 list
										// and uses NetFx4 and NetFx4ServerFeatures in place of
										// NetFx4-AdvSrvs.
										case "Server 2016":
										// "Server 2019" and "Server 2022" are in the search
										// list above and share the Server 2016 feature list.
										case "Server 2019":
										case "Server 2022":
										case "Server 2012 R2":
											features_to_use.Add("IIS-WebServerRole");
											features_to_use.Add("NetFx4");
											features_to_use.Add("NetFx4ServerFeatures");
											features_to_use.Add("IIS-WebServerManagementTools");
											features_to_use.Add("IIS-ManagementConsole");
											features_to_use.Add("IIS-ISAPIExtensions");
											features_to_use.Add("IIS-ISAPIFilter");
											features_to_use.Add("IIS-ASP");
											features_to_use.Add("IIS-CommonHttpFeatures");
											features_to_use.Add("IIS-DefaultDocument");
											features_to_use.Add("IIS-StaticContent");
											features_to_use.Add("IIS-Security");
											features_to_use.Add("IIS-BasicAuthentication");
											features_to_use.Add("IIS-RequestFiltering");
											features_to_use.Add("NetFx4Extended-ASPNET45");
											features_to_use.Add("IIS-NetFxExtensibility45");
											features_to_use.Add("IIS-ASPNET45");
											features_to_use.Add("IIS-WebSockets");
											features_to_use.Add("WAS-WindowsActivationService");
											features_to_use.Add("WAS-ProcessModel");
											features_to_use.Add("WAS-ConfigurationAPI");
											features_to_use.Add("WCF-Services45");
											features_to_use.Add("WCF-TCP-PortSharing45");
											features_to_use.Add("WCF-TCP-Activation45");
											features_to_use.Add("WCF-HTTP-Activation45");
											features_to_use.Add("UpdateServices");
											features_to_use.Add("RSA/SHA512");
										break;
									}
								}
							}
						}
						// Output follows the order of features_to_use, not the WMI order. A name
						// with no matching Name in the collection adds no line.
						foreach (string input in features_to_use)
						{
							foreach (ManagementObject output in features_collection)
							{
								if (input == (string)output["Name"])
								{
									// An InstallState of 1 is shown as Enabled; every other value,
									// including states that are neither enabled nor disabled, is
									// shown as Disabled.
									sys_info.Add(output["Caption"].ToString() + ": " + (Convert.ToInt32(output["InstallState"]) == 1 ? "Enabled" : "Disabled"));
								}
							}
						}
					}
					catch (Exception) { sys_info.Add("There was an error while reading the feature values"); }
					finally { sys_info.Add("\r\n"); }
				}

				try
				{
					sys_info.Add("Cryptography Ciphers:");
					sys_info.Add("-------------------------");
					// Reads the SSL cipher suite list from the local machine registry. A null key
					// means the section has only its header.
					using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(@"SYSTEM\\CurrentControlSet\\Control\\Cryptography\\Configuration\\Local\\SSL\\00010003", true))
					{
						if (key != null)
						{//functions
							// If Functions is missing, the default "" cast with `as string[]`
							// gives null, the foreach throws, and the catch writes the
							// cryptography error line.
							foreach (string suite in key.GetValue("Functions","") as string[])
							{
								sys_info.Add("Suite: " + suite);
							}
						}
					}
				}
				catch (Exception) { sys_info.Add("There was an error while reading the cryptography values"); }
				finally { sys_info.Add("\r\n"); }



				sys_info.Add("========================================");
				sys_info.Add("telveNia Components");
				sys_info.Add("========================================");
				sys_info.Add("\r\n");



				// Only components whose Is...Installed flag is true are listed, each with its
				// package version.
				sys_info.Add("Installed:");
				sys_info.Add("-------------------------");
				if (telveVia.MsIsInstalled) { sys_info.Add("Manager Server: " + telveVia.MsPackageVersion); }
				if (telveVia.McIsInstalled) { sys_info.Add("Manager Console: " + telveVia.McPackageVersion); }
				if (telveVia.CcIsInstalled) { sys_info.Add("Secure Connector: " + telveVia.CcPackageVersion); }
				if (telveVia.WcIsInstalled) { sys_info.Add("Web Console: " + telveVia.WcPackageVersion); }

				sys_info.Add("\r\n");
				sys_info.Add("========================================");
				sys_info.Add("telveNia Settings");
				sys_info.Add("========================================");

				// The settings blocks below follow the same flags, so a component that is not
				// installed adds neither a header nor settings.
				if (telveVia.MsIsInstalled)
				{
					// Looks up the display text of the adapter whose Id equals the selected Id. If
					// there is no match, ?. gives null instead of throwing.
					string MsMsNetAdapterDisplayString = telveVia.MsNetAdapters.FirstOrDefault(a => a.Id == telveVia.MsSelectedNetAdapterId)?.DisplayString;
					sys_info.Add("\r\n");
					sys_info.Add("-------------------------");
					sys_info.Add("Manager Server:");
					sys_info.Add("-------------------------");
					sys_info.Add("\r\n");

					sys_info.Add("Network:");
					sys_info.Add("-------------------------");
					// A null or empty display string is written as "Adapter Not Found".
					sys_info.Add("Network Adapter: " +  (string.IsNullOrEmpty(MsMsNetAdapterDisplayString) ? "Adapter Not Found" : MsMsNetAdapterDisplayString));
					sys_info.Add("Remoting Port: " + telveVia.MsRemotingPort);
					sys_info.Add("Secure Connector Relay Code: " + telveVia.CcRelayCode);
					sys_info.Add("Bypass Proxy: " + telveVia.MsBypassProxy.ToString());
					sys_info.Add("Allow TLS 1: " + telveVia.MsAllowTls1.ToString());
					sys_info.Add("Allow TLS 1.1: " + telveVia.MsAllowTls11.ToString());

					sys_info.Add("\r\n");
					sys_info.Add("Discovery:");
					sys_info.Add("-------------------------");
					sys_info.Add("Broadcast Discovery Timeout: " + telveVia.MsDiscoveryTimeoutSeconds + " seconds");
					sys_info.Add("Use Broadcast Discovery: " + telveVia.MsDiscoveryBroadcast.ToString());
					sys_info.Add("Use Ping Discovery: " + telveVia.MsICMPDiscovery.ToString());
					sys_info.Add("Ping Timeout: " + telveVia.MsICMPDiscoveryTimeout + " milliseconds");
					sys_info.Add("Use TCP Discovery: " + telveVia.MsTCPDiscovery.ToString());
					sys_info.Add("Enable Auto Discovery: " + telveVia.MsAutoDiscovery.ToString());
					sys_info.Add("Discovery Interval: " + telveVia.MsDiscoveryTimeoutSeconds + " seconds");

					sys_info.Add("\r\n");
					sys_info.Add("Advanced:");
					sys_info.Add("-------------------------");
					sys_info.Add("Hide Grouped Clients: " + telveVia.MsHideGroupedRootClientEntries.ToString());
					sys_info.Add("RPC Discovery Timeout: " + telveVia.MsAgentRpcTimeoutSeconds + " seconds");
					sys_info.Add("Wake-On-LAN Port: " + telveVia.MsWOLPort);
					sys_info.Add("PXE Enable Boot Server: " + telveVia.MsBootServerEnabled.ToString());
					sys_info.Add("PXE TFTP Host: " + telveVia.MsTFTPHost);
					sys_info.Add("PXE Enable TFTP Server: " + telveVia.MsTFTPServerEnabled.ToString());
					sys_info.Add("PXE TFTP Root Path: " + telveVia.MsTFTPRootPath);
					sys_info.Add("PXE TFTP Timeout: " + telveVia.MsTFTPTimeoutSeconds + " seconds");
					sys_info.Add("PXE TFTP MTU: " + telveVia.MsTFTPMtu);
					sys_info.Add("PXE TFTP Allow File Upload: " + telveVia.MsTFTPAllowWrite.ToString());
					sys_info.Add("PXE TFTP Allow Overwritting: " + telveVia.MsTFTPAllowOverwrite.ToString());
					sys_info.Add("Log Level: " + Brimelio.Manager.Toolkit.EnumHelper.GetName(telveVia.MsLoggingLevel));
					sys_info.Add("Firmware Upload Timeout: " + telveVia.MsFwTimeoutMinutes + " minutes");


					sys_info.Add("\r\n");
					sys_info.Add("Image Store:");
					sys_info.Add("-------------------------");
					sys_info.Add("Share Path: " + telveVia.ImageStoreSharePath);
				}

				// Manager Console settings: the host and port it connects to, its refresh interval
				// and the client config tab flag.
				if (telveVia.McIsInstalled)
				{
					sys_info.Add("\r\n");
					sys_info.Add("-------------------------");
					sys_info.Add("Manager Console:");
					sys_info.Add("-------------------------");
					sys_info.Add("Manager Server Host: " + telveVia.McMgrHost);
					sys_info.Add("Remoting Port: " + telveVia.McMgrPort);
					sys_info.Add("Refresh Interval: " + telveVia.McRefreshIntervalSeconds + " seconds");
					sys_info.Add("Show Client Config Tab: " + telveVia.McShowClientConfig.ToString());
				}

				// Secure Connector settings are grouped as Network, Console, Manager and Advanced,
				// each with its own header and separator.
				if (telveVia.CcIsInstalled)
				{
					sys_info.Add("\r\n");
					sys_info.Add("-------------------------");
					sys_info.Add("Secure Connector:");
					sys_info.Add("-------------------------");

					sys_info.Add("\r\n");
					sys_info.Add("Network:");
					sys_info.Add("-------------------------");
					sys_info.Add("Secure Connector Port: " + telveVia.CcPort);
					sys_info.Add("Allow TLS 1: " + telveVia.CcAllowTls1.ToString());
					sys_info.Add("Allow TLS 1.1: " + telveVia.CcAllowTls11.ToString());
					sys_info.Add("Disable weak ciphers: " + telveVia.CcDisableWeakCiphers.ToString());

					sys_info.Add("\r\n");
					sys_info.Add("Console:");
					sys_info.Add("-------------------------");
					sys_info.Add("Web Console Host: " + telveVia.CcWcAddress.ToString());
					sys_info.Add("Web Console Port: " + telveVia.CcWcPort);
					sys_info.Add("Web Console Disable External: " + telveVia.CcWcDisableExternal.ToString());
					sys_info.Add("Web Console Enable Internal: " + telveVia.CcWcEnableInternal.ToString());
					sys_info.Add("Web Console Internal Port: " + telveVia.CcWcInternalPort);

					sys_info.Add("\r\n");
					sys_info.Add("Manager:");
					sys_info.Add("-------------------------");
					sys_info.Add("Manager Server Host: " + telveVia.CcMgrHost);
					sys_info.Add("Relay Code: " + telveVia.CcRelayCode);

					sys_info.Add("\r\n");
					sys_info.Add("Advanced:");
					sys_info.Add("-------------------------");
					sys_info.Add("Log Level: " + Brimelio.Manager.Toolkit.EnumHelper.GetName(telveVia.CcLoggingLevel));
					sys_info.Add("Secure Agent Authorization: " + telveVia.CcEnableCAA.ToString());
					sys_info.Add("On Demand Port Allocation: " + telveVia.CcEnableOnDemandPort.ToString());
					sys_info.Add("On Demand Port Start: " + telveVia.CcOnDportStart);
					sys_info.Add("On Demand Port Count: " + telveVia.CcOnDportCount);
					sys_info.Add("On Demand Port Timeout: " + telveVia.CcOnDtimeout);
				}

				// Web Console settings: its port, the manager host and port it uses, and the login
				// lockout and inactivity limits.
				if (telveVia.WcIsInstalled)
				{
					sys_info.Add("\r\n");
					sys_info.Add("-------------------------");
					sys_info.Add("Web Console:");
					sys_info.Add("-------------------------");
					
					sys_info.Add("\r\n");
					sys_info.Add("Network:");
					sys_info.Add("-------------------------");
					sys_info.Add("Web Console Port: " + telveVia.WcPort);
					sys_info.Add("Manager Server Host: " + telveVia.WcMgrHost);
					sys_info.Add("Remoting Port: " + telveVia.WcMgrPort);

					sys_info.Add("\r\n");
					sys_info.Add("Users:");
					sys_info.Add("-------------------------");
					sys_info.Add("IP Login Attempts: " + telveVia.WcIPMaxFailedAttempts);
					sys_info.Add("User Login Attempts: " + telveVia.WcUserMaxFailedAttempts);
					sys_info.Add("IP Lockout Time: " + telveVia.WcIPLockTimeMinutes + " minutes");
					sys_info.Add("User Lockout Time: " + telveVia.WcUserLockTimeMinutes + " minutes");
					sys_info.Add("Private Inactivity Time: " + telveVia.WcPrivateActivityTimerMinutes + " minutes");
					sys_info.Add("Public Inactivity Time: " + telveVia.WcPublicActivityTimerMinutes + " minutes");
				}

				// Writes through the stream from the dialog's OpenFile, using Encoding.Default,
				// which on .NET Framework is the system's ANSI code page. Disposing the writer
				// closes the stream.
				using (StreamWriter file = new StreamWriter(sfDialog.OpenFile(), Encoding.Default))
				{
					file.Flush();
					// Each list entry is written with WriteLine, so the file keeps the entry order
					// exactly as added above.
					sys_info.ForEach(i => file.WriteLine(i));
					file.Close();
				}
			}
		}
	}
}
