using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.Controls;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin
{
    public class RdpConfig : IMgrConsolePlugin
    {
        RdpSettings _settings = null;
        RemotingClient _remoting = RemotingClient.GetInstance();
        
        public static string _name = "RdpConfig";
        public static string _description = "Microsoft RDP Connection";

        public RdpConfig()
        {
        }
        
        public bool CanDo(MgrConsolePluginOperation op)
        {
            return true;
        }

        public void Copy(int srcId, string name, int dstId)
        {
            int srcRoot = -1;
            int srcKey = -1;
            int dstRoot = -1;
            int dstKey = -1;
            
            // Each handle is opened only after the previous one succeeded, so a failure at any
            // step leaves the later ones at -1 and returns before anything is copied. The
            // destination key is opened with true so it is created when missing.
            if(null == _remoting || 
                -1 == (srcRoot = _remoting.Reg_OpenRoot(srcId)) ||
                -1 == (dstRoot = _remoting.Reg_OpenRoot(dstId)) ||
                -1 == (srcKey = _remoting.Reg_OpenKey(srcRoot, Resources.CONNECTIONS_KEY + "\\" + name, false)) ||
                -1 == (dstKey = _remoting.Reg_OpenKey(dstRoot, Resources.CONNECTIONS_KEY + "\\" + name, true)))
                return;
        
            // The copy runs through the progress job by method name, so the argument array must
            // match Reg_DuplicateSubKeys in count and order: source key, destination key, then the
            // flag.
            ProgressForm.DoProgressJob("Copying RDP connection settings...", _remoting, "Reg_DuplicateSubKeys", new object[]{ srcKey, dstKey, true} );
        }
        
        public void Delete(int uid, string name)
        {
            int root = -1;
            int key = -1;
            int rmCons = -1;
            
            if(null == _remoting || 
               -1 == (root = _remoting.Reg_OpenRoot(uid)) ||
               -1 == (key = _remoting.Reg_OpenKey(root, Resources.CONNECTIONS_KEY + "\\" + name, false)))
                return;
            
            // The name is recorded under the removed-connections key before the delete. If that
            // key cannot be opened, the record is skipped and the delete still goes ahead.
            if(-1 != (rmCons = _remoting.Reg_OpenKey(root, Resources.REMOVED_CONNECTIONS_KEY, true))) 
            {
                // Opening with true creates a subkey named after the connection. The returned
                // handle is not kept, because only the key's existence is wanted.
                _remoting.Reg_OpenKey(rmCons, name, true);
            }

            ProgressForm.DoProgressJob("Deleting RDP connection settings...", _remoting, "Reg_DeleteKey", new object[]{key} );
        }
        
        public void Edit(IMgrConsole console, int uid, string connName)
        {
            int root = -1;
            System.Windows.Forms.DialogResult result = DialogResult.None;
            RdpCfgForm rdpForm = null;
            
            if (null == _remoting || -1 == (root = _remoting.Reg_OpenRoot(uid)))
                return;

            _settings = new RdpSettings(_remoting, root, connName);
            
            // Settings are loaded before the form is built, so the dialog opens showing the stored
            // values of the named connection.
            ProgressForm.DoProgressJob("Loading RDP Connection settings...", _settings, "GetSettings", null);
            
            rdpForm = new RdpCfgForm(_settings);
            result = rdpForm.ShowDialog();

            // Only OK saves. Cancel or closing the dialog drops every edit, although _settings
            // keeps the loaded object until the next Edit or New.
            if (result == DialogResult.OK)
                ProgressForm.DoProgressJob("Saving RDP Connection settings...", _settings, "SaveSettings", null);

        } //rdpConfig.Edit
        
        public ArrayList EnumerateConnections(int uid)
        {
            int root = -1;
            int key = -1;
            ClientConnection con = null;
            ArrayList conList = null;
            ArrayList clientConList = new ArrayList();

            // A missing root or connections key gives an empty list, never null, so callers such
            // as Exist can use the result directly.
            if (null == _remoting || -1 == (root = _remoting.Reg_OpenRoot(uid)) || -1 == (key = _remoting.Reg_OpenKey(root, Resources.CONNECTIONS_KEY, false)))
                return clientConList;
            
            if(-1 != root && -1 != key) 
            {
                conList = _remoting.Reg_EnumerateSubKeys(key);
                
                if (conList.Count > 0) 
                    foreach(string connName in conList)
                    {
                        clientConList.Add(new ClientConnection(_name, connName, uid));
                    }
            }
            return clientConList;
        }
        
        public bool Exist(int uid, string connName)
        {
            // The list holds ClientConnection objects, so Contains is called with a string against
            // those entries.
            return EnumerateConnections(uid).Contains(connName);
        }
        
        public string GetDescription()
        {
            return _description;
        }
        
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            // An icon type other than Large, Gray or Small gives null, so callers must handle a
            // missing image.
            switch(type) 
            {
                case MgrConsolePluginIconType.Large:    
                    return Resources.connection32.ToBitmap();
                case MgrConsolePluginIconType.Gray:
                    return Resources.connection32_alt.ToBitmap();
                case MgrConsolePluginIconType.Small:    
                    return Resources.connection16.ToBitmap();
                default:
                    return null;
            }
        }
        
        public string GetPluginName()
        {
            return _name;
        }
  
        public string GetPlatformName()
        {
            return "Windows";
        }
  
        public bool HasClient(int uid)
        {
            int root = -1;
            int key = -1;
            
            if (null != _remoting)
            {
                if (-1 != (root = _remoting.Reg_OpenRoot(uid)))
                {
                    // -1 is the failure value returned by Reg_OpenKey, the same value the other
                    // checks compare against.
                    int clientregroot = -1;                     
                    if (clientregroot != (key = _remoting.Reg_OpenKey(root, Resources.ClientRegistrationKey, false)))
                    {
                        // The client counts as registered only when a subkey named after this
                        // plugin exists under the client registration key.
                        if (-1 != _remoting.Reg_OpenKey(key, _name, false)) 
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
 
        public void New(IMgrConsole console, int uid)
        {
            
            int root = -1;
            System.Windows.Forms.DialogResult result = DialogResult.None;
            RdpCfgForm rdpForm = null;

            if(null == _remoting || -1 == (root = _remoting.Reg_OpenRoot(uid)))
                return;

            // The settings are built without a connection name, so the form starts without loading
            // any stored connection.
            _settings = new RdpSettings(_remoting, root);
            
            rdpForm = new RdpCfgForm(_settings);
            result = rdpForm.ShowDialog();
            
            if (result == DialogResult.OK) 
            {
                ProgressForm.DoProgressJob("Saving RDP Connection settings...", _settings, "SaveSettings", null);
            }
        }
    }
}
