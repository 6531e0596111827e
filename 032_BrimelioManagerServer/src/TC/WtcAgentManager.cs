/*
 * Drives the life cycle of WinCE thin-client devices over HTTP: it reads a device's product info,
 * registers it in the database, copies its registry configuration to and from the server, and can
 * rename, reboot, factory-reset and upgrade it. Most public operations look the client up in
 * MgrThinClient, throw IdLockedException if its ID is locked and return false if it is offline.
 * They then take the ID lock inside a try block and release it in finally. The private underscore
 * helpers each call one WtcAdmin endpoint through HttpAgent, count a reply beginning with
 * "SUCCESS" (any case) as success, and turn exceptions into false. Configuration moves as a
 * registry file between the device's remote registry folder and a per-client repository folder
 * next to the executing assembly.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Collections.Generic;

using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Http;

namespace Brimelio.Manager.Server.TC
{
  public class WtcAgentManager
  {
    /// <summary>
    /// Remote folder for registry files; the upload and download helpers add a "/" before the file
    /// name only when this path lacks one.
    /// </summary>
    private const String REMOTE_REG_PATH = "/Registry/";
    /// <summary>
    /// Name of the file the device exports, which GetConfig downloads and imports. SetConfig also
    /// passes it as the registry name to ExportRegistry.
    /// </summary>
    private const String REGISTRY_FILE = "registry.reg";
    /// <summary>
    /// Local file that SetConfig exports into and uploads; the device is then told to import it
    /// under this same name.
    /// </summary>
    private const String REG_EXPORT_FILE = "upload.reg";

    /// <summary>
    /// Read once when the type is initialized, so later changes to DiscoveryTimeout do not reach
    /// GetInfo. HttpWebRequest.Timeout takes milliseconds.
    /// </summary>
    private static int _timeout = MgrSettings.Instance.DiscoveryTimeout;

    #region Client network operations
    //---------------------------------------------------------------------------
    //	IsAlive
    //
    public static Boolean IsAlive(String host, int timeout)
    {
      return HttpAgent.IsAlive(host, timeout);
    }
    //---------------------------------------------------------------------------
    //	IsAlive
    //
    public static Boolean IsAlive(String host)
    {
      // Reads the configured timeout on every call, unlike GetInfo, which uses the cached
      // _timeout.
      return WtcAgentManager.IsAlive(host, MgrSettings.Instance.DiscoveryTimeout);
    }
    //---------------------------------------------------------------------------
    //	GetInfo
    //
    public static WtcProduct GetInfo(String host)
    {
      HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(String.Format("http://{0}/WtcAdmin/Info", host));
      // A null proxy makes the request go straight to the device instead of through the system
      // proxy.
      if (MgrSettings.Instance.BypassProxy)
        webRequest.Proxy = null;

      try
      {
        webRequest.Timeout = _timeout;
        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
        {
          if (response != null)
          {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
              return WtcProduct.Parse(reader.ReadToEnd());
            } 
          }
        }
      }
      catch { }

      return null;
    }
    //---------------------------------------------------------------------------
    //	GetConfigPath
    //
    public static String GetConfigPath(String id)
    {
      // Builds "<assembly folder>\repository\<id>\" with a trailing backslash; an assembly in
      // C:\Mgr and id "ABC" give "C:\Mgr\repository\ABC\". The folder is created on demand so
      // callers can write into it at once, and any existing files are left in place.
      String cfgRoot = String.Format("{0}\\repository\\{1}\\",
        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), id);
      if (!Directory.Exists(cfgRoot))
      {
        Directory.CreateDirectory(cfgRoot);
      }
      return cfgRoot;
    }
    //---------------------------------------------------------------------------
    //	GetTempConfigPath
    //
    public static String GetTempConfigPath()
    {
      // Same layout but with a name from Path.GetRandomFileName, so each call yields a new scratch
      // folder; nothing in this class removes it.
      String cfgRoot = String.Format("{0}\\repository\\{1}\\",
        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.GetRandomFileName());
      if (!Directory.Exists(cfgRoot))
      {
        Directory.CreateDirectory(cfgRoot);
      }
      return cfgRoot;
    }
    //---------------------------------------------------------------------------
    //	InsertCfgEntry
    //
    private static int InsertCfgEntry(String id, ClientPlatform platform)
    {
      // Returns the config group id for the client, refreshing an existing group's info or
      // inserting a new group under the root of the Location tree. It returns -1 when
      // MgrThinClient does not know the id, and GetConfig treats any value of 0 or less as
      // failure.
      ThinClient tc = MgrThinClient.Instance.Get(id);
      if (tc != null)
      {
        int gid = DAOConfigGroup.FindThinClient(id);
        if (gid > 0)
        {
          DAOConfigGroup.UpdateInfo(gid, ConfigGroupType.ThinClient, tc.Name, id, 
            "Local Machine", "Thin client " + tc.Model, platform);
        }
        else
        {
          gid = DAOConfigGroup.Insert(DAOConfigGroup.GetRootId(ConfigGroupType.Location), ConfigGroupType.ThinClient,
            tc.Name, id, "Local Machine", "Thin client " + tc.Model, platform);
        }
        return gid;
      }
      return -1;
    }
    //---------------------------------------------------------------------------
    //	_SetHostname
    //
    private static Boolean _SetHostname(String host, String newHostname)
    {
      try
      {
        String response;
        // Sends the new name as the parameter "name=<newHostname>".
        if (HttpAgent.GetWebResponseString(false, host, "WtcAdmin/SetHostname", out response, "name=" + newHostname))
        {
          // A failed request, any reply not starting with SUCCESS, or an exception all give false.
          return response.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
        }
      }
      catch { }
      return false;
    }
    //---------------------------------------------------------------------------
    //	_Shutdown
    //
    private static Boolean _Shutdown(String host, Boolean reboot)
    {
      try
      {
        String response;
        // One helper serves both actions, with the flag choosing the Reboot or Shutdown endpoint.
        if (HttpAgent.GetWebResponseString(false, host, "WtcAdmin/" + (reboot ? "Reboot" : "Shutdown"), out response))
        {
          return response.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
        }
      }
      catch { }
      return false;
    }
    //---------------------------------------------------------------------------
    //	_Factory
    //
    private static Boolean _Factory(String host)
    {
      try
      {
        String response;
        if (HttpAgent.GetWebResponseString(false, host, "WtcAdmin/Factory", out response))
        {
          return response.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
        }
      }
      catch { }
      return false;
    }
    //---------------------------------------------------------------------------
    //	_RemoteRegistryExport
    //
    private static Boolean _RemoteRegistryExport(String host)
    {
      try
      {
        String response;
        // Asks the device to write its registry to a file; GetConfig downloads that file only
        // after this returns true.
        if (HttpAgent.GetWebResponseString(false, host, "WtcAdmin/ExportReg", out response))
        {
          return response.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
        }
      }
      catch { }
      return false;
    }
    //---------------------------------------------------------------------------
    //	_DownloadRegistry
    //
    private static Boolean _DownloadRegistry(String host, String cfgRoot, String remotePath, String filename)
    {
      // Joins the path and the file name, so "/Registry/" plus "registry.reg" gives
      // "/Registry/registry.reg", and "/Registry" would get a "/" inserted.
      String remoteFile = remotePath + (remotePath.EndsWith("/") ? "" : "/") + filename;
      String localFile = Path.Combine(cfgRoot, filename);

      return HttpAgent.DownloadFile(host, remoteFile, localFile, false, true);
    }
    //---------------------------------------------------------------------------
    //	_RemoteRegistryImport
    //
    private static Boolean _RemoteRegistryImport(String host, String regFilename)
    {
      try
      {
        String response;
        // SetConfig calls this after _UploadRegistry succeeds, passing the same file name it
        // uploaded.
        if (HttpAgent.GetWebResponseString(false, host, "WtcAdmin/ImportReg", out response, "file=" + regFilename))
        {
          return response.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
        }
      }
      catch { }
      return false;
    }
    //---------------------------------------------------------------------------
    //	_UploadRegistry
    //
    private static Boolean _UploadRegistry(String host, String cfgRoot, String remotePath, String filename)
    {
      String localFile = Path.Combine(cfgRoot, filename);
      String remoteFile = remotePath + (remotePath.EndsWith("/") ? "" : "/") + filename;

      return HttpAgent.UploadFile(host, remoteFile, localFile, false);
    }
    //---------------------------------------------------------------------------
    //	_Upgrade
    //
    private static Boolean _Upgrade(String host, String server, int port, String path)
    {
      Boolean success = false;

      // Tells the device to fetch firmware from server:port/path, then reads the reply line by
      // line and logs each line.
      HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(String.Format(
		  "http://{0}/WtcAdmin/FwUpdate?host={1}&port={2}&path={3}", host, server, port, path));
			if (MgrSettings.Instance.BypassProxy)
        webRequest.Proxy = null;

      List<String> warnings = new List<String>();

      ServerLog.LogDebug("({0}) {1}", host, webRequest);
      try
      {
        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
        {
          if (response != null)
          {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
              while (!reader.EndOfStream)
              {
                String line = reader.ReadLine();
                ServerLog.LogMessage("({0}) {1}", host, line);
                // Only the last line decides the result, because each line overwrites success; an
                // empty body leaves it false.
                success = line.StartsWith("SUCCESS", StringComparison.OrdinalIgnoreCase);
                
              } 
            }

            // Once the reply is fully read, waits for the device to drop off the network, passing
            // DiscoveryTimeout divided by 1000 (a setting of 5000 passes 5).
            MgrDiscovery.WaitForOffline(host, MgrSettings.Instance.DiscoveryTimeout/1000);
          }
        }
      }
      catch(Exception te)
      {
        // The exception is logged and then rethrown, so FirmwareUpgrade's caller receives it; that
        // method's finally block still releases the lock.
        ServerLog.LogException(te, false);
        throw te;
      }

      if (warnings.Count > 0)
      {
        ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
        foreach (String msg in warnings)
        {
          ServerLog.LogWarning("({0}) {1}", msg);
        }
      }

      return success;
    }
    #endregion

    #region Client operations
    //---------------------------------------------------------------------------
    //	Register
    //
    public static String Register(IPAddress host)
    {
      return Register(host, false);
    }
    //---------------------------------------------------------------------------
    //	Register
    //
    public static String Register(IPAddress host, Boolean refresh)
    {
      // Returns "" when WinCE devices are excluded, the info query fails, the database is
      // disconnected or a database step throws. Otherwise it returns the device's ID, even when
      // the ID was locked or empty and nothing was written, so the return value alone does not
      // show that registration happened.
      WtcProduct clientInfo = null;
      ThinClient itc = null;

      if (MgrSettings.Instance.ExcludeWinCE)
        return "";

      if ((clientInfo = WtcAgentManager.GetInfo(host.ToString())) == null)
      {
        ServerLog.LogError("({0}) Unable to register client. Invalid product info received.", host);
        return "";
      }

      // The database check runs after the network query, so an offline device is reported as
      // invalid product info.
      if (!DBConnection.Instance.Connected)
      {
        ServerLog.LogError("({0}) Unable to register client. Database connection not established.", host);
        return "";
      }

      try
      {
        if (!clientInfo.ID.IsEmpty())
        {
			  // The SSH connection is recorded before the lock check, so it stays in place even
			  // when the lock blocks the database update.
			  AgentConnections.Register(clientInfo.ID, host, AgentType.SSH, true);

			  if (MgrThinClient.Instance.IsLocked(clientInfo.ID))
          {
            ServerLog.LogWarning(
              "({0}, {1}, {2}) Unable to register WinCE device, the ID has been locked by another task.",
              clientInfo.Name, host, clientInfo.ID);
          }
          else
          {
            ServerLog.LogDebug(Level.High, "Registering WinCE device {0}, {1}, {2} ...", 
              clientInfo.Name, clientInfo.ID, host);

				  if ((itc = DAOThinClient.Get(clientInfo.ID)) != null)
				  {
					  // An existing row is deleted and inserted again when its platform, agent
					  // type or firmware version differ; otherwise only the platform fields are
					  // reset. In both cases a row exists before the updates below run.
					  if (itc.Platform != ClientPlatform.XpeArm || itc.AgentType != AgentType.SSH || itc.VersionString != clientInfo.FirmwareVersion)
					  {
						  DAOThinClient.Delete(clientInfo.ID);
						  DAOThinClient.Insert(clientInfo.ID, ClientPlatform.XpeArm, AgentType.SSH);
					  }
					  else
					  {
						  DAOThinClient.UpdatePlatform(clientInfo.ID, ClientPlatform.XpeArm, AgentType.SSH);
					  }
				  }
				  else
				  {
					  DAOThinClient.Insert(clientInfo.ID, ClientPlatform.XpeArm, AgentType.SSH);
				  }

				  // Writes hardware, last IP, the MAC upper-cased, name, model and firmware. It
				  // then marks the client authorized, sets the EWF state to -1 and stamps the time
				  // as a Windows file time.
				  DAOThinClient.UpdateHardwareInfo(clientInfo.ID, clientInfo.HDCapacity, 0, clientInfo.RAMCapacity, clientInfo.RAMFree);
				  DAOThinClient.UpdateLastIP(clientInfo.ID, host.ToString());
				  DAOThinClient.UpdatePreferredNIC(clientInfo.ID, clientInfo.MAC.ToUpper(), false);
				  DAOThinClient.UpdateGeneralInfo(clientInfo.ID, clientInfo.Name, clientInfo.Model, clientInfo.FirmwareVersion);
				  DAOThinClient.UpdateAuthorized(clientInfo.ID, true);
				  DAOThinClient.UpdateEWFState(clientInfo.ID, -1);
				  DAOThinClient.UpdateTimestamp(clientInfo.ID, DateTime.Now.ToFileTime());
				  // Makes the client known in memory and queues it for configuration sync.
				  MgrThinClient.Instance.AddLogicalClient(clientInfo.ID);
				  ConfigSyncQueue.Instance.Add(clientInfo.ID);

				  ServerLog.LogMessage("Registered WinCE device: {0}, {1}, {2}", 
							clientInfo.Name, clientInfo.ID, host);

          }
        }
        else
        {
          ServerLog.LogWarning("({0}) Received empty ID string.", host);
        }
      }
      catch 
      { 
        return "";
      }

      return clientInfo.ID;
    }
    //---------------------------------------------------------------------------
    //	GetConfig
    //
    public static Boolean GetConfig(String id)
    {
      // Copies the device's registry into its config group. It returns false for an unknown,
      // offline or failed client and throws IdLockedException when another task holds the ID.
      Boolean success = true;
      ThinClient itc = MgrThinClient.Instance.Get(id);
      if (itc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      if (MgrThinClient.Instance.IsLocked(itc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", 
          itc.Name, itc.Id, itc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = itc.Id };
      }

      if (!itc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      try
      {
        // The lock is taken inside try so that finally releases it on every path, including the
        // early return when no group can be made.
        MgrThinClient.Instance.LockId(itc.Id);

        Int32 gid = InsertCfgEntry(itc.Id, ClientPlatform.XpeArm);
        if (gid <= 0)
        {
          ServerLog.LogWarning("({0}, {1}, {2}) Failed to insert new configuration entry.",
            itc.Name, itc.Id, itc.LastIP);
          return false;
        }
        // The group's old registry tree is deleted before the download, so if the export or
        // download fails the group is left with no registry data.
        MgrRegistry.DeleteRoot(gid);

        String cfgRoot = GetConfigPath(id);

        // Each step runs only after the previous one succeeds, so success holds the result of the
        // last step attempted.
        if (success = _RemoteRegistryExport(itc.LastIP))
        {
          if (success = _DownloadRegistry(itc.LastIP, cfgRoot, REMOTE_REG_PATH, REGISTRY_FILE))
          {
            success = WtcRegistry.Instance.ImportRegistry(gid, REGISTRY_FILE, Path.Combine(cfgRoot, REGISTRY_FILE));
          }
        }
      }
      finally
      {
        MgrThinClient.Instance.UnlockId(itc.Id);
      }

        return success;
    }
    //---------------------------------------------------------------------------
    //	SetConfig
    //
    public static Boolean SetConfig(String id)
    {
      Boolean success = true;
      ThinClient itc = MgrThinClient.Instance.Get(id);
      if (itc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      if (MgrThinClient.Instance.IsLocked(itc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.",
          itc.Name, itc.Id, itc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = itc.Id };
      }

      if (!itc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      int gid, rkid;

      // Unlike GetConfig, this needs an existing config group and registry root. The root id is
      // used only as this check.
      if ((0 >= (gid = DAOConfigGroup.FindThinClient(itc.Id))) ||
          (0 >= (rkid = MgrRegistry.OpenOrCreateRoot(gid))))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      try
      {

        MgrThinClient.Instance.LockId(itc.Id);
        String cfgRoot = WtcAgentManager.GetConfigPath(itc.Id);
        // Exports the group's registry from the database into upload.reg in the client's
        // repository folder.
        if (success = WtcRegistry.Instance.ExportRegistry(gid, REGISTRY_FILE, Path.Combine(cfgRoot, REG_EXPORT_FILE)))
        {
          if (success = _UploadRegistry(itc.LastIP, cfgRoot, REMOTE_REG_PATH, REG_EXPORT_FILE))
          {
            // Fixed three-second pauses separate the upload, the import and the reboot;
            // Thread.Sleep blocks the calling thread.
            System.Threading.Thread.Sleep(3000);
            if (success = _RemoteRegistryImport(itc.LastIP, REG_EXPORT_FILE))
            {
              System.Threading.Thread.Sleep(3000);
              // The ID must be unlocked here because SystemShutdown throws IdLockedException on a
              // locked ID. The reboot's result is not stored in success.
              MgrThinClient.Instance.UnlockId(itc.Id);
              WtcAgentManager.SystemShutdown(itc.Id, true);
            }
          }
        }
      }
      finally
      {
        MgrThinClient.Instance.UnlockId(itc.Id);
      }

      return success;
    }
    //---------------------------------------------------------------------------
    //	SystemShutdown
    //
    public static Boolean SystemShutdown(String id, Boolean reboot)
    {
      ThinClient itc = MgrThinClient.Instance.Get(id);
      if (itc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      if (MgrThinClient.Instance.IsLocked(itc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.",
          itc.Name, itc.Id, itc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = itc.Id };
      }

      if (!itc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      // SystemShutdown takes no lock itself. On success the agent connection is dropped because
      // the device is going down.
      Boolean success = _Shutdown(itc.LastIP, reboot);
        
      if (success)
      {
			  AgentConnections.Remove(itc.Id);
      }

      return success;
    }
    //---------------------------------------------------------------------------
    //	Factory
    //
    public static Boolean Factory(String id)
    {
      Boolean success = true;
      ThinClient itc = MgrThinClient.Instance.Get(id);
      if (itc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      if (MgrThinClient.Instance.IsLocked(itc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.",
          itc.Name, itc.Id, itc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = itc.Id };
      }

      if (!itc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      try
      {
        MgrThinClient.Instance.LockId(itc.Id);

        // After the device confirms the reset, the client's configuration is deleted, the method
        // waits for the device to go offline with a wait of 0, and the connection is removed.
        if (success = _Factory(itc.LastIP))
        {
					MgrThinClient.Instance.DeleteConfiguredClient(itc);
					MgrDiscovery.WaitForOffline(itc.LastIP, 0);
					AgentConnections.Remove(itc.Id);
				}
      }
      finally
      {
        MgrThinClient.Instance.UnlockId(itc.Id);
      }

      return success;
    }
    //---------------------------------------------------------------------------
    //	FirmwareUpgrade
    //
    public static Boolean FirmwareUpgrade(String id, FirmwareInfo firmware)
    {
      Boolean success = true;

      MgrSettings config = MgrSettings.Instance;
      // Reloads settings so that the server IP and HTTP port sent to the device are current.
      config.Load();

      ThinClient itc = MgrThinClient.Instance.Get(id);
      if (itc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      if (MgrThinClient.Instance.IsLocked(itc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.",
          itc.Name, itc.Id, itc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = itc.Id };
      }

      if (!itc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          itc.Name, itc.Id, itc.LastIP);
        return false;
      }

      try
      {
        MgrThinClient.Instance.LockId(itc.Id);
        // The device is told to download firmware.Name from this server's IP and NxcHTTPPort.
        if (success = _Upgrade(itc.LastIP, config.IpAddress.ToString(), config.NxcHTTPPort, firmware.Name))
        {
          ServerLog.LogMessage("({0}, {1}, {2}) Firmware update completed successfully.",
            itc.Name, itc.Id, itc.LastIP);
        }
        else
        {
          ServerLog.LogWarning("({0}, {1}, {2}) Firmware update failed.",
            itc.Name, itc.Id, itc.LastIP);
        }
				// The connection is removed after an attempt that returns, whether or not it
				// succeeded. If _Upgrade throws, this step is skipped.
				AgentConnections.Remove(itc.Id);
			}
      finally
      {
        MgrThinClient.Instance.UnlockId(itc.Id);
      }

      return success;
    }
		#endregion

		/// <summary>
		/// Returns false for a null client, an empty or unchanged name (compared ignoring case), an
		/// offline client, or a failed or throwing request. Without reboot it returns true after a
		/// rename; with reboot it returns SystemShutdown's result.
		/// </summary>
		public static Boolean SetComputerName(ThinClient tc, String newName, Boolean reboot)
    {
			if (null == tc)
			{
				ServerLog.LogWarning("Specified thin client is null.");
				return false;
			}

			if (newName.IsEmpty() || newName.EqualsIgnoreCase(tc.Name))
			{
				ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed.", 
          tc.Name, tc.Id, tc.LastIP);
				return false;
			}

      if (MgrThinClient.Instance.IsLocked(tc.Id))
      {
        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.",
          tc.Name, tc.Id, tc.LastIP);
        throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
      }

      if (!tc.Alive)
      {
        ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.",
          tc.Name, tc.Id, tc.LastIP);
        return false;
      }

			// The placeholders are out of order on purpose, producing "(id, ip) Renaming 'old' to
			// 'new'...".
			ServerLog.LogDebug("({1}, {2}) Renaming '{0}' to '{3}'...", tc.Name, tc.Id, tc.LastIP, newName);

      try
      {
        MgrThinClient.Instance.LockId(tc.Id);
        if (_SetHostname(tc.LastIP, newName))
        {
          // The database name is changed only after the device replies SUCCESS.
          DAOThinClient.UpdateName(tc.Id, newName);
          if (reboot)
          {
            // Unlocks first because SystemShutdown throws when the ID is locked; finally calls
            // UnlockId again afterwards.
            MgrThinClient.Instance.UnlockId(tc.Id);
            return WtcAgentManager.SystemShutdown(tc.Id, true);
          }
          return true;
        }
      }
      catch (Exception te)
      {
        // Exceptions are logged and end in false, whereas GetConfig, SetConfig and FirmwareUpgrade
        // let them propagate.
        ServerLog.LogException(te, true, "({0}, {1}, {2}) Error occurred while renaming client.",
          tc.Name, tc.Id, tc.LastIP);
      }
      finally
      {
        MgrThinClient.Instance.UnlockId(tc.Id);
      }

			return false;
		}

    public static Boolean SetComputerName(String id, String newName)
    {
      ThinClient tc = MgrThinClient.Instance.Get(id);
      if (tc == null)
      {
        ServerLog.LogWarning("({0}) Client may not be registered.", id);
        return false;
      }

      // This overload always asks for a reboot after a successful rename.
      return SetComputerName(tc, newName, true);
    }
  }
}
