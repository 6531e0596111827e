using System;
using System.Windows.Forms;

using System.Drawing;
using System.IO;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Controls;
using Brimelio.Manager.Console.Plugins.ObderenRdpPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.ObderenRdpPlugin
{
    /// <summary>
    /// Console plugin for RDP connections stored under the connections key of a client's remote
    /// registry; each connection is one subkey named after it.
    /// </summary>
    public class ObderenRdpConfig : IMgrConsolePlugin
    {
        public static String _name = "ObderenRdpConfig";
        public static String _description = "RDP Connection";

        RemotingClient _remoting = RemotingClient.GetInstance();
		ObderenRdpSettings _settings;

        #region IMgrConsolePlugin Members

        public bool CanDo(MgrConsolePluginOperation op)
        {
            return true;
        }

        public void Copy(Int32 srcId, String name, Int32 dstId)
        {
            Int32 hSrcRoot = -1;
            Int32 hDstRoot = -1;
            Int32 hSrcKey = -1;
            Int32 hDstKey = -1;
            // The chain stops at the first handle that comes back as -1, so later keys are never
            // opened. The destination key is opened with the create flag, the source key without
            // it.
            if ((null == _remoting) ||
			    -1 == (hSrcRoot = _remoting.Reg_OpenRoot(srcId)) ||
				-1 == (hDstRoot = _remoting.Reg_OpenRoot(dstId)) ||
				-1 == (hSrcKey = _remoting.Reg_OpenKey(hSrcRoot, Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name), false)) ||
				-1 == (hDstKey = _remoting.Reg_OpenKey(hDstRoot, Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name), true)))
            {
                return;
            }
            // The duplication runs through the progress form by method name, so renaming
            // Reg_DuplicateSubKeys on the remoting client breaks copying without a compile error.
            ProgressForm.DoProgressJob("Copying RDP connection settings...", _remoting, "Reg_DuplicateSubKeys", new object[] { hSrcKey, hDstKey, true });
        }

        public void Delete(Int32 uid, String name)
        {
            Int32 hRoot = -1;
            Int32 hKey = -1;
            // If the connection key cannot be opened, nothing is deleted and no error is reported.
            if ((null == _remoting) ||
			    -1 == (hRoot = _remoting.Reg_OpenRoot(uid)) ||
				-1 == (hKey = _remoting.Reg_OpenKey(hRoot, Path.Combine(Resources.RDESKTOP_CONNECTIONS_KEY, name), false)))
            {
                return;
            }
            ProgressForm.DoProgressJob("Deleting RDP connection settings...", _remoting, "Reg_DeleteKey", new object[] { hKey });
        }

        public void Edit(IMgrConsole console, Int32 uid, String connName)
        {
            Int32 hRoot = -1;
            if ((null == _remoting) ||
				-1 == (hRoot = _remoting.Reg_OpenRoot(uid)))
            {
                return;
            }
			// The settings object is kept in a field, so it is replaced on each New or Edit call.
			_settings = new ObderenRdpSettings(_remoting, hRoot, connName);
            // Values are loaded before the form opens, so the dialog shows what is stored on the
            // client.
            ProgressForm.DoProgressJob("Loading RDP Connection settings...", _settings, "GetSettings", null);
			ObderenRdpCfgForm cfgForm = new ObderenRdpCfgForm(_settings);
			DialogResult result = cfgForm.ShowDialog();
			// Settings are written only when the dialog returns OK; Cancel leaves the registry
			// untouched.
			if (result == DialogResult.OK)
			{
				ProgressForm.DoProgressJob("Saving RDP Connection settings...", _settings, "SaveSettings", null);
			}
        }

        public System.Collections.ArrayList EnumerateConnections(Int32 uid)
        {
            Int32 hRoot = -1;
            Int32 hKey = -1;
            System.Collections.ArrayList values = null;
            System.Collections.ArrayList retList = new System.Collections.ArrayList();
            if ((null == _remoting) ||
				-1 == (hRoot = _remoting.Reg_OpenRoot(uid)) ||
				-1 == (hKey = _remoting.Reg_OpenKey(hRoot, Resources.RDESKTOP_CONNECTIONS_KEY, false)))
            {
                return retList;
            }
            values = _remoting.Reg_EnumerateSubKeys(hKey);
            // The subkey names become the connection names shown for this client.
            if (values.Count > 0)
            {
                foreach (String value in values)
                {
                    retList.Add(new ClientConnection(_name, value, uid));
                }
            }
            return retList;
        }

        public Boolean Exist(Int32 uid, String connName)
        {
            System.Collections.ArrayList connections = EnumerateConnections(uid);
            if (connections.Count > 0)
            {
                // The list holds ClientConnection objects, so this Contains call compares them
                // against a String.
                return connections.Contains(connName);
            }
            return false;
        }
		
        public String GetDescription()
        {
            return _description;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                case MgrConsolePluginIconType.Plugin32:
                    return Resources.connection32.ToBitmap();
                case MgrConsolePluginIconType.Plugin32Alt:
                    return Resources.connection32_alt.ToBitmap();
                case MgrConsolePluginIconType.Plugin16:
                    return Resources.connection16.ToBitmap();
            }
            return null;
        }

        public String GetPluginName()
        {
            return _name;
        }

        public String GetPlatformName()
        {
            return "Linux";
        }

        public Boolean HasClient(Int32 uid)
        {
            Int32 hRoot = -1;
            Int32 hKey = -1;
            // A client counts as having this plugin only when its rdesktop key can be opened.
            if ((null == _remoting) ||
				-1 == (hRoot = _remoting.Reg_OpenRoot(uid)) ||
				-1 == (hKey = _remoting.Reg_OpenKey(hRoot, Resources.RDESKTOP_KEY, false)))
            {
                return false;
            }
            return true;
        }

        public void New(IMgrConsole console, Int32 uid)
        {
            Int32 hRoot = -1;
            if ((null == _remoting) ||
				-1 == (hRoot = _remoting.Reg_OpenRoot(uid)))
            {
                return;
            }
			// The two-argument constructor leaves Connection empty until the form fills it in.
			_settings = new ObderenRdpSettings(_remoting, hRoot);
			ObderenRdpCfgForm cfgForm = new ObderenRdpCfgForm(_settings);
			DialogResult result = cfgForm.ShowDialog();
			if (result == DialogResult.OK)
			{
				ProgressForm.DoProgressJob("Saving RDP Connection settings...", _settings, "SaveSettings", null);
			}
        }

        #endregion
    }
}
