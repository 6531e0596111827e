/*
 * Implements a console plugin that shows, read-only, the template details recorded on a device
 * under a fixed registry key. GetInfo is the one reader: it resets and refills four shared fields,
 * and Exists, CanDo, EnumerateConnections and New all rely on it, so each of them reads the device
 * again. New and Edit open the dialog with the values GetInfo has just stored. Delete removes the
 * whole template key, and Copy does nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.TemplateInfo
{
    public class ObderenTemplateInfo : IMgrConsolePlugin
    {
        #region Constants

        public const string PLUGIN_NAME = "ObderenTemplateInfo_v9";

        public const string DESCRIPTION = "Template Configuration";

        /// <summary>
        /// HasClient only checks that this key opens; template details are read from the deeper
        /// template key.
        /// </summary>
        public static readonly string BASE_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software";
        public static readonly string NXC_TEMPLATE_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template";

        public const string TEMPLATE_NAME_VALUE = "template_name";
        public const string TEMPLATE_UUID_VALUE = "template_uuid";
        public const string TEMPLATE_MANAGER_VERSION_VALUE = @"template_manager_version";
        public const string TEMPLATE_DATE_VALUE = @"date_applied";

        #endregion

        #region Data Members

        /// <summary>
        /// Singleton client taken when the plugin is created; every method sends its registry calls
        /// through it.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// These fields hold the result of the most recent GetInfo call and are overwritten by each
        /// later call.
        /// </summary>
        protected string templateName = "";
        protected string templateUuid = "";
        protected string templateManagerVersion = "";
        protected DateTime? dateApplied;

        #endregion

        #region Methods

        /// <summary>
        /// Fills the template fields from the device. It returns false when the root or key handle
        /// is not positive, or when template_name is missing or blank. The other three values are
        /// optional. Fields are reset first, so a value that is blank on the device stays empty.
        /// </summary>
        private bool GetInfo(int uid)
        {
            int hSession = -1;
            int hKey = -1;

            templateName = "";
            templateUuid = "";
            templateManagerVersion = "";
            dateApplied = null;

            if ((hSession = rem.Reg_OpenRoot(uid, false)) > 0 && (hKey = rem.Reg_OpenKey(hSession, NXC_TEMPLATE_KEY, false)) > 0)
            {
                RegistryValue  val = null;

                // A blank template_name means not a template.
                if ((val = rem.Reg_GetValue(hKey, TEMPLATE_NAME_VALUE)) != null && !string.IsNullOrWhiteSpace(val.String))
                    templateName = val.String.Trim();
                else
                    return false;

                // A blank 'template_uuid' is allowed.
                if ((val = rem.Reg_GetValue(hKey, TEMPLATE_UUID_VALUE)) != null && !string.IsNullOrWhiteSpace(val.String))
                    templateUuid = val.String.Trim();

                // A blank 'template_manager_version' is allowed.
                if ((val = rem.Reg_GetValue(hKey, TEMPLATE_MANAGER_VERSION_VALUE)) != null && !string.IsNullOrWhiteSpace(val.String))
                    templateManagerVersion = val.String.Trim();

                // A blank 'date_applied' is allowed.
                DateTime dt;
                // A date that does not parse leaves dateApplied null instead of failing the read.
                if ((val = rem.Reg_GetValue(hKey, TEMPLATE_DATE_VALUE)) != null && !string.IsNullOrWhiteSpace(val.String))
                    dateApplied = DateTime.TryParse(val.String.Trim(), out dt) ? dt : (DateTime?)null;

                return true;
            }

            return false;
        }

        #endregion

        #region IMgrConsolePlugin Members

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        /// <summary>
        /// SMALL and ALT_LARGE have their own images; any other type falls back to
        /// template_information32.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (type == MgrConsolePluginIconType.SMALL)
                return Resources.template_information16;

            if (type == MgrConsolePluginIconType.ALT_LARGE)
                return Resources.template_information32_alt;

            return Resources.template_information32;
        }

        /// <summary>
        /// Shows the dialog only when the device holds a template name, and otherwise returns
        /// without a message. A null dateApplied gives an empty string from ToString, which the
        /// form shows as blank.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            if (GetInfo(uid))
            {
                using (ObderenTemplateInfoForm edit = new ObderenTemplateInfoForm()
                {
                    TemplateName = templateName,
                    TemplateUuid = templateUuid,
                    TemplateManagerVersion = templateManagerVersion,
                    DateApplied = dateApplied.ToString()
                })
                    edit.ShowDialog(console);
            }
        }

        /// <summary>
        /// Editing opens the same read-only dialog, since nothing is written back.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string name = null)
        {
            New(console, uid);
        }

        /// <summary>
        /// Removes the template key through its handle; when the root or key does not open, nothing
        /// happens. The name argument is ignored.
        /// </summary>
        public void Delete(int uid, string name = null)
        {
            int hSession = -1, hKey = -1;
            if ((hSession = rem.Reg_OpenRoot(uid, false)) > 0 && (hKey = rem.Reg_OpenKey(hSession, NXC_TEMPLATE_KEY, false)) > 0)
                rem.Reg_DeleteKey(hKey);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            // Not supported.
        }

        /// <summary>
        /// Only EDIT is offered, and only for a device that holds a template.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            if (op == MgrConsolePluginOperation.EDIT && Exists(uid))
                return true;
            return false;
        }

        public bool HasClient(int uid)
        {
            int hSession = -1;
            if ((hSession = rem.Reg_OpenRoot(uid, false)) > 0)
                return rem.Reg_OpenKey(hSession, BASE_KEY, false) > 0;
            return false;
        }

        public bool Exists(int uid, string name = null)
        {
            return GetInfo(uid);
        }

        public string GetPlatformName()
        {
            return Linux_v9_Plugin.Properties.Resources.PlatformName;
        }

        /// <summary>
        /// Returns one connection named after the plugin when a template exists, or else an empty
        /// list, never null.
        /// </summary>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            if (Exists(uid))
                return new List<ClientConnection>()
                {
                    new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid)
                };
            else
                return new List<ClientConnection>();
        }

        #endregion
    }
}
