/*
 * Registers thin clients that announce themselves over the network and runs remote management
 * operations on them by client id. These operations pull or push configuration, upgrade firmware,
 * reboot, reset to factory state, shadow sessions and rename. Registration builds a ThinClient
 * from the reported product, stores it through DAOThinClient and queues it for configuration sync.
 * Each later operation looks the client up in MgrThinClient and refuses to run if the id is locked
 * or the client is not alive. The longer operations take the id lock themselves and release it in
 * a finally block. Configuration files pass through a per-client folder under the repository
 * directory next to the executing assembly, where they are converted to or from registry roots
 * keyed by a config group id.
 */
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit.FTP;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.TC
{
	#region class CMAgentManager

	/// <summary>
	/// Stateless static helper; all persistent state lives in the database, the id locks of
	/// MgrThinClient and the repository folders on disk.
	/// </summary>
	public class CMAgentManager
	{
		#region Private members

		/// <summary>
		/// Name of the folder, beside the executing assembly, that holds one subfolder per client
		/// id plus temporary folders whose names begin with an underscore.
		/// </summary>
		public const string REPOSITORY_SUBPATH = "repository";

		#endregion

		#region Public methods

		/// <summary>
		/// Builds a fresh ThinClient from the product report, fills platform-specific fields,
		/// records the agent connection and writes the client with a single InsertOrUpdate. Returns
		/// the client id on success. Returns an empty string when the product is null, the database
		/// is down, the id is locked, the platform is excluded in settings or the model is unknown.
		/// </summary>
		public static string Register(IPAddress host, CMProduct product)
		{
			int[] mem = null;
			ThinClient ttc = null;
			ThinClient tc = null;

			if(product == null)
			{
				ServerLog.LogError("({0}) Unable to register client. Invalid product info received.", host);
				return "";
			}

			// The product serial becomes the client id, so a device that re-registers with the
			// same serial updates the same database row.
			tc = new ThinClient(product.Serial);

			if(!DBConnection.Instance.Connected)
			{
				ServerLog.LogError("({0}) Unable to register client. Database connection not established.", host);
				return "";
			}

			// A client that is locked by a running task is not re-registered, so that task's work
			// on the record is not overwritten; the caller only sees an empty string.
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				return "";
			}

			// Both the current and the last IP are set to the address the report came from.
			tc.LastIP = tc.IP = host.ToString();
			tc.MAC = product.MAC;
			tc.Name = product.Name;
			tc.Model = product.Model;
			// The DOM size is multiplied by 1024 as a double; free space is reset to zero and is
			// not measured here.
			tc.HDDCap = product.GetDOMSize() * 1024d;
			tc.HDDFree = 0;

			// The model string decides the platform branch; each branch checks its own exclusion
			// setting before doing any work.
			if(CMPlatform.Instance.IsLinux(tc.Model))
			{
				if(MgrSettings.Instance.ExcludeLinux)
				{
					return "";
				}

				ServerLog.LogDebug(Level.L6, "Registering Linux device {0}, {1}, {2} ...", tc.Name, tc.Id, tc.LastIP);

				tc.Platform = ClientPlatform.Linux;
				tc.AgentType = AgentType.Linux;
				tc.VersionString = product.GetVersionString();

				// Memory is queried over the network only when the client is not cached yet or its
				// cached RAM capacity is zero, which avoids a remote call on every
				// re-registration. If the query returns null, the RAM fields are left as the new
				// object has them.
				if(null == (ttc = MgrThinClient.Instance.Get(tc.Id)) || ttc.RAMCap == 0)
				{
					if(null != (mem = NxcRemoting.GetMemInfo(host.ToString(), GetConfigPath(tc.Id))))
					{
						tc.RAMCap = mem[0];
						tc.RAMFree = mem[1];
					}
				}
			}
			else if(CMPlatform.Instance.IsWinCE(tc.Model))
			{
				if(MgrSettings.Instance.ExcludeWinCE)
				{
					return "";
				}

				ServerLog.LogDebug(Level.L6, "Registering WinCE device {0}, {1}, {2} ...", tc.Name, tc.Id, tc.LastIP);

				//set hardware info

				tc.Platform = ClientPlatform.WinCE;
				tc.AgentType = AgentType.WinCE;
				// WinCE clients take their version from the CE5 version string, whereas Linux
				// clients use the general version string.
				tc.VersionString = product.GetCE5VersionString();

				if(null == (ttc = MgrThinClient.Instance.Get(tc.Id)) || ttc.RAMCap == 0)
				{
					if(null != (mem = NxcRemoting.GetMemInfo(host.ToString(), GetConfigPath(tc.Id))))
					{
						tc.RAMCap = mem[0];
						tc.RAMFree = mem[1];
					}
				}
			}
			else
			{
				ServerLog.LogWarning("({0}) Unknown product '{1}'.", host, product.Model);
				return "";
			}

			// Every client that reaches this point is marked authorized; no other authorization
			// check happens here.
			tc.Authorized = true;

			// The connection is recorded before the database write, so that later operations can
			// reach the agent at this host with the right agent type.
			AgentConnections.Register(tc.Id, host, tc.AgentType);

			tc.FtTimestamp = DateTime.Now.ToFileTime();

			// InsertOrUpdate also stores the file-time timestamp set just above, so that timestamp
			// marks this registration.
			DAOThinClient.InsertOrUpdate(tc);

			MgrThinClient.Instance.AddLogicalClient(tc.Id);

			ConfigSyncQueue.Instance.Add(tc.Id);

			// The serial-based id is the success result; callers treat any non-empty return as a
			// registered client.
			return tc.Id;
		}

		/// <summary>
		/// Older registration path that writes each attribute with a separate DAOThinClient call
		/// instead of one InsertOrUpdate. It ends with SetCommon and returns the id, or an empty
		/// string on any skip, warning or caught exception.
		/// </summary>
		public static string Register_old(IPAddress host, CMProduct product)
		{
			string id;
			double[] hwInfo = new double[4];

			try
			{
				id = product.Serial;
				// Nested checks replace early returns: an empty id, an excluded platform or a
				// locked id all fall through to the empty-string result at the end.
				if(!id.IsEmpty())
				{
					if(CMPlatform.Instance.IsLinux(product.Model))
					{
						if(!MgrSettings.Instance.ExcludeLinux)
						{
							if(!MgrThinClient.Instance.IsLocked(id))
							{
								ServerLog.LogDebug(Level.L6, "Registering Linux device {0}, {1}, {2} ...", product.Name, id, host);

								AgentConnections.Register(id, host, AgentType.Linux);
								if(!DAOThinClient.Exists(id))
								{
									DAOThinClient.Insert(id, ClientPlatform.Linux, AgentType.Linux);
								}
								else
								{
									DAOThinClient.UpdatePlatform(id, ClientPlatform.Linux, AgentType.Linux);
									// For an existing Linux client the stored hardware info is
									// read first, so RAM values from the new query only replace it
									// when they are greater than zero (indexes 2 and 3 hold RAM
									// capacity and free RAM).
									hwInfo = DAOThinClient.GetHardwareInfo(id);
								}

								//set hardware info
								int[] mem = NxcRemoting.GetMemInfo(host.ToString(), GetConfigPath(id));

								DAOThinClient.UpdateHardwareInfo(id,
									product.GetDOMSize() * 1024,
									0,
									mem[0] > 0 ? mem[0] : hwInfo[2],
									mem[1] > 0 ? mem[1] : hwInfo[3]
									);

		        		DAOThinClient.UpdateLastIP(id, host.ToString());
								DAOThinClient.UpdateGeneralInfo(id, product.Name, product.Model, product.GetVersionString());

								SetCommon(id, product);

								ServerLog.LogMessage("Registered Linux device: {0}, {1}, {2}", product.Name, id, host);
								return id;
							}
						}
					}
					else if(CMPlatform.Instance.IsWinCE(product.Model))
					{
						if(!MgrSettings.Instance.ExcludeWinCE)
						{
							if(!MgrThinClient.Instance.IsLocked(id))
							{
								ServerLog.LogDebug(Level.L6, "Registering WinCE device {0}, {1}, {2} ...", product.Name, id, host);

								AgentConnections.Register(id, host, AgentType.WinCE);
								if(!DAOThinClient.Exists(id))
								{
									DAOThinClient.Insert(id, ClientPlatform.WinCE, AgentType.WinCE);
									DAOThinClient.UpdateHardwareInfo(id, product.GetDOMSize() * 1024, 0, 0, 0);

									DAOThinClient.UpdateLastIP(id, host.ToString());
								}
								else
								{
									// An existing WinCE client keeps its stored hardware info and
									// last IP unless its stored platform differs, in which case
									// platform, hardware and IP are all rewritten.
									if(DAOThinClient.GetPlatform(id) != ClientPlatform.WinCE)
									{
										DAOThinClient.UpdatePlatform(id, ClientPlatform.WinCE, AgentType.WinCE);
										DAOThinClient.UpdateHardwareInfo(id, product.GetDOMSize() * 1024, 0, 0, 0);

										DAOThinClient.UpdateLastIP(id, host.ToString());
									}
								}
								DAOThinClient.UpdateGeneralInfo(id, product.Name, product.Model, product.GetCE5VersionString());

								SetCommon(id, product);

								ServerLog.LogMessage("Registered WinCE device: {0}, {1}, {2}", product.Name, id, host);
								return id;
							}
						}
					}
					else
					{
						ServerLog.LogWarning("({0}) Unknown product '{1}'.", host, product.Model);
					}
				}
				else
				{
					ServerLog.LogWarning("({0}) Received empty ID string.", host);
				}
			}
			catch(Exception ex)
			{
				// Any exception while registering is logged with the host and turned into the
				// empty-string result.
				ServerLog.LogException(ex, true, "({0})", host);
			}
			return "";
		}

		#region private helpers

		/// <summary>
		/// Database and queue steps shared by both platforms in the older registration path:
		/// preferred NIC from the MAC, authorized flag, EWF state set to -1, timestamp, then the
		/// logical client and the config sync queue.
		/// </summary>
		private static void SetCommon(string id, CMProduct product)
		{
			DAOThinClient.UpdatePreferredNIC(id, product.MAC, false);
			DAOThinClient.UpdateAuthorized(id, true);
			DAOThinClient.UpdateEWFState(id, -1);
			DAOThinClient.UpdateTimestamp(id, DateTime.Now.ToFileTime());

			MgrThinClient.Instance.AddLogicalClient(id);
			ConfigSyncQueue.Instance.Add(id);
		}

		#endregion

		#region Local config file management

		/// <summary>
		/// Returns the client's folder under the repository, with a trailing backslash, and creates
		/// it unless told not to. For id "ABC123" the result is "&lt;exe
		/// dir&gt;\repository\ABC123\". An id such as ".." resolves outside the repository, and a
		/// null or empty id resolves to the repository itself; both throw ArgumentException.
		/// </summary>
		public static string GetConfigPath(string id, bool createIfNotExist = true)
		{
			var tcPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			var repositoryPath = Path.GetFullPath(Path.Combine(tcPath, REPOSITORY_SUBPATH) + @"\");
			// GetFullPath collapses any "." or ".." segments in the id before the containment
			// check, so that check sees the real target folder.
			var pathString = Path.GetFullPath(Path.Combine(repositoryPath, id ?? string.Empty) + @"\");
			// The length test rejects a path equal to the repository root itself, which is what a
			// null or empty id yields after the trailing backslash is appended.
			if(!pathString.StartsWith(repositoryPath, StringComparison.OrdinalIgnoreCase) ||
				pathString.Length <= repositoryPath.Length)
			{
				throw new ArgumentException("Client id does not denote a folder inside the repository.", "id");
			}
			// The non-short-circuit & evaluates both operands; the effect is the same as && here,
			// so a folder is created only when it is missing and creation was asked for.
			if(!Directory.Exists(pathString) & createIfNotExist)
			{
				Directory.CreateDirectory(pathString);
			}
			return pathString;
		}

		/// <summary>
		/// Creates a uniquely named scratch folder under the repository for one-off transfers such
		/// as renaming; the caller must delete it.
		/// </summary>
		public static string GetTempConfigPath(bool createIfNotExist = true)
		{
			var tcPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The underscore prefix keeps scratch folders apart from client folders;
			// Path.GetRandomFileName makes each call's name different.
			var pathString = Path.Combine(tcPath, REPOSITORY_SUBPATH, "_" + Path.GetRandomFileName()) + @"\";
			if(!Directory.Exists(pathString) & createIfNotExist)
			{
				Directory.CreateDirectory(pathString);
			}
			return pathString;
		}

		#endregion

		#region Linux client manipulations

		/// <summary>
		/// Returns the config group id for a client, updating the existing ThinClient group or
		/// inserting a new one under the organisation root. Returns -1 when the client is not in
		/// MgrThinClient, or whatever FindThinClient or Insert returned on failure.
		/// </summary>
		private static int InsertCfgEntry(string id, ClientPlatform platform)
		{
			int configId = -1;
			ThinClient tc = null;
			if(null != (tc = MgrThinClient.Instance.Get(id)))
			{
				// FindThinClient is treated as not found for any value of zero or below, so only
				// positive ids take the update branch.
				if(0 < (configId = DAOConfigGroup.FindThinClient(id)))
				{
					DAOConfigGroup.UpdateInfo(configId, ConfigGroupType.ThinClient, tc.Name, id, "Local Machine", "Thin client " + tc.Model, platform);
				}
				else
				{
					// New groups are always placed directly under the organisation root.
					configId = DAOConfigGroup.Insert(DAOConfigGroup.GetRootId(ConfigGroupType.Organisation), ConfigGroupType.ThinClient, tc.Name, id, "Local Machine", "Thin client " + tc.Model, platform);
				}
			}
			return configId;
		}

		/// <summary>
		/// Downloads a Linux client's configuration into its repository folder and rebuilds the
		/// client's registry root from those files. Returns false when the client is unknown,
		/// offline or the download or group creation fails, and throws IdLockedException when the
		/// id is locked.
		/// </summary>
		public static bool GetLinuxConfig(string id)
		{
			bool bRet = true;

			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			// Throwing instead of returning false lets callers tell a busy client apart from a
			// failed one.
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			try
			{
				// The lock is taken inside try so that the finally block releases it on every
				// exit, including the early return when the config entry fails.
				MgrThinClient.Instance.LockId(tc.Id);
				string localDirectory = GetConfigPath(id);

				// bRet carries the download result; only a successful download replaces the stored
				// configuration.
				if(bRet = NxcRemoting.GetLinuxConfig(tc.IP, localDirectory))
				{
					int configId = InsertCfgEntry(tc.Id, ClientPlatform.Linux);
					if(configId <= 0)
					{
						ServerLog.LogWarning("({0}, {1}, {2}) Failed to insert new configuration entry.", tc.Name, tc.Id, tc.LastIP);
						return false;
					}

					// The old root is deleted before importing, so keys dropped on the client do
					// not survive in the stored configuration.
					MgrRegistry.DeleteRoot(configId);
					CMRegIni.SetSerial(configId, tc.Id);
					CMRegIni.ImportSessions(configId, Path.Combine(localDirectory, "sessions.conf"));
					CMRegIni.ImportIni(configId, "appsrv.ini", Path.Combine(localDirectory, "appsrv.ini"));
					CMRegIni.ImportIni(configId, "wfclient.ini", Path.Combine(localDirectory, "wfclient.ini"));
					CMRegIni.ImportIni(configId, "Info.txt", Path.Combine(localDirectory, "Info.txt"));
					CMRegIni.ImportIni(configId, "Sessions.txt", Path.Combine(localDirectory, "Sessions.txt"));

					// The result becomes the wallpaper retrieval result, and the temporary files
					// directory is removed only when that retrieval succeeds.
					if(bRet = NxcRemoting.GetLinuxWallpaper(localDirectory))
					{
						NxcRemoting.DeleteTmpFilesDir(localDirectory);
					}
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		/// <summary>
		/// Writes the stored registry configuration out as files, adds the wallpaper, packs
		/// everything and uploads it to a Linux client, then reboots the client on success.
		/// Preconditions match GetLinuxConfig, and a client with no config group or registry root
		/// returns false before any lock is taken.
		/// </summary>
		public static bool SetLinuxConfig(string id)
		{
			bool bRet = true;
			int configId;
			int root;

			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			// The || short-circuits, so the registry root is opened only when a config group was
			// found.
			if( ((configId = DAOConfigGroup.FindThinClient(tc.Id)) < 0) ||
					((root = MgrRegistry.OpenOrCreateRoot(configId, false)) < 0) )
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			try
			{
				MgrThinClient.Instance.LockId(tc.Id);
				string localDirectory = GetConfigPath(tc.Id);

				// Unpacking first means sections exported below overwrite their files in place
				// while unexported files stay as they are.
				NxcRemoting.ExtractConfigFiles(localDirectory);

				var desktopProps = new CMDesktopProperties(configId);
				ServerLog.LogDebug("({0}, {1}, {2}) Wallpaper : {3}", tc.Name, tc.Id, tc.LastIP, desktopProps.WallPaper);

				// Every subkey of the root is written to a file of the same name; sessions.conf
				// needs its own exporter because it also takes the desktop properties.
				foreach(string section in MgrRegistry.EnumerateSubKeys(root))
				{
					if(section.EqualsIgnoreCase("sessions.conf"))
					{
						CMRegIni.ExportSessions(configId, desktopProps, Path.Combine(localDirectory, section));
					}
					else
					{
						CMRegIni.ExportIni(configId, section, Path.Combine(localDirectory, section), false);
					}
				}

				// When the desktop properties carry a wallpaper to upload, that one is used;
				// otherwise the background image named in sessions.conf is synced, and when that
				// is empty bRet stays true.
				if(desktopProps.ShouldUpload())
				{
					bRet = NxcRemoting.SetLinuxWallpaper(localDirectory, desktopProps.WallPaper);
				}
				else // If wallpapers were not set from desktopprops, track backgroundImage setting from sessions.conf and sync its wallpapers
				{
					var backgroundImage = NxcDesktopProperties.GetWallpaperFromSessions(configId);
					if(!backgroundImage.IsEmpty())
					{
						bRet = NxcRemoting.SetLinuxWallpaper(localDirectory, backgroundImage);
					}
				}

				// Packing runs even if the wallpaper step failed, but the &= below then keeps the
				// upload from counting as success.
				NxcRemoting.PackConfigFiles(localDirectory);

				// &= makes success require both the wallpaper step and the config upload.
				if(bRet &= NxcRemoting.SetLinuxConfig(tc.IP, localDirectory))
				{
					// The lock is released before SystemShutdown, because SystemShutdown throws
					// IdLockedException for a locked id; the finally block then releases it a
					// second time.
					MgrThinClient.Instance.UnlockId(tc.Id);
					SystemShutdown(tc.Id, true);
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		#endregion

		#region WinCE client manipulations

		/// <summary>
		/// Downloads a WinCE client's configuration and imports its registry.reg into a freshly
		/// cleared registry root. The return value reflects only the download, so a missing
		/// registry.reg is logged as an error but still returns true.
		/// </summary>
		public static bool GetWinCEConfig(string id)
		{
			bool bRet = true;

			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			try
			{
				MgrThinClient.Instance.LockId(tc.Id);
				string localDirectory = GetConfigPath(tc.Id);

				if(bRet = NxcRemoting.GetWinCEConfig(tc.IP, localDirectory))
				{
					int configId = InsertCfgEntry(tc.Id, ClientPlatform.WinCE);
					if(configId <= 0)
					{
						ServerLog.LogWarning("({0}, {1}, {2}) Failed to insert new configuration entry.", tc.Name, tc.Id, tc.LastIP);
						return false;
					}

					// The root is cleared before looking for the file, so a missing registry.reg
					// leaves the client with an empty stored configuration.
					MgrRegistry.DeleteRoot(configId);
					FileInfo file = new FileInfo(Path.Combine(localDirectory, "registry.reg"));
					if(file.Exists)
					{
						CMWinCeReg.Instance.ImportRegistry(configId, file.Name, file.FullName);
					}
					else
					{
						ServerLog.LogError("({0}, {1}, {2}) Failed to import client registry file, '{3}'.  File does not exist.",
							tc.Name, tc.LastIP, tc.Id, file.FullName);
					}
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		/// <summary>
		/// Exports the stored registry root to registry.reg in the client folder, uploads the
		/// folder to a WinCE client and reboots it when the upload succeeds.
		/// </summary>
		public static bool SetWinCEConfig(string id)
		{
			bool bRet = true;
			int configId;

			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			if((configId = DAOConfigGroup.FindThinClient(tc.Id)) <= 0)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			try
			{
				MgrThinClient.Instance.LockId(tc.Id);
				string localDirectory = GetConfigPath(tc.Id);

				// The export overwrites registry.reg in the client folder, and the whole folder is
				// then handed to SetWinCEConfig.
				CMWinCeReg.Instance.ExportRegistry(configId, "registry.reg", Path.Combine(localDirectory, "registry.reg"));

				if(bRet = NxcRemoting.SetWinCEConfig(tc.IP, localDirectory))
				{
					// Unlocked early so that SystemShutdown, which rejects locked ids, can issue
					// the reboot.
					MgrThinClient.Instance.UnlockId(tc.Id);
					SystemShutdown(tc.Id, true);
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		#endregion

		#region firmware update client manipulations

		/// <summary>
		/// Drives a CE firmware update by running, in order, the sections of FWUpdate.ini from the
		/// firmware folder over one FTP connection to the client. Each section's command sets a
		/// mode through SITE, sends a file or reboots. The first failing step returns false, and
		/// exceptions are logged and also give false.
		/// </summary>
		private static bool CeFirmwareUpgrade(ThinClient tc, FirmwareInfo firmware)
		{
			FileInfo file = null;
			string readableFileSize = string.Empty;
			FtpResponse response = null;
			try
			{
				// The ini is read before connecting, so a missing or unreadable ini fails through
				// the catch without opening a connection.
				UpdateIniReader updr = UpdateIniReader.ReadFile(Path.Combine(firmware.FullName, "FWUpdate.ini"));
				using(FtpClient client = NxcRemoting.OpenConnection(tc.LastIP))
				{
					// A null or unconnected client skips the loop and reaches the final return
					// false.
					if(client != null &&
						 client.Connected)
					{
						foreach(UpdateIniSection sec in updr.Sections)
						{
							if(sec.Command != null)
							{
								// RetrieveFile sends the section's parameter as a SITE command,
								// and only a ClosingData status counts as success; any other
								// reply, or none, aborts the upgrade.
								if(sec.Command.CommandType == UpdateIniValue.IniCommandType.RetrieveFile)
								{
									if((response = client.SendCommand(FtpCommand.SITE, sec.Param.Value)) != null &&
									response.Code == StatusCode.ClosingData)
									{
										continue;
									}
									else
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to set filemode.{3}", tc.Name, tc.LastIP, tc.Id, response != null ? " (" + response.Message + ")" : string.Empty);
										return false;
									}
								}
								else if(sec.Command.CommandType == UpdateIniValue.IniCommandType.SendFirmware)
								{
									if(sec.Param == null ||
									  sec.Param.Value.IsEmpty())
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send file, filename not specified", tc.Name, tc.LastIP, tc.Id);
										return false;
									}
									if(!(file = new System.IO.FileInfo(System.IO.Path.Combine(firmware.FullName, sec.Param.Value))).Exists)
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send file, '{3}' does not exist.", tc.Name, tc.LastIP, tc.Id, file.FullName);
										return false;
									}

									ServerLog.LogMessage("({0}, {1}, {2}) Sending file '{3}'...", tc.Name, tc.LastIP, tc.Id, file.FullName);
									// Firmware files are sent under a remote name of the form
									// "name(size)", for example "nk.bin(1048576)", while plain
									// SendFile sections keep the bare name.
									readableFileSize = string.Format("{0}({1})", sec.Param.Value, file.Length);

									client.SendFile(file.FullName, readableFileSize, Brimelio.Manager.Toolkit.FTP.TransferType.Binary);
								} // sec.Command.CommandType == UpdateIniValue.IniCommandType.SendFirmware
								else if(sec.Command.CommandType == UpdateIniValue.IniCommandType.SendFile)
								{
									if(sec.Param1 != null &&
										!sec.Param1.Value.IsEmpty())
									{
										// The remote directory is changed only when it differs,
										// compared without case, from the section's Param1
										// prefixed by the local separator character.
										string curDir = client.GetCurrentDirectory();
										if(!curDir.Equals(Path.DirectorySeparatorChar + sec.Param1.Value, StringComparison.OrdinalIgnoreCase))
										{
											client.SetCurrentDirectory(sec.Param1.Value);
										}
									}
									if(sec.Param == null ||
										sec.Param.Value.IsEmpty())
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send file, filename not specified", tc.Name, tc.LastIP, tc.Id);
										return false;
									}

									if(!(file = new System.IO.FileInfo(System.IO.Path.Combine(firmware.FullName, sec.Param.Value))).Exists)
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send file, '{3}' does not exist.", tc.Name, tc.LastIP, tc.Id, file.FullName);
										return false;
									}

									ServerLog.LogMessage("({0}, {1}, {2}) Sending file '{3}'...", tc.Name, tc.LastIP, tc.Id, file.FullName);

									client.SendFile(file.FullName, sec.Param.Value, Brimelio.Manager.Toolkit.FTP.TransferType.Binary);
								} // sec.Command.CommandType == UpdateIniValue.IniCommandType.SendFile
								else if(sec.Command.CommandType == UpdateIniValue.IniCommandType.Reboot)
								{
									// Rebooting closes open items first, and neither reply is
									// checked, because the connection may drop once the reboot
									// starts.
									ServerLog.LogMessage("({0}, {1}, {2}) Rebooting...", tc.Name, tc.Id, tc.LastIP);

									client.SendCommand(FtpCommand.SITE, "closeall");
									client.SendCommand(FtpCommand.SITE, "reboot");
								}
							} // sec.Command != null
						} // looping sections
						// Reached only after every section ran without an early failure.
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				ServerLog.LogException(ex, true, "({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);
			}

			// Reached on a caught exception or when no connected FTP client was available.
			return false;
		}

		/// <summary>
		/// Upgrades a client when the firmware's generation and compatibility check match it: CE5
		/// firmware goes through the FTP script, Nxg firmware through the Linux upgrade call, which
		/// points the client at this server's IP and HTTP port.
		/// </summary>
		public static bool FirmwareUpgrade(string id, FirmwareInfo firmware)
		{
			bool bRet = true;

			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			try
			{
				MgrThinClient.Instance.LockId(tc.Id);

				// The generation is tested first, so compatibility is only checked against the
				// firmware family that could apply.
				if(firmware.Generation == FirmwareGeneration.CE5 && firmware.IsCompatibleWith(tc.Model, tc.Version))
				{
					if(bRet = CeFirmwareUpgrade(tc, firmware))
					{
						// After an upgrade the recorded connection is removed, so the agent has to
						// register again before it can be reached.
						AgentConnections.Remove(tc.Id); // invalidate this item after upgrading
					}
				}
				else if(firmware.Generation == FirmwareGeneration.Nxg && firmware.IsCompatibleWith(tc.Model, tc.Version))
				{
					if((bRet = NxcRemoting.LinuxUpgrade(tc.LastIP, tc.Model, MgrSettings.Instance.IpAddress.ToString(), MgrSettings.Instance.NxcHTTPPort)))
					{
						AgentConnections.Remove(tc.Id); // invalidate this item after upgrading
					}
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		#endregion

		#region NxClient management command processing

		/// <summary>
		/// Sends a shutdown or reboot to an alive, unlocked client and removes its recorded
		/// connection when the command succeeds. It does not take the id lock itself, which is why
		/// callers holding the lock release it before calling here.
		/// </summary>
		public static bool SystemShutdown(string id, bool reboot)
		{
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			bool bRet = NxcRemoting.SystemShutdown(tc.IP, reboot);
			if(bRet)
			{
				// Invalidate/remove agent once shutting down
				AgentConnections.Remove(tc.Id);
			}

			return bRet;
		}

		/// <summary>
		/// Issues a reboot and reports true whatever the reboot returned; an IdLockedException from
		/// SystemShutdown still propagates.
		/// </summary>
		public static bool SetForRecovery(string id)
		{
			SystemShutdown(id, true);

			return true;
		}

		/// <summary>
		/// Resets an alive, unlocked client to factory state. On success it deletes the client's
		/// configured record, waits for the device to go offline and removes its connection, all
		/// while holding the id lock.
		/// </summary>
		public static bool Factory(string id)
		{
			bool bRet = true;
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}
			
			try
			{
				MgrThinClient.Instance.LockId(tc.Id);
				if(bRet = NxcRemoting.Factory(tc.IP))
				{
					MgrThinClient.Instance.DeleteConfiguredClient(tc);

					// Waiting here keeps the id locked until the device has actually dropped off,
					// so it cannot be worked on while it is still resetting.
					MgrDiscovery.WaitForOffline(tc.LastIP);

					AgentConnections.Remove(tc.Id);
				}
			}
			finally
			{
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		/// <summary>
		/// Shadowing start and stop run the usual registration, lock and online checks but take no
		/// lock, since they only forward one call with the WinCE flag.
		/// </summary>
		public static bool StartShadowing(string id, bool bWinCe)
		{
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			return NxcRemoting.StartShadowing(tc.IP, bWinCe);
		}

		public static bool StopShadowing(string id, bool bWinCe)
		{
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			return NxcRemoting.StopShadowing(tc.IP, bWinCe);
		}

		#endregion

		#region Naming

		/// <summary>
		/// Renames a client by pulling its config into a scratch folder, rewriting the name line,
		/// pushing it back, freezing the client and storing the new name, then rebooting when
		/// asked. Linux uses sessions.conf and WinCE uses registry.reg. Returns false when nothing
		/// needs changing, and otherwise returns the upload result; exceptions also give false.
		/// </summary>
		public static bool SetComputerName(ThinClient tc, string newName, bool reboot)
		{
			bool bRet = false;
			int idx = -1;

			if(null == tc)
			{
				ServerLog.LogWarning("Specified thin client is null.");
				return false;
			}
			// An empty name or one equal to the current name, ignoring case, is rejected before
			// the lock and online checks, so it never throws for a locked id.
			if(newName.IsEmpty() ||
				newName.EqualsIgnoreCase(tc.Name))
			{
				ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}
			if(MgrThinClient.Instance.IsLocked(tc.Id))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
				throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
			}
			if(!tc.Alive)
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			ServerLog.LogDebug("({1}, {2}) Renaming '{0}' to '{3}'...", tc.Name, tc.Id, tc.LastIP, newName);

			try
			{
				MgrThinClient.Instance.LockId(tc.Id);

				// A scratch folder is used instead of the client's repository folder, so the
				// rename does not disturb stored configuration files.
				DirectoryInfo temp = new DirectoryInfo(GetTempConfigPath(true));

				#region Linux rename snippet

				// Agent types other than Linux and WinCE fall through both branches and return
				// false after the scratch folder is deleted.
				if(tc.AgentType == AgentType.Linux)
				{
					if(NxcRemoting.RetrieveConfigFile(tc.IP, temp.FullName, "sessions.conf"))
					{
						//read sessions.conf

						string sessionConf = Path.Combine(temp.FullName, "sessions.conf");
						if(File.Exists(sessionConf))
						{
							// The file is read and written as ASCII, so characters outside ASCII
							// in the new name do not survive the round trip.
							var lines = new List<string>(File.ReadAllLines(sessionConf, Encoding.ASCII));

							if(lines.Count > 0)
							{
								// The scan starts after the section header. Reaching the next
								// header or the end of the file first inserts a new entry right
								// below the header, and finding a HOSTNAME line replaces it.
								if((idx = lines.FindIndex(x=> x.Equals("[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network]", StringComparison.OrdinalIgnoreCase))) != -1)
								{
									// The bound i <= lines.Count lets one extra pass reach i ==
									// Count, which triggers the insert when the section is the
									// last one in the file.
									for(int i = idx + 1; (idx >= 0 && i <= lines.Count); i++)
									{
										if(i == lines.Count || (lines[i].StartsWith("[") && lines[i].EndsWith("]")))
										{
											lines.Insert(idx + 1, "HOSTNAME=1" + newName);
											break;
										}
										else if(lines[i].StartsWith("HOSTNAME=", StringComparison.OrdinalIgnoreCase))
										{
											lines[i] = "HOSTNAME=1" + newName;
											break;
										}
									}
									// The file is rewritten even if the loop found neither a
									// header nor HOSTNAME; the section header guarantees the loop
									// ends in one of them.
									File.WriteAllLines(sessionConf, lines.ToArray(), Encoding.ASCII);

									if( (bRet = NxcRemoting.SendConfigFile(tc.IP, temp.FullName, "sessions.conf")) )
									{
										// freeze the client so it dose not overwrite the settings we just set
										NxcRemoting.Freeze(tc.IP);
										// update the db with the new name
										DAOThinClient.UpdateName(tc.Id, newName);
										if(reboot)
										{
											// Released before the reboot because SystemShutdown
											// throws for locked ids; the finally block unlocks
											// again.
											MgrThinClient.Instance.UnlockId(tc.Id);
											SystemShutdown(tc.Id, true);
										}
									}
									else
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration files to client.", tc.Name, tc.Id, tc.LastIP);
									}
								}
								else
								{
									ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}' because the retrieved configuration may be corrupt.", tc.Name, tc.Id, tc.LastIP);
								}
							}
							else
							{
								ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}'because the retrieved configuration may be corrupt.", tc.Name, tc.Id, tc.LastIP);
							}
						}
						else
						{
							ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}' because configuration does not exist.", tc.Name, tc.Id, tc.LastIP);
						}
					}
					else
					{
						ServerLog.LogWarning("({0}, {1}, {2}) Unable to obtain configuration files from client.", tc.Name, tc.Id, tc.LastIP);
					}
				}

				#endregion

				#region WinCE rename snippet

				else if(tc.AgentType == AgentType.WinCE)
				{
				   // Uses the raw download call rather than this class's GetWinCEConfig, so the
				   // stored registry root is not touched by a rename.
				   if(NxcRemoting.GetWinCEConfig(tc.IP, temp.FullName))
					{
						//read registry.reg

						string registry = Path.Combine(temp.FullName, "registry.reg");
						if(File.Exists(registry))
						{
							var lines = new List<string>(File.ReadAllLines(registry, Encoding.ASCII));

							if(lines.Count > 0)
							{
								if((idx = lines.FindIndex(x => x.Equals("[HKEY_LOCAL_MACHINE\\Ident]", StringComparison.OrdinalIgnoreCase))) != -1)
								{
									// Example: lines "[HKEY_LOCAL_MACHINE\Ident]",
									// "\"Desc\"=\"x\"", "[Other]" give idx 0; i=1 matches nothing,
									// i=2 is a header, so the name line is inserted at index 1
									// under the Ident header.
									for(int i = idx + 1; (idx >= 0 && i <= lines.Count); i++)
									{
										if(i == lines.Count || (lines[i].StartsWith("[") && lines[i].EndsWith("]")))
										{
											// Registry .reg syntax needs both the value name and
											// the string value quoted, for example "Name"="NEWPC".
											lines.Insert(idx + 1, "\"Name\"=\"" + newName + "\"");
											break;
										}
										else if(lines[i].StartsWith("\"Name\"=", StringComparison.OrdinalIgnoreCase))
										{
											lines[i] = "\"Name\"=\"" + newName + "\"";
											break;
										}
									}
									File.WriteAllLines(registry, lines.ToArray(), Encoding.ASCII);

									if( (bRet = NxcRemoting.SetWinCEConfig(tc.IP, temp.FullName)) )
									{
										// freeze the client so it dose not overwrite the settings we just set
										NxcRemoting.Freeze(tc.IP);
										// update the db with the new name
										DAOThinClient.UpdateName(tc.Id, newName);
										if(reboot)
										{
											MgrThinClient.Instance.UnlockId(tc.Id);
											SystemShutdown(tc.Id, true);
										}
									}
									else
									{
										ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration files to client.", tc.Name, tc.Id, tc.LastIP);
									}
								}
								else
								{
									ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}' because the retrieved configuration may be corrupt.", tc.Name, tc.Id, tc.LastIP);
								}
							}
							else
							{
								ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}' because the retrieved configuration may be corrupt.", tc.Name, tc.Id, tc.LastIP);
							}
						}
						else
						{
							ServerLog.LogWarning("({1}, {2}) Unable to rename client '{0}' because configuration does not exist.", tc.Name, tc.Id, tc.LastIP);
						}
					}
					else
					{
						ServerLog.LogWarning("({0}, {1}, {2}) Unable to obtain configuration files from client.", tc.Name, tc.Id, tc.LastIP);
					}
				}

				#endregion

				//delete temporary directory
				NxcRemoting.RecursiveDeleteDirectory(temp);
			}
			catch(Exception ex)
			{
				ServerLog.LogException(ex, true, "({1}, {2}) Error occurred while renaming client '{0}'.", tc.Name, tc.Id, tc.LastIP);
				// Any exception, including one from SystemShutdown after a successful upload,
				// turns the result into false even if the name was already stored.
				bRet = false;
			}
			finally
			{
				// The finally block releases the lock on every path, including after the early
				// unlock before rebooting.
				MgrThinClient.Instance.UnlockId(tc.Id);
			}

			return bRet;
		}

		/// <summary>
		/// Looks up the client by id and renames it, always with a reboot.
		/// </summary>
		public static bool SetComputerName(string id, string newName)
		{
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}

			return SetComputerName(tc, newName, true);
		}

		/// <summary>
		/// Renames a client to the name configured for its MAC address, with a reboot. Returns
		/// false when no setting exists, its name is empty or it already matches the current name.
		/// </summary>
		public static bool ProcessAutoNaming(string id)
		{
			ThinClient tc = MgrThinClient.Instance.Get(id);
			if(tc == null)
			{
				ServerLog.LogWarning("({0}) Client may not be registered.", id);
				return false;
			}

			// Auto-naming settings are keyed by the client's MAC address, not by its id.
			AutoNamingSettings setting = DAOAutoNamingSettings.Get(tc.MAC);
			if(setting == null ||
				setting.NewName.IsEmpty() ||
				setting.NewName.EqualsIgnoreCase(tc.Name))
			{
				ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed.", tc.Name, tc.Id, tc.LastIP);
				return false;
			}

			return SetComputerName(tc, setting.NewName, true);
		}

		#endregion

		#endregion
	}

	#endregion
}
