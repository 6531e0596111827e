/*
 * Checks a remote host for an installed client through an agent connection, records the client's
 * location and version in a central configuration registry, and moves connection files and client
 * policy settings between configuration groups and the remote machine. HasViewClient fills the
 * shared fields clientInstallPath and clientVersion, and ClientExePath, ConfigFileFolder,
 * SendConnectionConfig and RegisterClient read them, so it must run first for the same host.
 * PushConfig, called on logon, deletes previously pushed files, walks the group tree upward to
 * write policies and gather connections, then builds each connection's config file and shortcuts
 * in a temp folder and sends them. PullConfig copies them back into the user's group. Settings
 * classes are mapped to registry values by reflection over properties tagged with
 * RegistryValueInfoAttribute, recursing into nested IHorizonSettings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.HorizonViewPlugin.Properties;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.XtcServer;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Server
{
  /// <summary>
  /// The instance keeps per-host state in clientInstallPath and clientVersion, describing whichever
  /// host HasViewClient checked last; the Process* methods are the lifecycle entry points, and only
  /// ProcessLogon does work.
  /// </summary>
  public class HorizonViewCfgServer : IXtcSrvPlugin
  {
    public const String NAME = "HorizonViewCfgServer";
    /// <summary>
    /// Created lazily and replaced when faulted by the Remoting property; never read directly
    /// elsewhere.
    /// </summary>
    private RemotingClient rem = null;
    /// <summary>
    /// Starts empty so ClientExePath and ConfigFileFolder return "" until HasViewClient finds an
    /// install path.
    /// </summary>
    private String clientInstallPath = "";
    /// <summary>
    /// Null until HasViewClient succeeds; RegisterClient and the config file generator read it
    /// afterwards.
    /// </summary>
    private Version clientVersion;

    /// <summary>
    /// Connects on first use and reconnects when the channel is faulted, stopping the old one
    /// first; it does not start the client, so callers check Running and call Start themselves.
    /// </summary>
    private RemotingClient Remoting
    {
      get
      {
        if (null == rem)
        {
          rem = RemotingClient.ConnectToLocalServer();
        }
        else if (CommunicationState.Faulted == rem.State)
        {
          rem.Stop();
          rem = RemotingClient.ConnectToLocalServer();
        }
        return rem;
      }
    }

    /// <summary>
    /// Remote path of the client executable, or "" when no install path is known.
    /// </summary>
    private string ClientExePath
    {
      get
      {
        if (!clientInstallPath.IsEmpty())
          return Path.Combine(clientInstallPath, Resources.ClientExeName);
        return "";
      }
    }

    /// <summary>
    /// Folder on the remote machine that receives the generated .cfg files; for an install path
    /// C:\Client it yields C:\Client\Connections.
    /// </summary>
    private string ConfigFileFolder
    {
      get
      {
        if (!clientInstallPath.IsEmpty())
          return Path.Combine(clientInstallPath, "Connections");
        return "";
      }
    }

    public HorizonViewCfgServer()
    { }

    /// <summary>
    /// Reads the install folder from the remote machine's registry, requires the executable to
    /// exist there, then takes the version from the file's version info or, failing that, from the
    /// Version string under the Client subkey. Returns true only when a version was obtained, and
    /// leaves clientInstallPath set only in that case.
    /// </summary>
    public bool HasViewClient(XtcRemoting agent)
    {
      if (null == agent)
        return false;

      String installPath = agent.ReadRegStringValue(Resources.ClientLocalMachineRegPath, Resources.ClientInstallPathRegValue, false);
      if (!installPath.IsEmpty())
      {
        clientInstallPath = installPath;
        if (agent.PathExists(ClientExePath))
        {
          // The assignment runs in the condition, so clientVersion holds the file version or null
          // before the registry fallback.
          if (null != (clientVersion = agent.GetFileVersion(ClientExePath)))
            return true;

          // Get the client version from the registry.
          String clientVersionString = agent.ReadRegStringValue(Resources.ClientLocalMachineRegPath + "\\" + "Client", "Version", false);

          // Version.TryParse sets clientVersion to null on failure; a string such as "4.10.0"
          // parses to major 4, minor 10, build 0.
          if (!String.IsNullOrWhiteSpace(clientVersionString) && Version.TryParse(clientVersionString, out clientVersion))
            return true;
        }
      }
      // Clearing the path on every failure makes ClientExePath and ConfigFileFolder return ""
      // instead of pointing at a stale host.
      clientInstallPath = "";
      return false;
    }

    /// <summary>
    /// Each subkey under the connections key holds, as string values, the remote paths written by
    /// SendConnectionConfig (config file and shortcuts); those files are deleted and then the
    /// subkey itself, so a new push starts from nothing. Errors are logged and not rethrown.
    /// </summary>
    private void RemoveOldSettings(XtcRemoting agent, int uid)
    {
      if (null == agent)
        return;

      String desc = String.Format("({0}, {1})", agent.Name, agent.Address);
      try
      {
        using (RemoteRegistryKey key = agent.OpenRegKey(Resources.ConnectionsRegPath, false, false))
        {
          foreach (RemoteRegistryKey sub in agent.EnumRegSubKeys(key))
          {
            foreach (RemoteRegistryValue val in agent.EnumRegValues(sub))
            {
              agent.DeleteFile(val.StringValue);
            }
            agent.DeleteRegKey(sub, false);
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true, "{0} Error occurred removing old connections.", desc);
      }
    }

    /// <summary>
    /// Builds the config file and one shortcut in a local temp folder, sends them, and records each
    /// remote path under a registry subkey named after the connection. Returns false when either
    /// file can't be built or the config file can't be sent; a failed shortcut copy makes the
    /// result false but the remaining locations are still tried. The finally block removes the temp
    /// folder on every exit, early returns included.
    /// </summary>
    private bool SendConnectionConfig(XtcRemoting agent, HorizonConnectionSettings settings)
    {
      bool retVal = true;
      String desc = String.Format("({0}, {1})", agent.Name, agent.Address);
      // A random name keeps concurrent calls from sharing a folder; it is only created on disk by
      // Create below.
      DirectoryInfo tempDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
      FileInfo heatConfigFileInfo = null;
      FileInfo shortcutFileInfo = null;
      String remoteConfigFilePath = "";
      String remoteShortcutFolderPath = "";
      String remoteShortcutPath = "";

      try
      {
        tempDir.Create();

        // Create the config file.
        try
        {
          heatConfigFileInfo = new FileInfo(Path.Combine(tempDir.FullName, settings.ConnectionName + ".cfg"));
          // The remote path depends on ConfigFileFolder, so HasViewClient must have succeeded; a
          // connection "Sales" with install path C:\Client maps to
          // C:\Client\Connections\Sales.cfg.
          remoteConfigFilePath = Path.Combine(ConfigFileFolder, heatConfigFileInfo.Name);

          // The client version is passed so the generated lines can match the installed client.
          File.WriteAllLines(heatConfigFileInfo.FullName, settings.GenerateConfigFileLines(clientVersion));
        }
        catch (Exception ex)
        {
          // If FileInfo construction itself throws, heatConfigFileInfo is still null here and the
          // connection name is logged instead; the finally block still deletes the temp folder.
          ServerLog.LogException(ex, true, "{0} Failed to build config file '{1}'.", desc, (null != heatConfigFileInfo) ? heatConfigFileInfo.FullName : settings.ConnectionName);
          return false;
        }

        // Create the shortcut.
        try
        {
          // One shortcut file is built here and the same file is copied to each selected location
          // below.
          shortcutFileInfo = new FileInfo(Path.Combine(tempDir.FullName, WshShortcut.FormatFileName(settings.ConnectionName)));

          WshShortcut shortcut = new WshShortcut(shortcutFileInfo.FullName, ClientExePath.Quote());
          // The shortcut points at the remote config path, not the local temp copy, e.g. -file
          // "C:\Client\Connections\Sales.cfg".
          shortcut.Arguments = String.Format("-file \"{0}\"", remoteConfigFilePath);
          shortcut.IconLocation = ClientExePath;
          shortcut.Description = Resources.ShortcutDescription;
          // Removes a trailing separator, so "C:\Client\" becomes "C:\Client".
          shortcut.WorkingDirectory = clientInstallPath.TrimEnd('\\');
          shortcut.Create();
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true, "{0} Failed to create shortcut '{1}'.", desc, shortcutFileInfo.FullName);
          return false;
        }

        // Send the files.
        var os = agent.GetOsVersionInfo();
        // The subkey is the record that RemoveOldSettings and ReadConnectionSettings later read
        // back.
        using (RemoteRegistryKey connKey = agent.CreateRegKey(Path.Combine(Resources.ConnectionsRegPath, settings.ConnectionName), false))
        {
          // Send the config file.
          if (agent.SendFile(heatConfigFileInfo.FullName, remoteConfigFilePath, true, false))
          {
            // The path is recorded only after the file arrived, so the registry never lists a
            // config file that was not sent.
            agent.WriteRegStringValue(connKey, Resources.ConfigFileRegValue, remoteConfigFilePath);
          }
          else
          {
            ServerLog.LogWarning("{0} Failed to send config file '{1}' to remote path '{2}'.", desc, heatConfigFileInfo.FullName, remoteConfigFilePath);
            // Returning here sends no shortcuts, since each one would launch the client with this
            // missing file.
            return false;
          }

          if (settings.DesktopShortcut)
          {
            // Hosts reporting a major OS version below 6 use the all-users profile desktop; 6 and
            // above use the public profile.
            if (os.Major < 6)
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.DesktopFolder);
            else
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.PublicEnvVar), Resources.DesktopFolder);

            remoteShortcutPath = Path.Combine(remoteShortcutFolderPath, shortcutFileInfo.Name);
            // The send result is folded into retVal, and the registry value is written only while
            // the combined flag is still true.
            if ((retVal &= agent.SendFile(shortcutFileInfo.FullName, remoteShortcutPath, true, false)))
            {
              agent.WriteRegStringValue(connKey, Resources.DesktopShortcutRegValue, remoteShortcutPath);
            }
            else
            {
              ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", desc, shortcutFileInfo.FullName, remoteShortcutPath);
            }
          }

          // On version 6 and above the start menu path is built from the all-users profile with
          // PublicStartMenuSubpath, unlike the desktop case, which uses the public variable.
          if (settings.StartMenuShortcut)
          {
            if (os.Major < 6)
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.StartMenuFolder);
            else
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.PublicStartMenuSubpath);

            remoteShortcutPath = Path.Combine(remoteShortcutFolderPath, shortcutFileInfo.Name);
            if ((retVal &= agent.SendFile(shortcutFileInfo.FullName, remoteShortcutPath, true, false)))
            {
              agent.WriteRegStringValue(connKey, Resources.StartMenuShortcutRegValue, remoteShortcutPath);
            }
            else
            {
              ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", desc, shortcutFileInfo.FullName, remoteShortcutPath);
            }
          }

          // The startup folder is nested under the same start menu folder chosen for each OS case
          // above.
          if (settings.WindowsStartupShortcut)
          {
            if (os.Major < 6)
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.StartMenuFolder, Resources.PublicStartupSubpath);
            else
              remoteShortcutFolderPath = Path.Combine(agent.GetUserEnvVar(Resources.AllUsersProfile), Resources.PublicStartMenuSubpath, Resources.PublicStartupSubpath);

            remoteShortcutPath = Path.Combine(remoteShortcutFolderPath, shortcutFileInfo.Name);
            if ((retVal &= agent.SendFile(shortcutFileInfo.FullName, remoteShortcutPath, true, false)))
            {
              agent.WriteRegStringValue(connKey, Resources.WindowsStartupShortcutRegValue, remoteShortcutPath);
            }
            else
            {
              ServerLog.LogWarning("{0} Failed to send shortcut file '{1}' to remote path '{2}'.", desc, shortcutFileInfo.FullName, remoteShortcutPath);
            }
          }
        }
      }
      finally
      {
        // Delete the temp directory.
        try
        {
          // Refresh re-reads the file system state so Exists reflects the earlier Create rather
          // than a cached value.
          tempDir.Refresh();
          if (tempDir.Exists)
            tempDir.Delete(true);
        }
        catch { }
      }

      return retVal;
    }

    public String GetName()
    {
      return NAME;
    }

    /// <summary>
    /// Looks up the thin-client group for the agent's ID and opens its registry root; if the client
    /// is installed, its executable path and version are stored under the registration key,
    /// otherwise a stale registration key is deleted. Remoting ids are treated as valid only when
    /// greater than zero.
    /// </summary>
    public void RegisterClient(String host)
    {
      int groupId = -1;
      int rootId = -1;
      int keyId = -1;

      using (XtcRemoting agent = XtcRemoting.ConnectTo(host))
      {
        if (null == agent)
        {
          ServerLog.LogError("({0}) RPC connection failed.", host);
          return;
        }

        String desc = String.Format("({0}, {1})", agent.Name, agent.Address);

        try
        {
          if (!Remoting.Running)
          {
            Remoting.Start();
          }

          // Short-circuit evaluation opens the root only after a group id was found.
          if (0 < (groupId = Remoting.ConfigGroup_FindThinClientGroupId(agent.ID)) && 0 < (rootId = Remoting.Reg_OpenRoot(groupId)))
          {
            if (HasViewClient(agent))
            {
              if (0 < (keyId = Remoting.Reg_CreateKey(rootId, Resources.ClientRegistrationKey)))
              {
                // The full executable path, not just the folder, is stored under the install-path
                // value name.
                Remoting.Reg_SetValue(keyId, RegistryValueKind.String, Resources.ClientInstallPathRegValue, ClientExePath);
                // clientVersion is non-null here because HasViewClient returns true only after
                // setting it.
                Remoting.Reg_SetValue(keyId, RegistryValueKind.String, Resources.ClientVersionRegValue, clientVersion.ToString());
              }
              else
              {
                ServerLog.LogWarning("{0} Failed to register client plugin.", desc);
              }
            }
            else if (0 < (keyId = Remoting.Reg_OpenKey(rootId, Resources.ClientRegistrationKey, false)))
            {
              Remoting.Reg_DeleteKey(keyId);
            }
          }
          else
          {
            ServerLog.LogWarning("{0} Failed to find client ID.", desc);
          }
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true, desc);
        }
      }
    }

    /// <summary>
    /// Creates an instance of the given settings type, which needs a public parameterless
    /// constructor and a KeyPath property, and fills each writable property from the remote
    /// registry. Nested IHorizonSettings properties are read recursively from their own keys; other
    /// properties need RegistryValueInfoAttribute and are converted by type. Missing or empty
    /// values keep the constructor defaults. Returns null when the key is absent or any read or
    /// conversion throws, so one bad value discards the whole object.
    /// </summary>
    private IHorizonSettings ReadSettingsFromRemoteRegistry(XtcRemoting agent, Type type)
    {
      if (null == agent)
        return null;

      String desc = String.Format("({0}, {1})", agent.Name, agent.Address);
      RemoteRegistryKey tempKey = null;
      RemoteRegistryValue val = null;

      try
      {
        object retVal = Activator.CreateInstance(type);
        // The key path comes from the fresh instance, so each settings type defines where it
        // lives.
        String keyPath = type.GetProperty("KeyPath").GetValue(retVal, null) as String;

        using (RemoteRegistryKey key = agent.OpenRegKey(keyPath, false, false))
        {
          if (null != key)
          {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(type))
            {
              if (!prop.IsReadOnly)
              {
                if (prop.PropertyType.Implements(typeof(IHorizonSettings)))
                {
                  // The recursive call returns null when the nested key is missing, leaving that
                  // property null.
                  prop.SetValue(retVal, ReadSettingsFromRemoteRegistry(agent, prop.PropertyType));
                }
                else
                {
                  RegistryValueInfoAttribute valAttr = (RegistryValueInfoAttribute)prop.Attributes[typeof(RegistryValueInfoAttribute)];

                  if (null != valAttr)
                  {
                    // A value is read from a separate key only when the attribute names a
                    // different path (compared case-insensitively) and that key opens; otherwise
                    // the main key is used.
                    if (!valAttr.KeyPath.IsEmpty() && !keyPath.EqualsIgnoreCase(valAttr.KeyPath) && (null != (tempKey = agent.OpenRegKey(valAttr.KeyPath, true, false))))
                    {
                      val = agent.ReadRegValue(tempKey, valAttr.ValueName);
                      agent.CloseRegKey(tempKey);
                    }
                    else
                    {
                      val = agent.ReadRegValue(key, valAttr.ValueName);
                    }

                    // Skipping missing or zero-length data keeps the constructor's default for
                    // that property.
                    if ((null != val) && (null != val.Data) && (val.Data.Length > 0))
                    {
                      if (prop.PropertyType == typeof(bool))
                      {
                        // String data goes through Boolean.Parse, which accepts only "true" or
                        // "false" in any case; other text throws and the outer catch returns null.
                        if (RegistryValueKind.DWord == val.Kind)
                          prop.SetValue(retVal, ConfigBool.IsTrue(val.DWordValue));
                        else
                          prop.SetValue(retVal, Boolean.Parse(val.StringValue));
                      }
                      else if (prop.PropertyType == typeof(int))
                      {
                        if (RegistryValueKind.DWord == val.Kind)
                          prop.SetValue(retVal, (int)val.DWordValue);
                        else
                          prop.SetValue(retVal, Int32.Parse(val.StringValue));
                      }
                      else if (prop.PropertyType.BaseType == typeof(Enum))
                      {
                        if (RegistryValueKind.DWord == val.Kind)
                          prop.SetValue(retVal, (int)val.DWordValue);
                        else
                          prop.SetValue(retVal, Enum.Parse(prop.PropertyType, val.StringValue, true));
                      }
                      else if (prop.PropertyType == typeof(String))
                      {
                        prop.SetValue(retVal, val.StringValue);
                      }
                      else if ((prop.PropertyType == typeof(List<String>)) && (val.MultiStringValue.Count > 0))
                      {
                        prop.SetValue(retVal, val.MultiStringValue);
                      }
                    }
                  }
                }
              }
            }

            return (IHorizonSettings)retVal;
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true, desc);
      }
      finally
      {
        // Closes a separate-key handle still open when an exception interrupted the read.
        if ((null != tempKey) && tempKey.Opened)
          agent.CloseRegKey(tempKey);
      }

      return null;
    }

    /// <summary>
    /// Copies the remote config file named in the subkey to a local temp file and parses it, taking
    /// the connection name from the file name, so ...\Sales.cfg gives "Sales". Each shortcut flag
    /// is true when its registry path value is non-blank. The passed key is disposed here, and null
    /// is returned when no path is recorded, the copy fails, or parsing throws.
    /// </summary>
    private HorizonConnectionSettings ReadConnectionSettings(XtcRemoting agent, RemoteRegistryKey key)
    {
      // GetTempFileName returns a full path and creates the empty file; Combine with a rooted
      // second argument returns that path unchanged.
      FileInfo heatConfigFileInfo = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetTempFileName()));
      try
      {
        String remoteConfigPath = agent.ReadRegStringValue(key, Resources.ConfigFileRegValue);
        if ((!remoteConfigPath.IsEmpty()) && agent.GetFile(remoteConfigPath, heatConfigFileInfo.FullName, false))
        {
          HorizonConnectionSettings retVal = HorizonConnectionSettings.Parse(Path.GetFileNameWithoutExtension(remoteConfigPath), File.ReadAllLines(heatConfigFileInfo.FullName));
          retVal.DesktopShortcut = (!String.IsNullOrWhiteSpace(agent.ReadRegStringValue(key, Resources.DesktopShortcutRegValue)));
          retVal.StartMenuShortcut = (!String.IsNullOrWhiteSpace(agent.ReadRegStringValue(key, Resources.StartMenuShortcutRegValue)));
          retVal.WindowsStartupShortcut = (!String.IsNullOrWhiteSpace(agent.ReadRegStringValue(key, Resources.WindowsStartupShortcutRegValue)));

          return retVal;
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true);
      }
      finally
      {
        // The caller's enumerated subkey is released here, so callers must not use it afterwards.
        if (key.Opened)
          key.Dispose();

        try
        {
          heatConfigFileInfo.Delete();
        }
        catch { }
      }

      return null;
    }

    /// <summary>
    /// Mirrors PushConfig in reverse: finds the group for the agent's ID, name and active user,
    /// saves each recorded connection into that group, then saves the client policies read from the
    /// remote registry. Returns false when the agent can't be reached, the client is missing, or
    /// saving the policies fails.
    /// </summary>
    public bool PullConfig(String host)
    {
      bool retVal = true;

      using (XtcRemoting agent = XtcRemoting.ConnectTo(host))
      {
        if (null == agent)
        {
          ServerLog.LogError("({0}) RPC connection failed.", host);
          return false;
        }

        String desc = String.Format("({0}, {1})", agent.Name, agent.Address);

        try
        {
          if (!HasViewClient(agent))
            return false;

          String user = agent.GetActiveUserName();

          if (!Remoting.Running)
          {
            Remoting.Start();
          }

          // Group ids greater than zero are valid; anything else means the user has no
          // configuration group.
          int uid = Remoting.ConfigGroup_FindGroupId(agent.ID,  agent.Name, user);
          if (uid > 0)
          {
            using (RemoteRegistryKey key = agent.OpenRegKey(Resources.ConnectionsRegPath, false, false))
            {
              if (null != key)
              {
                foreach (RemoteRegistryKey sub in agent.EnumRegSubKeys(key))
                {
                  HorizonConnectionSettings con = ReadConnectionSettings(agent, sub);
                  if (null != con)
                    con.Save(uid);
                }
              }
            }

            // Now save the settings.
            HorizonClientPolicies clientPolicies = ReadSettingsFromRemoteRegistry(agent, typeof(HorizonClientPolicies)) as HorizonClientPolicies;
            // Policies are null when their key is absent, in which case nothing is saved and the
            // result is unchanged.
            if (null != clientPolicies)
              retVal &= clientPolicies.Save(uid);
          }
          else
          {
            ServerLog.LogDebug(Level.Warning, "{0} No configuration found.", desc);
          }
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true, desc);
        }
      }

      return retVal;
    }

    /// <summary>
    /// Writes a settings object to the remote registry at its KeyPath, creating the key, and
    /// recurses into nested IHorizonSettings properties. Null property values are left untouched,
    /// default values are deleted, and others are converted by type and written. Returns true once
    /// the main key was created and all properties processed; false for a null agent, a key that
    /// can't be created, or any exception.
    /// </summary>
    private bool WriteSettingsToRemoteRegistry(XtcRemoting agent, IHorizonSettings settings)
    {
      if (null == agent)
        return false;

      String desc = String.Format("({0}, {1})", agent.Name, agent.Address);
      RemoteRegistryKey tempKey = null;

      try
      {
        String keyPath = settings.GetType().GetProperty("KeyPath").GetValue(settings, null) as String;

        using (RemoteRegistryKey key = agent.CreateRegKey(keyPath, false))
        {
          if (null != key)
          {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(settings))
            {
              if (prop.PropertyType.Implements(typeof(IHorizonSettings)))
              {
                WriteSettingsToRemoteRegistry(agent, (IHorizonSettings)prop.GetValue(settings));
              }
              else
              {
                RegistryValueInfoAttribute valAttr = (RegistryValueInfoAttribute)prop.Attributes[typeof(RegistryValueInfoAttribute)];

                if (null != valAttr)
                {
                  object value = prop.GetValue(settings);
                  if (null != value)
                  {
                    // Deleting default values keeps the remote registry holding only settings that
                    // differ from their defaults.
                    if (PropertyDescriptorExtensions.IsDefaultValue(settings, prop.Name, true))
                    {
                      agent.DeleteRegValue(key, valAttr.ValueName);
                    }
                    else
                    {
                      // The value starts with no data; the type branches below fill the matching
                      // data field.
                      RemoteRegistryValue val = new RemoteRegistryValue(key, valAttr.ValueName, valAttr.ValueKind, null);

                      if (prop.PropertyType == typeof(bool))
                      {
                        if (RegistryValueKind.DWord == valAttr.ValueKind)
                          val.DWordValue = Convert.ToUInt32(value);
                        else
                          val.StringValue = ConfigBool.ToLowerString((bool)value);
                      }
                      else if (prop.PropertyType == typeof(int))
                      {
                        // Convert.ToUInt32 throws OverflowException for a negative int, which the
                        // outer catch turns into a false result.
                        if (RegistryValueKind.DWord == valAttr.ValueKind)
                          val.DWordValue = Convert.ToUInt32(value);
                        else
                          val.StringValue = ((int)value).ToString();
                      }
                      else if (prop.PropertyType.BaseType == typeof(Enum))
                      {
                        // EnumAsInt32 selects the numeric form; otherwise the enum's ToString name
                        // is written.
                        if (valAttr.EnumAsInt32)
                        {
                          if (RegistryValueKind.DWord == valAttr.ValueKind)
                            val.DWordValue = Convert.ToUInt32(value);
                          else
                            val.StringValue = ((int)value).ToString();
                        }
                        else
                        {
                          val.StringValue = value.ToString();
                        }
                      }
                      else if (prop.PropertyType == typeof(String))
                      {
                        val.StringValue = value as string;
                      }
                      else if (prop.PropertyType == typeof(List<String>))
                      {
                        val.MultiStringValue = value as List<String>;
                      }

                      // An attribute naming a different key stores the list there as one string
                      // value per item, named "1", "2" and so on; ["a", "b"] gives "1"="a" and
                      // "2"="b".
                      if (!valAttr.KeyPath.IsEmpty() && !keyPath.EqualsIgnoreCase(valAttr.KeyPath))
                      {
                        // Deleting the key first removes entries beyond the new count; an old list
                        // of three items with a new list of two would otherwise keep "3".
                        agent.DeleteRegKey(valAttr.KeyPath, false, false);
                        if (val.MultiStringValue.Count > 0)
                        {
                          if (null != (tempKey = agent.CreateRegKey(valAttr.KeyPath, false)))
                          {
                            for (int i = 0; i < val.MultiStringValue.Count; i++)
                            {
                              agent.WriteRegStringValue(tempKey, (i + 1).ToString(), val.MultiStringValue[i]);
                            }
                            agent.CloseRegKey(tempKey);
                          }
                        }
                      }
                      else
                      {
                        agent.WriteRegValue(val);
                      }
                    }
                  }
                }
              }
            }

            return true;
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true, desc);
      }
      finally
      {
        if ((null != tempKey) && tempKey.Opened)
          agent.CloseRegKey(tempKey);
      }

      return false;
    }

    /// <summary>
    /// Runs at logon: deletes previously pushed files, then walks from the active user's group to
    /// the root. The first group yielding policies has them written after the remote policy key is
    /// cleared, and every group's connections are collected. Connections are then sent ordered by
    /// name. Returns false when the agent or client is missing, any policy write or send fails, or
    /// an exception is logged.
    /// </summary>
    public bool PushConfig(String host)
    {
      const int NOUID = -1;
      bool retVal = true;
      int uid = NOUID;

      HorizonClientPolicies policies = null;
      List<ClientConnection> connections = new List<ClientConnection>();

      using (XtcRemoting agent = XtcRemoting.ConnectTo(host))
      {
        if (null == agent)
        {
          ServerLog.LogError("({0}) RPC connection failed.", host);
          return false;
        }

        String desc = String.Format("({0}, {1})", agent.Name, agent.Address);
        try
        {
          if (!HasViewClient(agent))
            return false;

          String user = agent.GetActiveUserName();

          if (!Remoting.Running)
          {
            Remoting.Start();
          }

          // First, remove old config files.
          RemoveOldSettings(agent, uid);

          // Find the user ID.
          uid = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, user);

          // ConfigGroup_GetParent is expected to return a negative id above the root, which ends
          // the walk.
          while (uid >= 0)
          {
            // Once policies are loaded, ancestor groups are not asked for theirs, so the group
            // closest to the user wins.
            if (null == policies)
            {
              if (null != (policies = HorizonClientPolicies.LoadPolicies(uid)))
              {
                // Clearing the policy key first drops values that the new policies no longer set.
                agent.DeleteRegKey("HKEY_LOCAL_MACHINE\\Software\\Policies\\VMware, Inc.\\VMware VDM\\Client", false, false);
                retVal &= WriteSettingsToRemoteRegistry(agent, policies);
              }
            }

            // Now get the users' connections.
            connections.InsertRange(0, HorizonConnectionSettings.EnumerateConnections(uid));

            // Continue up the tree.
            uid = Remoting.ConfigGroup_GetParent(uid);
          }

          // OrderBy is stable, so connections sharing a name keep ancestor-before-descendant order
          // and the descendant's is sent last.
          foreach (HorizonConnectionSettings con in connections.Select(c => new HorizonConnectionSettings(c.UserId, c.Name)).OrderBy(c => c.ConnectionName))
          {
            if (null != con)
              retVal &= this.SendConnectionConfig(agent, con);
          }

          return retVal;
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true, desc);
        }
      }

      return false;
    }

    /// <summary>
    /// Startup, logoff and shutdown need no work and report success.
    /// </summary>
    public bool ProcessStartup(String host)
    {
      return true;
    }

    /// <summary>
    /// Each logon pushes the current configuration to the host.
    /// </summary>
    public bool ProcessLogon(String host)
    {
      return this.PushConfig(host);
    }

    public bool ProcessLogoff(String host)
    {
      return true;
    }

    public bool ProcessShutdown(String host)
    {
      return true;
    }
  }
}
