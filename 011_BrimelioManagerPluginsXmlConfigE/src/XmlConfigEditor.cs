/*
 * Opens an editor window for an XML configuration object that is fetched through a shared remoting
 * client. HasClient and Edit both look the object up by uid and share the cached object and uid
 * fields, so a HasClient call made before Edit lets Edit reuse that lookup. The create, delete and
 * copy calls do nothing, and the capability checks give fixed answers. Main runs the same form on
 * its own for testing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.XmlConfigEditPlugin.Console;
using Brimelio.Manager.Plugins.XmlConfigEditPlugin.Properties;

namespace Brimelio.Manager.Plugins.XmlConfigEditPlugin
{
    [Serializable]
    public class XmlConfigEditor : IMgrConsolePlugin
    {
        #region IMgrConsolePlugin Interface Implementation

        protected RemotingClient rem;
        protected XmlConfigObject xmlConfigObject;
        /// <summary>
        /// Nullable, so before any lookup it equals no int uid and the first Edit always fetches.
        /// </summary>
        private int? xmlConfigUid;

        public const string PLUGIN_NAME = "XmlConfigEditor";
        public const string TITLE = "XML Config Registry";

        public XmlConfigEditor()
        {
            rem = RemotingClient.Instance;
        }

        #region IMGRPlugin
        
        public string GetPluginName() 
        {
            return PLUGIN_NAME;
        }
        
        public string GetDescription() 
        { 
            return TITLE; 
        }
        
        #endregion IMGRPlugin
        
        #region IMgrConsolePlugin

        public Image GetIcon(MgrConsolePluginIconType type) 
        { 
            return Resources.XmlRegEdit_32; 
        }

        public void New(IMgrConsole console, int uid) 
        { 
            //not used
        }
        
        public void Edit(IMgrConsole console, int uid, string name)
        {
            // xmlConfigObject is cached per plugin instance together with its uid, and is looked up
            // again when a different uid is passed; HasClient overwrites the cache on each call.
            if (xmlConfigObject == null || xmlConfigUid != uid)
            {
                xmlConfigObject = rem.XMLConfig_FindConfigObject(uid);
                xmlConfigUid = uid;
            }

            // A failed lookup leaves the cache null, so no window opens and the next Edit retries
            // even for the same uid.
            if (xmlConfigObject != null)
            {
                XmlConfigEditorForm form = new XmlConfigEditorForm(rem, xmlConfigObject);
                // Modeless form owned by the console, which must also implement IWin32Window or
                // the cast throws.
                form.Show((IWin32Window)console);
            }
        }
        
        public List<Brimelio.Manager.Common.ClientConnection> EnumerateConnections(int uid)
        {
            // Exactly one connection per uid, labelled with the plugin's constants.
            return new List<ClientConnection>() { new ClientConnection(PLUGIN_NAME, TITLE, uid) };
        }
        
        public void Delete(int uid, string name) 
        { 
            //not used
        }
        
        public void Copy(int srcid, string name, int dstid) 
        { 
            //not used
        }
        
        public bool Exists(int uid, string name)
        {
            return true;
        }
        
        public string GetPlatformName() 
        { 
            return "Debug"; 
        }
        
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Every operation reaches the default branch, so CanDo is false for all of them.
            switch (op)
            {
                default: 
                    return false;
            }
        }

        public bool HasClient(int uid)
        {
            xmlConfigUid = uid;
            // The assignment refreshes the cache that Edit checks, so a true result here means
            // Edit can open the form without another remote call.
            return (xmlConfigObject = rem.XMLConfig_FindConfigObject(uid)) != null;
        }

#endregion IMgrConsolePlugin

        #endregion

        #region Testing

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            RemotingClient rem = RemotingClient.CreateInstance(null, null, 0, null, null, true);
            // Fetches by a fixed string id via a different lookup than the uid-based one Edit
            // uses.
            XmlConfigObject xco = rem.XMLConfig_GetConfigObject("10z0050562db293");

            Application.Run(new XmlConfigEditorForm(rem, xco));
        }

        #endregion
    }
}
