/*
 * Server-side plugin that manages the Citrix PNAgent client on remote devices reached by host
 * name. Every public entry point first connects to the device and confirms through its registry
 * and file system that pnamain.exe is installed. RegisterClient creates a registration key in the
 * manager's registry tree. PullConfig reads the client's registry into a settings object and saves
 * it under the device's configuration group. PushConfig loads the nearest group's settings,
 * walking up parent groups, writes them to the client registry and restarts a running agent.
 * Settings types are mapped by reflection: a static KeyName field, properties tagged with
 * RegistryValueInfoAttribute, and nested settings types from the same namespace handled
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.XtcServer;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.CitrixPlugin.Properties;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.CitrixPlugin.Server
{
    /// <summary>
    /// Brimelio Manager server plugin.
    /// </summary>
    public class CitrixPluginCfgServer : IXtcSrvPlugin
    {
        /// <summary>
        /// The registry key holding the PNAgent install folder, which is read through the value
        /// named by PnagentInstallPathRegValue.
        /// </summary>
        public const string PnagentInstallPathRegPath = @"HKLM\SOFTWARE\Citrix\Install\PNAgent";
        public const string IcaClientInstallPathRegPath = @"HKLM\SOFTWARE\Citrix\Install\ICA Client";
        public const string PnagentInstallPathRegValue = "InstallFolder";
        /// <summary>
        /// Used both as the file name joined to the install folder and as the process name passed
        /// to ProcessExists and GetProcessInfo in PushConfig.
        /// </summary>
        public const string PnagentExeSubPath = @"pnamain.exe";
        public const string NAME = "CitrixPluginCfgServer";

        #region Private Members

        /// <summary>
        /// Backing field for Remoting. It is shared by all calls on this instance and is only read
        /// through that property.
        /// </summary>
        private RemotingClient rem;
        /// <summary>
        /// Returns a connection to the local manager server. It creates one on first use and
        /// replaces it when its channel is Faulted. It does not start the client, so callers check
        /// Running and call Start(true) themselves.
        /// </summary>
        private RemotingClient Remoting
        {
            get
            {
                if ((null == rem))
                {
                    rem = RemotingClient.ConnectToLocalServer();
                }
                else
                {
                    if ((CommunicationState.Faulted == rem.State))
                    {
                        // The faulted client is stopped before its reference is overwritten by a
                        // new connection.
                        rem.Stop();						
                        rem = RemotingClient.ConnectToLocalServer();
                    }
                }
                return rem;
            }
        }

        /// <summary>
        /// Executable path found by the most recent lookup, set by HasCitrixPlugin and PushConfig
        /// for whichever host they last handled. It is empty after a failed check.
        /// </summary>
        private string clientExePath = string.Empty;

        /// <summary>
        ///     Class constructor.
        /// </summary>
        public CitrixPluginCfgServer()
        {
        }

        #endregion

        #region IXtcSrvPlugin Members

        /// <summary>
        /// Reads the PNAgent InstallFolder value from the client's registry and joins it with
        /// pnamain.exe. It returns true only when that file exists on the client. For example, a
        /// folder of C:\Citrix\PNAgent gives C:\Citrix\PNAgent\pnamain.exe. As a side effect,
        /// clientExePath holds that path on success and is reset to empty on every failing path
        /// except a null agent.
        /// </summary>
        public bool HasCitrixPlugin(XtcRemoting agent)
        {
            if ((null == agent))
                return false;
            //Test for Citrix PNAgent client.
            string t = agent.ReadRegStringValue(PnagentInstallPathRegPath, PnagentInstallPathRegValue, false);
            if (!t.IsEmpty())
            {
                clientExePath = Path.Combine(t, PnagentExeSubPath);
                if (agent.PathExists(clientExePath))
                    return true;
            }
            //Citrix client could not be found.
            clientExePath = string.Empty;
            return false;
        }

        /// <summary>
        ///     Gets the plugin name.
        /// </summary>
        /// <returns>Name of the plugin.</returns>
        public string GetName()
        {
            // Returned as the plugin's name.
            return NAME;
        }

        /// <summary>
        ///     Registers the plugin on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public void RegisterClient(string host)
        {
            // These start at -1 because every lookup result of 0 or less counts as failure.
            int groupId = -1;
            int regSectionPath = -1;
            int keyId = -1;
            // The connection is disposed when the using block ends, including on the early returns
            // below.
            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if ((null == agent))
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return;
                }
                // Log prefix in the form "(name, address)", used by every message for this device.
                string deviceId = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    //Test for Citrix PNAgent client.
                    if (!HasCitrixPlugin(agent))
                        return;
                    // The shared remoting client is started only if it is not already running, so
                    // repeated calls reuse one connection.
                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }
                    //Lookup ID of the device.
                    if ((0 >= (groupId = Remoting.ConfigGroup_FindThinClientGroupId(agent.ID))) ||
                        (0 >= (regSectionPath = Remoting.Reg_OpenRoot(groupId, true))))
                    {
                        ServerLog.LogWarning("{0} Failed to find client ID.", deviceId);
                        return;
                    }
                    //Register client plugin.
                    if ((0 >= (keyId = Remoting.Reg_CreateKey(regSectionPath, Resources.ClientRegistrationKey))))
                    {
                        ServerLog.LogWarning("{0} Failed to register client plugin.",
                            deviceId);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged with the device prefix and not rethrown, so callers
                    // see no difference between success and failure.
                    ServerLog.LogException(e, true, deviceId);
                }
            }
        }

        /// <summary>
        /// Builds an instance of type through its parameterless constructor and fills its writable
        /// properties from the client's registry. The key path comes from the type's static KeyName
        /// field. It returns null for a null agent, an empty KeyName, a key that cannot be opened,
        /// or any exception.
        /// </summary>
        private object ReadSettingsFromRemoteRegistry(XtcRemoting agent, System.Type type)
        {
            object settings = null;
            RegistryValueInfoAttribute regValueInfo = null;
            RemoteRegistryKey regKeyExtra = null;
            RemoteRegistryValue rv = null;
            if ((null == agent))
                return null;
            try
            {
                //Get settings path.
                string keyPath = type.GetField("KeyName").GetValue(null) as string;
                if (keyPath.IsEmpty())
                    return null;
                //Open registry key.
                using (RemoteRegistryKey regKey = agent.OpenRegKey(keyPath, false, false))
                {
                    // If the key does not exist on the client, no object is created and null is
                    // returned.
                    if ((null != regKey))
                    {
                        //Create new settings object.
                        settings = Activator.CreateInstance(type);
                        //Read all values.
                        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
                        {
                            // Read-only properties are skipped because SetValue on them would
                            // throw and discard the whole object.
                            if (property.IsReadOnly)
                                continue;
                            //Check for a nested settings object.
                            if ((!property.PropertyType.BaseType.Equals(typeof (System.Enum))) &&
                                (property.PropertyType.Namespace.Equals(type.Namespace)))
                            {
                                property.SetValue(settings, ReadSettingsFromRemoteRegistry(agent, property.PropertyType));
                                continue;
                            }
                            //Get registry path and value name.
                            regValueInfo =
                                property.Attributes[typeof (RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
                            // Properties without RegistryValueInfoAttribute are not mapped to the
                            // registry and keep their constructor values.
                            if (null == regValueInfo)
                                continue;
                            //Check for a secondary registry key.
                            if (!regValueInfo.KeyPath.IsEmpty() &&
                                (!keyPath.EqualsIgnoreCase(regValueInfo.KeyPath)))
                            {
                                if (null != (regKeyExtra = agent.OpenRegKey(regValueInfo.KeyPath, false, false)))
                                {
                                    rv = agent.ReadRegValue(regKeyExtra, regValueInfo.ValueName);
                                    // The extra key is closed right after each read. The finally
                                    // block closes it again only if it still reports Opened.
                                    agent.CloseRegKey(regKeyExtra);
                                }
                                else
                                {
                                    rv = agent.ReadRegValue(regKey, regValueInfo.ValueName);
                                }
                            }
                            else
                            {
                                rv = agent.ReadRegValue(regKey, regValueInfo.ValueName);
                            }
                            // A missing value leaves the property at the default set by the
                            // constructor.
                            if (null == rv)
                                continue;
                            //Try to cast into the value.
                            if ((RegistryValueKind.String == rv.Kind) &&
                                (!rv.StringValue.IsEmpty()))
                            {
                                if (property.PropertyType == typeof (bool))
                                {
                                    if ((RegistryValueKind.DWord == regValueInfo.ValueKind) ||
                                        rv.StringValue.IsNumeric())
                                    {
                                        property.SetValue(settings, (1 == rv.DWordValue));
                                    }
                                    else
                                    {
                                        property.SetValue(settings, Boolean.Parse(rv.StringValue));
                                    }
                                }
                                else if (property.PropertyType == typeof (int))
                                {
                                    // int.Parse throws on text such as "abc". The exception
                                    // reaches the catch, so one bad value discards the whole
                                    // settings object.
                                    property.SetValue(settings, int.Parse(rv.StringValue));
                                }
                                else if (property.PropertyType.BaseType.Equals(typeof (System.Enum)))
                                {
                                    // The parse ignores case, so "PASSTHROUGH" matches
                                    // PassThrough. A numeric string such as "1" is also accepted
                                    // and gives the member with that value.
                                    property.SetValue(settings,
                                        Enum.Parse(property.PropertyType, rv.StringValue, true));
                                }
                                else if (property.PropertyType == typeof (string))
                                {
                                    property.SetValue(settings, rv.StringValue);
                                }
                            }
                            else if (RegistryValueKind.DWord == rv.Kind)
                            {
                                if (property.PropertyType == typeof (bool))
                                {
                                    property.SetValue(settings, (1 == rv.DWordValue));
                                }
                                else if (property.PropertyType == typeof (int))
                                {
                                    property.SetValue(settings, (int) rv.DWordValue);
                                }
                                else if (property.PropertyType.BaseType.Equals(typeof (System.Enum)))
                                {
                                    property.SetValue(settings, (int) rv.DWordValue);
                                }
                                else if (property.PropertyType == typeof (string))
                                {
                                    // The "D" format gives plain decimal digits, so 42 becomes
                                    // "42".
                                    property.SetValue(settings, rv.DWordValue.ToString("D"));
                                }
                            }
                            else if ((property.PropertyType == typeof (List<string>)) && (rv.MultiStringValue.Count > 0))
                            {
                                property.SetValue(settings, rv.MultiStringValue);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The device is identified by name and address in the log, and any partly filled
                // object is dropped.
                ServerLog.LogException(ex, true, "({0}, {1})", agent.Name, agent.Address);
                settings = null;
            }
            finally
            {
                if ((null != regKeyExtra) && (regKeyExtra.Opened))
                    agent.CloseRegKey(regKeyExtra);
            }
            return settings;
        }

        /// <summary>
        ///     Inherits default plugin settings to a specified client configuration.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool PullConfig(string host)
        {
            // Connects to the remote agent. A null result means the RPC connection failed, and the
            // method returns false after logging it.
            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if ((null == agent))
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }
                string deviceId = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    //Test for Citrix PNAgent client.
                    if (!HasCitrixPlugin(agent))
                        return false;
                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }
                    // The active user name is passed to the group lookup together with the
                    // device's ID and name.
                    string adUser = agent.GetActiveUserName();
                    //Look up the manager configuration group for the remote device.
                    int id = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, adUser);
                    // Only a positive group id is used. Zero or a negative id is logged at debug
                    // level and the method returns false.
                    if (id > 0)
                    {
                        //Read settings from registry of remote client.
                        CitrixPluginServerSettings settings =
                            ReadSettingsFromRemoteRegistry(agent, typeof (CitrixPluginServerSettings)) as
                                CitrixPluginServerSettings;
                        // A null result, from a missing key or a read error, falls through to
                        // false. Otherwise the result of saving to that group is returned.
                        if (settings != null)
                        {
                            //Save settings to manager database.
                            return settings.Save(id);
                        }
                    }
                    else
                    {
                        ServerLog.LogDebug("{0} No configuration found.", deviceId);
                    }
                }
                catch (Exception e)
                {
                    ServerLog.LogException(e, true, deviceId);
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the properties of settings into the client's registry under the type's KeyName,
        /// mirroring the read mapping. It returns true once every property has been processed. It
        /// returns false for a null agent, an empty KeyName, a key that cannot be opened, or an
        /// exception.
        /// </summary>
        private bool WriteSettingsToRemoteRegistry(XtcRemoting agent, object settings)
        {
            object defVal = null;
            RegistryValueInfoAttribute regValueInfo = null;
            DefaultValueAttribute defaultValueInfo = null;
            RemoteRegistryKey regKeyExtra = null;
            if ((null == agent))
                return false;
            try
            {
                //Get settings type.
                System.Type type = settings.GetType();
                //Create or open the registry path.
                string keyPath = type.GetField("KeyName").GetValue(null) as string;
                if (keyPath.IsEmpty())
                    return false;
                //Open registry key.
                using (RemoteRegistryKey regKey = agent.OpenRegKey(keyPath, true, false))
                {
                    if ((null != regKey))
                    {
                        //Write all values.
                        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(settings))
                        {
                            //Check for a nested settings object.
                            if ((!property.PropertyType.BaseType.Equals(typeof (System.Enum))) &&
                                (property.PropertyType.Namespace.Equals(type.Namespace)))
                            {
                                // The nested call's result is ignored. A null nested value makes
                                // that inner call throw on GetType, log the error and return
                                // false, while this loop goes on.
                                WriteSettingsToRemoteRegistry(agent, property.GetValue(settings));
                                continue;
                            }
                            //Get registry path and value name.
                            regValueInfo =
                                property.Attributes[typeof (RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
                            if (null == regValueInfo)
                                continue;
                            //Get default value.
                            defaultValueInfo =
                                property.Attributes[typeof (DefaultValueAttribute)] as DefaultValueAttribute;
                            //Get current value.
                            defVal = property.GetValue(settings);
                            // Null values are not written, so any existing registry value for that
                            // property stays as it is.
                            if (null == defVal)
                                continue;
                            //Check if it equals the defined default.
                            if ((null != defaultValueInfo) && (defaultValueInfo.Value.Equals(defVal)))
                                continue;
                            //Write value to registry.
                            RemoteRegistryValue rv = new RemoteRegistryValue();
                            // A string list is written through WriteRegValue with the attribute's
                            // ValueKind. The secondary-key fallback works as it does when reading.
                            if (property.PropertyType == typeof (List<string>))
                            {
                                rv.MultiStringValue = defVal as List<string>;
                                //Check for a secondary registry key.
                                if (!regValueInfo.KeyPath.IsEmpty() &&
                                    (!keyPath.EqualsIgnoreCase(regValueInfo.KeyPath)))
                                {
                                    if (null != (regKeyExtra = agent.OpenRegKey(regValueInfo.KeyPath, true, false)))
                                    {
                                        agent.WriteRegValue(regKeyExtra, regValueInfo.ValueName, regValueInfo.ValueKind,
                                            rv.Data);
                                        agent.CloseRegKey(regKeyExtra);
                                    }
                                    else
                                    {
                                        agent.WriteRegValue(regKey, regValueInfo.ValueName, regValueInfo.ValueKind,
                                            rv.Data);
                                    }
                                }
                                else
                                {
                                    agent.WriteRegValue(regKey, regValueInfo.ValueName, regValueInfo.ValueKind, rv.Data);
                                }
                            }
                            else
                            {
                                // Scalars are turned into text: bool through
                                // ConfigBool.ToLowerString, int as decimal, and an enum as its
                                // number when EnumAsInt32 is set or as its name otherwise. For
                                // example, LogonMode.PassThrough becomes "1" or "PassThrough". A
                                // property of any other type leaves StringValue unset.
                                if (property.PropertyType == typeof (bool))
                                {
                                    rv.StringValue = ConfigBool.ToLowerString((bool) defVal);
                                }
                                else if (property.PropertyType == typeof (int))
                                {
                                    rv.StringValue = ((int) defVal).ToString();
                                }
                                else if (property.PropertyType.BaseType.Equals(typeof (System.Enum)))
                                {
                                    if (regValueInfo.EnumAsInt32)
                                        rv.StringValue = ((int) defVal).ToString();
                                    else
                                        rv.StringValue = defVal.ToString();
                                }
                                else if (property.PropertyType == typeof (string))
                                {
                                    rv.StringValue = defVal as string;
                                }
                                //Check for a secondary registry key.
                                if (!regValueInfo.KeyPath.IsEmpty() &&
                                    (!keyPath.EqualsIgnoreCase(regValueInfo.KeyPath)))
                                {
                                    if (null != (regKeyExtra = agent.OpenRegKey(regValueInfo.KeyPath, true, false)))
                                    {
                                        agent.WriteRegStringValue(regKeyExtra, regValueInfo.ValueName, rv.StringValue);
                                        agent.CloseRegKey(regKeyExtra);
                                    }
                                    else
                                    {
                                        agent.WriteRegStringValue(regKey, regValueInfo.ValueName, rv.StringValue);
                                    }
                                }
                                else
                                {
                                    agent.WriteRegStringValue(regKey, regValueInfo.ValueName, rv.StringValue);
                                }
                            }
                        }
                        // True is returned even when nested writes inside the loop failed.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged without the device prefix, and the method returns false.
                ServerLog.LogException(ex, true);
            }
            finally
            {
                // Releases an extra key left open if an exception occurred between opening and
                // closing it.
                if ((null != regKeyExtra) && (regKeyExtra.Opened))
                    agent.CloseRegKey(regKeyExtra);
            }
            return false;
        }

        /// <summary>
        ///     Enforces current assigned configuration settings on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool PushConfig(string host)
        {
            CitrixPluginServerSettings settings = null;
            int groupId = -1;
            string adUser = string.Empty;
            WtsProcessInfo wtsPInfo = null;
            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if ((null == agent))
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }
                string deviceId = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    //Test for Citrix PNAgent client.
                    if (!HasCitrixPlugin(agent))
                        return false;
                    // The active user is read before the group lookup because the lookup may
                    // resolve a group that depends on the user.
                    adUser = agent.GetActiveUserName();
                    //Start remoting connection if not running.
                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }
                    //Look up the manager configuration group for the remote device.
                    groupId = Remoting.ConfigGroup_FindGroupId(agent.ID, agent.Name, adUser);
                    //Repeat the configuration query incrementally until the default plugin settings have been found.
                    while (groupId >= 0)
                    {
                        // Null from Load means the group has no plugin settings, so the loop moves
                        // to its parent and stops once the id goes negative. Unlike PullConfig,
                        // group 0 is still tried. For example, if device group 12 has no settings
                        // but its parent 3 does, the settings of group 3 are written.
                        if ((null != (settings = CitrixPluginServerSettings.Load(groupId))))
                        {
                            //Apply each setting value individually to registry.        
                            bool rv = WriteSettingsToRemoteRegistry(agent, settings);
                            //Restart PN agent.               
                            if (rv)
                            {
                                // The agent is restarted only when the write succeeded and a
                                // pnamain.exe process is running on the client. Otherwise nothing
                                // is started.
                                if (agent.ProcessExists(PnagentExeSubPath))
                                {
                                    // The process info supplies the process id to kill.
                                    if (null != (wtsPInfo = agent.GetProcessInfo(PnagentExeSubPath)))
                                    {
                                        //Start proper client.            
                                        string t = agent.ReadRegStringValue(PnagentInstallPathRegPath,
                                            PnagentInstallPathRegValue, false);
                                        // The install folder is read again here rather than
                                        // reusing clientExePath, which is overwritten with the
                                        // fresh path.
                                        if (!t.IsEmpty())
                                        {
                                            clientExePath = Path.Combine(t, PnagentExeSubPath);
                                            if (agent.PathExists(clientExePath))
                                            {
                                                // The running instance is killed before the same
                                                // executable is launched again from the install
                                                // path.
                                                agent.KillProcess(wtsPInfo.ProcessId, true, 30000);
                                                agent.ExecProc(true, clientExePath);
                                            }
                                        }
                                    }
                                }
                            }
                            // Returns after the first group that has settings. A failed write
                            // returns false without trying parent groups.
                            return rv;
                        }
                        // Moves one level up the group hierarchy.
                        groupId = DBRegHelper.GetParentGroupId(groupId);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged with the device prefix, and the method returns false.
                    ServerLog.LogException(e, true, deviceId);
                }
            }
            return false;
        }

        /// <summary>
        ///     Processes a startup event on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool ProcessStartup(string host)
        {
            // Startup needs no action and always reports success.
            return true;
        }

        /// <summary>
        ///     Processes a logon event on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool ProcessLogon(string host)
        {
            // At logon the assigned configuration is pushed, and a running agent may be restarted.
            return PushConfig(host);
        }

        /// <summary>
        ///     Processes a logoff event on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool ProcessLogoff(string host)
        {
            // Logoff needs no action and always reports success.
            return true;
        }

        /// <summary>
        ///     Processes a shutdown event on a remote client.
        /// </summary>
        /// <param name="host">
        ///     The IP address or host name of the remote client.
        /// </param>
        public bool ProcessShutdown(string host)
        {
            // Shutdown needs no action and always reports success.
            return true;
        }

        #endregion
    }
}
