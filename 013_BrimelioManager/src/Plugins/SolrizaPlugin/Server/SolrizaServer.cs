/*
 * Server-side plug-in that pushes a device's stored Solriza registry data to the logged-on user as
 * REGEDIT4 files. For each host it opens an XtcRemoting connection to the device and uses the
 * lazily reconnected RemotingClient to the local service. It finds the device's configuration
 * group and that group's Solriza key, exports the key to a temporary file and sends it to the
 * user's temp folder. ProcessLogon runs PushPolicies and then PushConfig, and RegisterClient
 * creates the key that marks the group as having the plug-in. The Generate methods leave a temp
 * file for the caller to delete, which the Push methods do in their finally blocks; the other
 * lifecycle hooks just return true.
 */
using System;

using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.SolrizaPlugin.Properties;
using Brimelio.Manager.PelteVel;

namespace Brimelio.Manager.Plugins.SolrizaPlugin.Server
{
    class SolrizaServer : XtcServer.IXtcSrvPlugin, XtcServer.IBosEmulPlugin
    {
        #region Properties

        /// <summary>
        /// Creates the local connection on first access and builds a new one whenever the current
        /// channel is Faulted, so two reads can return different instances. It does not start the
        /// client; RegisterClient and the Push methods call Start when Running is false.
        /// </summary>
        private RemotingClient Remoting
        {
            get
            {
                if (rem == null)
                {
                    rem = RemotingClient.ConnectToLocalServer();
                }
                else if (rem.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    // The faulted client is stopped before the field is pointed at its
                    // replacement, so the old instance is not left open.
                    rem.Stop();
                    rem = RemotingClient.ConnectToLocalServer();
                }
                return rem;
            }
        }

        /// <summary>
        /// Backing field for Remoting; it stays null until the property is first read.
        /// </summary>
        private RemotingClient rem;

        #endregion

        #region Constructors

        /// <summary>
        /// Init a new instance of the <see cref="SolrizaServer">Solriza Server</see> class.
        /// </summary>
        public SolrizaServer()
        {
        }

        /// <summary>
        /// Returns true with tmpFileName set to a REGEDIT4 file: header, blank line, the export of
        /// PoliciesKey under keyid, and a trailing blank line. Only -1 from Reg_OpenKey counts as a
        /// miss, which returns false with tmpFileName empty. An exception is logged and turned into
        /// false, but tmpFileName may already name a created file then, so the caller deletes it
        /// either way.
        /// </summary>
        public bool GeneratePolFile(int keyid, out string tmpFileName)
        {
            tmpFileName = String.Empty;

            try
            {
                int polKey;

                if (-1 != (polKey = Remoting.Reg_OpenKey(keyid, Resources.PoliciesKey, false)))
                {
                    System.IO.StreamWriter sw;

                    // GetTempFileName creates an empty file with a unique name, so AppendText
                    // starts writing at its beginning.
                    tmpFileName = System.IO.Path.GetTempFileName();

                    System.IO.FileInfo fi = new System.IO.FileInfo(tmpFileName);
                    // The assignment replaces every existing attribute with Temporary alone rather
                    // than adding the flag.
                    fi.Attributes = System.IO.FileAttributes.Temporary;

                    sw = System.IO.File.AppendText(tmpFileName);
                    // REGEDIT4 is the header line a registry import file starts with, and the
                    // blank line after it separates the header from the key data.
                    sw.WriteLine("REGEDIT4");
                    sw.WriteLine();
                    // The export is labelled with the same PoliciesKey path that was opened, so
                    // the file imports back to that path.
                    sw.WriteLine(Remoting.Reg_GetExport(Resources.PoliciesKey, polKey));
                    sw.WriteLine();
                    sw.Flush();
                    sw.Close();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors reach the caller only as the false return below, so the pushers see no
                // exception from here.
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Reads SolrizaTcpipMainKey but labels the export with exportRoot. This lets the same
        /// data be re-rooted, for example under SolrizaTcpipUserKey in PushConfig. A blank
        /// exportRoot keeps the main key path.
        /// </summary>
        public bool GenerateCfgFile(int keyid, string exportRoot, out string tmpFileName)
        {
            tmpFileName = String.Empty;

            if (String.IsNullOrWhiteSpace(exportRoot))
            {
                exportRoot = Resources.SolrizaTcpipMainKey;
            }

            try
            {
                int polKey;

                // The data always comes from the main key; exportRoot changes only the path
                // written into the file.
                if (-1 != (polKey = Remoting.Reg_OpenKey(keyid, Resources.SolrizaTcpipMainKey, false)))
                {
                    System.IO.StreamWriter sw;

                    tmpFileName = System.IO.Path.GetTempFileName();

                    System.IO.FileInfo fi = new System.IO.FileInfo(tmpFileName);
                    fi.Attributes = System.IO.FileAttributes.Temporary;

                    sw = System.IO.File.AppendText(tmpFileName);
                    sw.WriteLine("REGEDIT4");
                    sw.WriteLine();
                    // This line is the only difference from GeneratePolFile: the export is
                    // labelled with exportRoot instead of the opened path.
                    sw.WriteLine(Remoting.Reg_GetExport(exportRoot, polKey));
                    sw.WriteLine();
                    sw.Flush();
                    sw.Close();

                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            return false;
        }
        #endregion

        #region IXtcSrvPlugin Members

        /// <summary>
        /// GetName returns this value, so it names the plug-in to the server.
        /// </summary>
        public static string NAME = "SolrizaServer";

        public string GetName()
        {
            return NAME;
        }

        /// <summary>
        /// Marks the device's group as having this plug-in by creating
        /// ClientRegistrationKey\SolrizaConfig. This is the key that SolrizaConfig.HasClient
        /// reads. Nothing happens if the emulator is not installed.
        /// </summary>
        public void RegisterClient(String host)
        {
            int cfgGroupId = -1, keyReg = -1, rootReg = -1;

            // ConnectTo can return null, which is checked next; the using block disposes the
            // connection on every return path.
            using (XtcRemoting xr = XtcRemoting.ConnectTo(host, 0))
            {

                if (xr == null)
                {
                    ServerLog.LogWarning("({0}) RPC connection failed.", host);
                    return;
                }

                string info = String.Format("({0}, {1})", xr.Name, xr.Address);

                try
                {
                    if (!xr.IsBosEmulPresent())
                    {
                        ServerLog.LogDebug(Level.Verbose, "{0} SolriZa Emulation is not present on client.", info);
                        return;
                    }

                    // The local client must be running before the group and registry lookups
                    // below.
                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    // The group is found from the device ID alone, unlike the Push methods, which
                    // also match name and user. The || short-circuits, so the root is opened only
                    // when a positive group id was found, and any value of 0 or less ends the
                    // method.
                    if (0 >= (cfgGroupId = Remoting.ConfigGroup_FindThinClientGroupId(xr.ID)) ||
                        0 >= (rootReg = Remoting.Reg_OpenRoot(cfgGroupId, true)))
                    {
                        ServerLog.LogDebug(Level.Verbose, "{0} Failed to find client ID.", info);
                        return;
                    }

                    // Path.Combine joins the two parts with a backslash on Windows, giving
                    // ClientRegistrationKey\SolrizaConfig. A failed create is only logged, because
                    // the method returns nothing.
                    if (0 >= (keyReg = Remoting.Reg_CreateKey(rootReg,
                        System.IO.Path.Combine(Resources.ClientRegistrationKey, "SolrizaConfig"))))
                    {
                        ServerLog.LogWarning("{0} Failed to register client plugin.", info);
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, info);
                }
            }
        }

        /// <summary>
        /// Both pull hooks report success without contacting the device.
        /// </summary>
        public bool PullPolicies(String host)
        {
            return true;
        }

        public bool PullConfig(String host)
        {
            return true;
        }

        /// <summary>
        /// Sends the user policy file into the logged-on user's temp folder. It needs the emulator
        /// present, a user logged on and a stored Solriza key for the group that matches device,
        /// name and user.
        /// </summary>
        public bool PushPolicies(String host)
        {
            int cfgGroupId, keyId;
            string username = String.Empty, saPath = String.Empty, polFile = String.Empty,
                dstPath = String.Empty;

            using (XtcRemoting xr = XtcRemoting.ConnectTo(host, 0))
            {
                if (xr == null)
                {
                    ServerLog.LogWarning("({0}) RPC connection failed.", host);
                    return false;
                }

                string info = String.Format("({0}, {1}) ", xr.Name, xr.Address);

                try
                {
                    if (!xr.IsBosEmulPresent())
                    {
                        ServerLog.LogDebug(Level.Verbose, "{0} SolriZa Emulation is not present on client.", info);
                        return false;
                    }

                    if (!xr.IsUserLoggedOn())
                    {
                        ServerLog.LogWarning("{0} Cannot push 5250 policies because no user is logged on.", info);
                        return false;
                    }

                    // The user name becomes part of the group lookup below, so groups can be
                    // matched per user as well as per device.
                    username = xr.GetActiveUserName();
                    if (String.IsNullOrWhiteSpace(saPath = xr.GetUserTempPath()))
                    {
                        ServerLog.LogWarning("{0} Failed to obtain destination path.", info);
                        return false;
                    }

                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    // Both ids must be positive. A group without a stored Solriza key ends the
                    // push here with only a verbose log entry.
                    if (0 >= (cfgGroupId = Remoting.ConfigGroup_FindGroupId(xr.ID, xr.Name, username)) ||
                        0 >= (keyId = Remoting.ClientCfg_FindExistingRegKey(cfgGroupId, Resources.SolrizaKey)))
                    {
                        ServerLog.LogDebug(Level.Verbose, "{0} Could not find 5250 policies.", info);
                        return false;
                    }

                    // Both the result and the name are checked, so an empty tmp name is treated
                    // like a failed generation.
                    if (!GeneratePolFile(keyId, out polFile) || String.IsNullOrWhiteSpace(polFile))
                    {
                        ServerLog.LogWarning("{0} Failed to generate 5250 policies.", info);
                        return false;
                    }
                    dstPath = System.IO.Path.Combine(saPath, Resources.SolrizaUserPolicyFile);
                    if (xr.SendFile(polFile, dstPath, true, true))
                    {
                        ServerLog.LogDebug("{0} Successfully pushed 5250 policies.", info);
                        return true;
                    }
                    // A failed send falls through to the false return after the finally block.
                    ServerLog.LogWarning("{0} Failed to push 5250 policies.", info);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, info);
                }
                finally
                {
                    // Cleanup temp files
                    try
                    {
                        // If generation never ran, polFile is still empty; File.Delete then throws
                        // ArgumentException, which the empty catch swallows.
                        System.IO.File.Delete(polFile);
                    }
                    catch { }
                }
            }
            return false;
        }

        public bool PushConfig(String host)
        {
            int cfgGroupId, keyId;
            string username = String.Empty, saPath = String.Empty, cfgFile = String.Empty,
                heren = String.Empty, dstPath = String.Empty;

            using (XtcRemoting xr = XtcRemoting.ConnectTo(host, 0))
            {
                if (xr == null)
                {
                    ServerLog.LogWarning("({0}) RPC connection failed.", host);
                    return false;
                }

                // Unlike PushPolicies, several early returns below produce no log entry, so a
                // silent false can come from the group lookup or from file generation.
                string info = String.Format("({0}, {1})", xr.Name, xr.Address);

                try
                {
                    if (!xr.IsBosEmulPresent())
                    {
                        ServerLog.LogDebug(Level.Verbose, "{0} SolriZa Emulation is not present on client.", info);
                        return false;
                    }

                    if (!xr.IsUserLoggedOn())
                    {
                        ServerLog.LogWarning("{0} Cannot push 5250 configuration because a user is not logged on.", info);
                        return false;
                    }

                    username = xr.GetActiveUserName();

                    if (!Remoting.Running)
                    {
                        Remoting.Start(true);
                    }

                    if (0 >= (cfgGroupId = Remoting.ConfigGroup_FindGroupId(xr.ID, xr.Name, username)) ||
                        0 >= (keyId = Remoting.ClientCfg_FindExistingRegKey(cfgGroupId, Resources.SolrizaKey)))
                    {
                        return false;
                    }

                    // The data is read from the main TCP/IP key but labelled with the user key
                    // path, so the file imports under the user key.
                    heren = Resources.SolrizaTcpipUserKey;
                    if (!GenerateCfgFile(keyId, heren, out cfgFile) || String.IsNullOrWhiteSpace(cfgFile))
                    {
                        return false;
                    }

                    // The temp path is fetched only after the file is generated, so if it fails
                    // here, the finally block still deletes that file.
                    if (String.IsNullOrWhiteSpace(saPath = xr.GetUserTempPath()))
                    {
                        ServerLog.LogWarning("{0} Failed to obtain destination path.", info);
                        return false;
                    }
                    dstPath = System.IO.Path.Combine(saPath,Resources.SolrizaConfigFile);

                    if (xr.SendFile(cfgFile, dstPath, true, true))
                    {
                        ServerLog.LogDebug("{0} Successfully pushed 5250 configuration.", info);
                        return true;
                    }
                    ServerLog.LogWarning("{0} Failed to push 5250 configuration.", info);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, info);
                }
                finally
                {
                    // Cleanup temp files
                    try
                    {
                        // As in PushPolicies, an empty cfgFile makes Delete throw, and the empty
                        // catch ignores it.
                        System.IO.File.Delete(cfgFile);
                    }
                    catch { }
                }
            }
            return false;
        }

        public bool ProcessStartup(String host)
        {
            return true;
        }

        public bool ProcessLogon(String host)
        {
            // Policies go first, and a failed policy push means the configuration is not sent.
            // Each push opens its own connection to the host.
            if (!PushPolicies(host))
            {
                return false;
            }

            if (!PushConfig(host))
            {
                return false;
            }

            return true;
        }

        public bool ProcessLogoff(String host)
        {
            return true;
        }

        public bool ProcessShutdown(String host)
        {
            return true;
        }
        #endregion
    }
}
