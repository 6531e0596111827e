/*
 * Pushes SolriZa 5250 emulation policies and configuration to a client as REGEDIT4 registry export
 * files. RegisterClient, PushPolicies and PushConfig each open an RPC connection to the host,
 * require the emulation to be present, start the shared RemotingClient if needed, and look up the
 * client's group and registry key, closing the connection in finally. The push methods build a
 * temporary file through GeneratePolFile or GenerateCfgFile, send it to the user's temp path and
 * then delete the local copy. ProcessLogon chains the two pushes, and the remaining hooks and Pull
 * methods return true without doing any work.
 */
using System;
using System.IO;

using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Plugins.SolrizaPlugin;
using Brimelio.Manager.Console.Plugins.SolrizaPlugin.Properties;
using Brimelio.Manager.Logger;
using Brimelio.Manager.XtcServer.Plugins;

namespace Brimelio.Manager.XtcServer.Plugins.SolrizaPlugin
{
    /// <summary>
    /// Acts both as a server plugin (IXtcSrvPlugin) and as a handler for emulation lifecycle events
    /// (IBosEmulPlugin), with all state kept in the shared RemotingClient.
    /// </summary>
    class SolrizaServer : IXtcSrvPlugin, IBosEmulPlugin
    {
        #region Plugin Name
        /// <summary>
        /// Plug-in identifier.
        /// </summary>
        public static string _name = "SolrizaServer";
        #endregion

        #region Local Variables
        /// <summary>
        /// Used for server side remoting
        /// </summary>
        private RemotingClient _remoting = RemotingClient.GetInstance();
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructs a new instance of SolrizaServer.
        /// </summary>
        public SolrizaServer()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Generates a valid POL file to be distributed to clients.
        /// </summary>
        /// <param name="keyid">Policies Reg keyid.</param>
        /// <param name="tmpFileName">Path and name of the generated POL file</param>
        public Boolean GeneratePolFile(Int32 keyid, out String tmpFileName)
        {
            // Set before anything can fail, so a caller sees an empty name when the key cannot be
            // opened.
            tmpFileName = "";
            try
            {
                FileInfo fileInfo;
                StreamWriter stream;
                int tempKeyId;
                // A return of -1 means the policies key under keyid could not be opened; the
                // method then returns false without creating a file.
                if (-1 != (tempKeyId = _remoting.Reg_OpenKey(keyid, Resources.PoliciesKey, false)))
                {
                    // GetTempFileName creates an empty file, so AppendText writes into it from the
                    // start.
                    tmpFileName = Path.GetTempFileName();
                    fileInfo = new FileInfo(tmpFileName);
                    fileInfo.Attributes = FileAttributes.Temporary;
                    stream = File.AppendText(tmpFileName);
                    // A .reg file layout: the REGEDIT4 header, a blank line, then the exported key
                    // text.
                    stream.WriteLine("REGEDIT4");
                    stream.WriteLine();
                    stream.WriteLine(_remoting.Reg_GetExport(Resources.PoliciesKey, tempKeyId));
                    stream.WriteLine();
                    stream.Flush();
                    stream.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and false returned, but tmpFileName may already name the
                // created file, which the push methods delete in their finally blocks.
                ServerLog.LogException(e);
            }
            return false;
        }

        public Boolean GenerateCfgFile(Int32 keyid, String exportRoot, out String tmpFileName)
        {
            tmpFileName = "";
            // An empty root falls back to the main TCP/IP key, which makes this match the key
            // opened below.
            if (String.IsNullOrEmpty(exportRoot))
            {
                exportRoot = Resources.SolrizaTcpipMainKey;
            }
            try
            {
                FileInfo fileInfo;
                StreamWriter stream;
                int tempKeyId;
                // The opened key is always the main TCP/IP key; exportRoot only chooses which key
                // path is passed to the export.
                if (-1 != (tempKeyId = _remoting.Reg_OpenKey(keyid, Resources.SolrizaTcpipMainKey, false)))
                {
                    tmpFileName = Path.GetTempFileName();
                    fileInfo = new FileInfo(tmpFileName);
                    fileInfo.Attributes = FileAttributes.Temporary;
                    stream = File.AppendText(tmpFileName);
                    stream.WriteLine("REGEDIT4");
                    stream.WriteLine();
                    stream.WriteLine(_remoting.Reg_GetExport(exportRoot, tempKeyId));
                    stream.WriteLine();
                    stream.Flush();
                    stream.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            return false;
        }


        #region IXtcSrvPlugin Interface

        /// <summary>
        /// Gets the plugin identifier.
        /// </summary>
        public String GetName() { return _name; }

        public void RegisterClient(String host)
        {
            string message = "(" + host + ") ";
            // -1 marks a lookup that has not yet succeeded, matching the failure value returned by
            // the remoting calls.
            int groupId = -1;
            int keyId = -1;
            PelteVel.XtcRemoting rpc = null;
            try
            {
                if ((rpc = PelteVel.XtcRemoting.Instance(host)) == null)
                {
                    ServerLog.LogError(message + "RPC connection failed.");
                    return;
                }
                if (!rpc.IsBosEmulPresent())
                {
                    ServerLog.LogWarning("SolriZa Emulation is not present on client.");
                    return;
                }
                // The shared RemotingClient is started on first use by any of these methods.
                if (!_remoting.Running)
                {
                    _remoting.Start();
                }
                // Short-circuiting means Reg_OpenRoot runs only when a group was found. Empty
                // computer and user names are passed here, while the push methods pass the
                // client's actual names.
                if ((-1 == (groupId = _remoting.UserGroup_FindGroupId(rpc.GetXtcIdString(), "", "")))
                     || -1 == (keyId = _remoting.Reg_OpenRoot(groupId)))
                {
                    ServerLog.LogWarning(message + "Failed to find client ID.");
                    return;
                }

                // Register the client-side plugin
                if (-1 == _remoting.Reg_OpenKey(keyId, Path.Combine(Resources.ClientRegistrationKey, SolrizaConfig._name), true))
                {
                    ServerLog.LogWarning(message + "Failed to register client plugin.");
                    return;
                }
            }
            catch (Exception er)
            {
                ServerLog.LogException(er);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so the RPC connection is
                // closed on each path.
                if (rpc != null && rpc.Connected)
                {
                    rpc.CloseConnection();
                }
            }
        }

        public bool PullPolicies(String host)
        {
            return true;
        }

        public bool PullConfig(String host)
        {
            return true;
        }

        public Boolean PushPolicies(String host)
        {
            string message = "(" + host + ") ";
            Int32 groupId, keyId;
            String computerName, activeUserName, username;
            String polPath = "";
            String destPoliciesPath;

            PelteVel.XtcRemoting rpc = null;
            try
            {
                if ((rpc = PelteVel.XtcRemoting.Instance(host)) == null)
                {
                    ServerLog.LogError(message + "RPC connection failed.");
                    return false;
                }
                if (!rpc.IsBosEmulPresent())
                {
                    ServerLog.LogWarning("SolriZa Emulation is not present on client.");
                    return false;
                }
                // Both pushes need a logged-on user, because files go into that user's temp path.
                if (!rpc.IsUserLoggedOn())
                {
                    ServerLog.LogWarning(message + "Cannot push 5250 policies because no user is logged on.");
                    return false;
                }

                computerName = rpc.GetComputerNameW();
                activeUserName = rpc.GetActiveUserName();

                // Despite its name, username holds the client's user temp path, which is used as
                // the destination folder.
                if (String.IsNullOrEmpty(username = rpc.GetUserTempPath()))
                {
                    ServerLog.LogError(message + "Failed to obtain destination path.");
                    return false;
                }
                if (!this._remoting.Running)
                    this._remoting.Start();

                // The second lookup runs only after the group is found, and it fetches the SolriZa
                // key that GeneratePolFile exports.
                if ((-1 == (groupId = this._remoting.UserGroup_FindGroupId(rpc.GetXtcIdString(), computerName, activeUserName)))
                    || -1 == (keyId = this._remoting.ClientCfg_FindExistingRegKey(groupId, Resources.SolrizaKey)))
                {
                    ServerLog.LogWarning(message + "Could not find 5250 policies.");
                    return false;
                }

                // An empty path is also treated as failure, so nothing is sent when no file was
                // produced.
                if (!GeneratePolFile(keyId, out polPath) || String.IsNullOrEmpty(polPath))
                {
                    ServerLog.LogError(message + "Failed to generate 5250 policies.");
                    return false;
                }

                destPoliciesPath = Path.Combine(username, Resources.SolrizaUserPolicyFile);

                if (rpc.SendFile(polPath, destPoliciesPath, true, true))
                {
                    ServerLog.LogMessage(message + "Successfully pushed 5250 policies.");
                    return true;
                }
                ServerLog.LogError(message + "Failed to push 5250 policies.");
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            finally
            {
                if ((rpc != null) && rpc.Connected)
                {
                    rpc.CloseConnection();
                }
                // Deletion has its own try because polPath may still be "" when generation never
                // ran; File.Delete("") throws, and that exception is swallowed here.
                try { File.Delete(polPath); }
                catch { }
            }
            return false;
        }

        public Boolean PushConfig(String host)
        {
            string message = "(" + host + ") ";
            Int32 groupId, keyId;
            String computerName, activeUserName, username;
            String configPath = "";
            String destConfigPath;

            PelteVel.XtcRemoting rpc = null;
            try
            {
                if ((rpc = PelteVel.XtcRemoting.Instance(host)) == null)
                {
                    ServerLog.LogError(message + "RPC connection failed.");
                    return false;
                }
                if (!rpc.IsBosEmulPresent())
                {
                    ServerLog.LogWarning("SolriZa Emulation is not present on client.");
                    return false;
                }
                if (!rpc.IsUserLoggedOn())
                {
                    ServerLog.LogWarning(message + "Cannot push 5250 configuration because a user is not logged on.");
                    return false;
                }

                computerName = rpc.GetComputerNameW();
                activeUserName = rpc.GetActiveUserName();
                if (!this._remoting.Running)
                    this._remoting.Start();

                if ((-1 == (groupId = this._remoting.UserGroup_FindGroupId(rpc.GetXtcIdString(), computerName, activeUserName)))
                    || -1 == (keyId = this._remoting.ClientCfg_FindExistingRegKey(groupId, Resources.SolrizaKey)))
                {
                    // These failures return false without writing a log entry.
                    return false;
                }

                String exportPath;
                // Administrators and power users receive the main key export, and other users
                // receive the user key export.
                if (rpc.IsActiveUserAdmin() || rpc.IsActiveUserPowerUser())
                {
                    exportPath = Resources.SolrizaTcpipMainKey;
                }
                else
                {
                    exportPath = Resources.SolrizaTcpipUserKey;
                }
                if (!GenerateCfgFile(keyId, exportPath, out configPath) || String.IsNullOrEmpty(configPath))
                {
                    return false;
                }

                // The temp path is fetched after the file is generated, so a failure here still
                // relies on the finally block to delete configPath.
                if (String.IsNullOrEmpty(username = rpc.GetUserTempPath()))
                {
                    ServerLog.LogError(message + "Failed to obtain destination path.");
                    return false;
                }
                destConfigPath = Path.Combine(username, Resources.SolrizaConfigFile);

                if (rpc.SendFile(configPath, destConfigPath, true, true))
                {
                    ServerLog.LogMessage(message + "Successfully pushed 5250 configuration.");
                    return true;
                }
                ServerLog.LogError(message + "Failed to push 5250 configuration.");
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            finally
            {
                if ((rpc != null) && rpc.Connected)
                {
                    rpc.CloseConnection();
                }
                // clean up
                try { File.Delete(configPath); }
                catch { }
            }
            return false;
        }
        #endregion
        #region IBosEmulPlugin Interface

        public Boolean ProcessStartup(String host)
        {
            return true;
        }

        /// <summary>
        /// Policies are pushed before configuration, and a failed policy push skips the
        /// configuration push.
        /// </summary>
        public Boolean ProcessLogon(String host)
        {
            if (!this.PushPolicies(host))
            {
                return false;
            }
            if (!this.PushConfig(host))
            {
                return false;
            }
            return true;
        }

        public Boolean ProcessLogoff(String host)
        {
            return true;
        }

        public Boolean ProcessShutdown(String host)
        {

            return true;
        }
        #endregion

        #endregion
    }
}
