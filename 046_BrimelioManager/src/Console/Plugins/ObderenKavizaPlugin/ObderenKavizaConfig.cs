/*
 * Console plugin that manages Kaviza connections stored in a remote client's registry through the
 * shared RemotingClient. Each operation first opens the client's root with Reg_OpenRoot and then a
 * key under the connections path, treating -1 from either as failure and returning quietly. New
 * and Edit build an ObderenKavizaSettings bound to that root, show ObderenKavizaCfgForm on it, and
 * save only when the dialog returns OK; Edit loads the stored values first. Registry jobs run
 * through ProgressForm.DoProgressJob, which gets the target object and a method name as a string.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Plugins.ObderenKavizaPlugin.Properties;
using Brimelio.Manager.Console.Controls;
using System.Collections;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Console.Plugins.ObderenKavizaPlugin
{
    public class ObderenKavizaConfig : IMgrConsolePlugin
    {
        public static string _name = "ObderenKavizaConfig";
        public static string _description = "Kaviza Connection";

        private ObderenKavizaSettings _settings;
        /// <summary>
        /// Obtained once per plugin instance; every operation checks it for null before use.
        /// </summary>
        private RemotingClient _remoting = RemotingClient.GetInstance();

        #region Constructors
        public ObderenKavizaConfig()
        {
            // Empty constructor.
        }
        #endregion

        #region IMgrConsolePlugin methods
        #region Public Methods
        /// <summary>
        /// Reports every operation as supported, whatever op is passed.
        /// </summary>
        public bool CanDo(MgrConsolePluginOperation op)
        {
            return true;
        }

        public void Copy(int srcId, string name, int dstId)
        {
            int rootSrc = -1;
            int srcKey = -1;
            int rootDst = -1;
            int dstKey = -1;

            // The checks short-circuit: the first -1 skips the rest and nothing is copied. The
            // source key is opened with false and the destination with true, the same flag
            // SaveSettings passes when it writes.
            if (_remoting == null ||
                (-1 == (rootSrc = _remoting.Reg_OpenRoot(srcId))) ||
                (-1 == (rootDst = _remoting.Reg_OpenRoot(dstId))) ||
                (-1 == (srcKey = _remoting.Reg_OpenKey(rootSrc, System.IO.Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name), false))) ||
                (-1 == (dstKey = _remoting.Reg_OpenKey(rootDst, System.IO.Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name), true))))
            {
                return;
            }

            // The remoting method is named by string with arguments source key, destination key
            // and true, so this order must match Reg_DuplicateSubKeys.
            ProgressForm.DoProgressJob("Copying Kaviza connection settings...", _remoting, "Reg_DuplicateSubKeys", new object[] { srcKey, dstKey, true });
        }

        public void Delete(int uid, string name)
        {
            int rootUid = -1;
            int key = -1;

            if (_remoting == null ||
                (-1 == (rootUid = _remoting.Reg_OpenRoot(uid))) ||
                (-1 == (key = _remoting.Reg_OpenKey(rootUid, System.IO.Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name), false))))
            {
                return;
            }

            // Deletes the connection's own key, found by name under the connections path; a name
            // whose key cannot be opened returns before any job runs.
            ProgressForm.DoProgressJob("Deleting Kaviza connection settings...", _remoting, "Reg_DeleteKey", new object[] { key });
        }

        public void Edit(IMgrConsole console, int uid, string connName)
        {
            int rootUid = -1;
            ObderenKavizaCfgForm cfgForm = null;
            DialogResult res = DialogResult.None;

            if (_remoting == null ||
                (-1 == (rootUid = _remoting.Reg_OpenRoot(uid))))
            {
                return;
            }

            // Bound to the opened root and the given name, and loaded before the dialog so the
            // form shows stored values.
            _settings = new ObderenKavizaSettings(_remoting, rootUid, connName);
            // Methods are named by string here and below, so renaming GetSettings or SaveSettings
            // in ObderenKavizaSettings is not caught at compile time.
            ProgressForm.DoProgressJob("Loading Kaviza Connection settings...", _settings, "GetSettings", null);

            cfgForm = new ObderenKavizaCfgForm(_settings);

            // The form edits _settings in place; Cancel leaves the remote registry untouched.
            res = cfgForm.ShowDialog();

            if (res == DialogResult.OK)
            {
                ProgressForm.DoProgressJob("Saving Kaviza Connection settings...", _settings, "SaveSettings", null);
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when the remoting client, root or connections key is
        /// unavailable; otherwise one ClientConnection per subkey name, tagged with this plugin's
        /// name and the uid.
        /// </summary>
        public ArrayList EnumerateConnections(int uid)
        {
            int rootUid = -1;
            int key = -1;
            ArrayList aConns = null;
            ArrayList aRet = new ArrayList();

            if (_remoting == null ||
                (-1 == (rootUid = _remoting.Reg_OpenRoot(uid))) ||
                (-1 == (key = _remoting.Reg_OpenKey(rootUid, Resources.KAVIZA_CONNECTIONS_KEY, false))))
            {
                return aRet;
            }

            aConns = _remoting.Reg_EnumerateSubKeys(key);

            if (aConns.Count > 0)
            {
                foreach (string name in aConns)
                {
                    aRet.Add(new ClientConnection(ObderenKavizaConfig._name, name, uid));
                }
            }

            return aRet;

        }

        /// <summary>
        /// Built on EnumerateConnections, so an unreachable client or missing connections key gives
        /// false.
        /// </summary>
        public bool Exist(int uid, string connName)
        {
            ArrayList aConns = EnumerateConnections(uid);

            return (aConns.Count > 0) ?
                aConns.Contains(connName) :
                false;
        }

        public string GetDescription()
        {
            return _description;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                case MgrConsolePluginIconType.Large:
                    return Resources.connection32.ToBitmap();

                case MgrConsolePluginIconType.Large_Alt:
                    return Resources.connection32_alt.ToBitmap();

                case MgrConsolePluginIconType.Small:
                    return Resources.connection16.ToBitmap();

                // Tiny and any unlisted type yield no image, so callers must accept null.
                case MgrConsolePluginIconType.Tiny:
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
            return "Linux";
        }

        /// <summary>
        /// True only when the remoting client exists and both the root and the Kaviza key open; any
        /// -1 along the way gives false.
        /// </summary>
        public bool HasClient(int uid)
        {
            int rootUid = -1;

            if ((null != _remoting) &&
                (-1 != (rootUid = _remoting.Reg_OpenRoot(uid))) &&
                (-1 != _remoting.Reg_OpenKey(rootUid, Resources.KAVIZA_KEY, false)))
            {
                return true;
            }

            return false;
        }

        public void New(IMgrConsole console, int uid)
        {
            int rootUid = -1;
            ObderenKavizaCfgForm cfgForm = null;
            DialogResult res = DialogResult.None;

            if (_remoting == null ||
                (-1 == (rootUid = _remoting.Reg_OpenRoot(uid))))
            {
                return;
            }

            // Unlike Edit, nothing is loaded: the form starts from the class defaults, including
            // the connection name kaviza, which the user can change before saving.
            _settings = new ObderenKavizaSettings(_remoting, rootUid);
            cfgForm = new ObderenKavizaCfgForm(_settings);

            res = cfgForm.ShowDialog();

            if (res == DialogResult.OK)
            {
                ProgressForm.DoProgressJob("Saving Kaviza Connection settings...", _settings, "SaveSettings", null);
            }
        }
        #endregion
        #endregion
    }
}
