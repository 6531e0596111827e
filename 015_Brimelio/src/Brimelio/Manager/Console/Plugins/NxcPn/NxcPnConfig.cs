/*
 * Lets the management console create and edit connections for the pnconngui client, storing each
 * connection as registry values under a key the base class opens per uid and connection name. New
 * fills a PnConfig dialog with defaults, and Edit fills it from stored values through Load. After
 * either one, a dialog left Valid is written back by Save. Save also records the executable and
 * command line arguments used to start, edit and delete the connection. The explicit interface
 * members at the end pass straight to the inherited implementations.
 */
namespace Brimelio.Manager.Console.Plugins.NxcPn
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.Resources;
	using Brimelio.Manager.Common;
	using Brimelio.Manager.NxcApi;
	using CManager;

	/// <summary>
	/// Linux pn connection manager plugin
	/// </summary>
	public class NxcPnConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
	{
        public const string PLUGIN_NAME = "NxcPn";
        public const string NXC_TYPE = "PNRDP";
        /// <summary>
        /// Save writes this path as StartExe, PropertiesExe and DeleteExe, so each stored
        /// connection starts, edits and deletes through this one executable.
        /// </summary>
        public const string PNRDP_EXE_PATH = "/usr/X11R6/ProvisionNetworks/pnconngui";

        public NxcPnConfig() 
		{
			// Passes the plugin name and connection type to the base class.
			SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
		}

		public string GetPluginName()
		{
            return PLUGIN_NAME;
		}

		public string GetDescription()
		{
			return "Provision networks client";
		}

		public Image GetIcon(MgrConsolePluginIconType type)
		{
			Image f = null;
			// Every icon type other than ALT_LARGE gets the standard icon.
			if (type == MgrConsolePluginIconType.ALT_LARGE) 
			{
				f = FenteVia.Properties.Resources.pn32_alt;
			}
			else
			{
				f = FenteVia.Properties.Resources.pn32;
			}
			return f;
		}

		/// <summary>
		/// The dialog is modal, and nothing is written unless it ends Valid, so cancelling a new
		/// connection leaves the registry untouched.
		/// </summary>
		public void New(IMgrConsole console, int uid)
		{
			FenteVia.PnConfig dlgConfig = new FenteVia.PnConfig();
			
			// default values for a new connection
			dlgConfig.ConnectionName   = "myVWorkspace";
			dlgConfig.ReuseCredentials = false;
			dlgConfig.Protocol         = "HTTP";
			dlgConfig.Ssl              = false;
			dlgConfig.PromptApplication= true;
			// The default client name comes from the group that uid belongs to; see GetClientName.
			dlgConfig.ClientName       = GetClientName(uid);
			dlgConfig.WindowType       = 0;
			dlgConfig.Colors           = 0;
			
			dlgConfig.ShowDialog();

			if (dlgConfig.Valid) 
			{
				Save(dlgConfig, uid);
			}
		}

		/// <summary>
		/// Returns the display name of the thin client when uid is a thin client group and the
		/// client can be fetched by the group's QName; otherwise it returns the QName itself. An
		/// unknown uid, where UserGroup_Get returns null, gives an empty string.
		/// </summary>
		private string GetClientName(int uid)
		{
			string retVal = "";
			ThinClient tc = null;
			UserGroup  ug = Remoting.UserGroup_Get(uid);
			if (ug != null) 
			{
				if (ug.Type == GroupType.ThinClient)
				{
					tc = Remoting.ThinClient_Get(ug.QName);
					if (tc != null) 
					{
						retVal = tc.Name;
					}
					else
					{
						retVal = ug.QName;
					}
				}
				else
				{
					retVal = ug.QName;
				}
			}
			return retVal;

		}

		/// <summary>
		/// Loads the stored values into the dialog, shows it, and rewrites the connection only if
		/// the dialog ends Valid.
		/// </summary>
		public void Edit(IMgrConsole console, int uid, string name)
		{
			FenteVia.PnConfig dlgConfig = new FenteVia.PnConfig();
			Load(dlgConfig, uid, name);
			dlgConfig.ShowDialog();
			
			if (dlgConfig.Valid)
			{
				// Save writes under form.ConnectionName, which the user may have changed, so the
				// entry under the old name is removed first to avoid leaving it behind. If Save
				// then cannot open its key, the connection stays deleted.
				this.Delete(uid, name);
				Save(dlgConfig, uid);
			}
		}

		/// <summary>
		/// ConnectionName is set even when the key cannot be opened. A handle of zero or less skips
		/// every read, and the remaining fields keep whatever the new dialog holds.
		/// </summary>
		private void Load(FenteVia.PnConfig form, int uid, string name)
		{
			form.ConnectionName = name;

			int nKeyHandle = OpenConnectionKey(uid, name);
			if (nKeyHandle > 0) 
			{
				RegistryValue v;

				v = GetRegValue(nKeyHandle, "UserName");
				form.UserName = v.Sz;

				v = GetRegValue(nKeyHandle, "Password");
				// Save stores the password through CMCrypt.Encrypt, so it is decrypted here before
				// reaching the dialog.
				form.Password = CMCrypt.Decrypt(v.Sz);

				v = GetRegValue(nKeyHandle, "Domain");
				form.Domain = v.Sz;

				v = GetRegValue(nKeyHandle, "ReuseCredentials");
				// Save writes booleans as REG_DWORD values "1" or "0", and this is read back
				// through the Boolean accessor.
				form.ReuseCredentials = v.Boolean;

				v = GetRegValue(nKeyHandle, "Broker0");
				form.Broker0 = v.Sz;

				v = GetRegValue(nKeyHandle, "Protocol");
				form.Protocol = v.Sz;

				v = GetRegValue(nKeyHandle, "Port");
				form.Port = v.Sz;

				v = GetRegValue(nKeyHandle, "Nat");
				form.Nat = v.Boolean;

				v = GetRegValue(nKeyHandle, "Ssl");
				form.Ssl = v.Boolean;

				v = GetRegValue(nKeyHandle, "SslGateway");
				form.SslGateway = v.Sz;

				v = GetRegValue(nKeyHandle, "AccessDesktop");
				form.AccessDesktop = v.Boolean;

				v = GetRegValue(nKeyHandle, "AccessApplication");
				form.AccessApplication = v.Boolean;

				v = GetRegValue(nKeyHandle, "PromptApplication");
				form.PromptApplication = v.Boolean;

				v = GetRegValue(nKeyHandle, "ApplicationName");
				form.ApplicationName = v.Sz;

				v = GetRegValue(nKeyHandle, "WindowType");
				// WindowType and Colors are written as REG_DWORD from the integer's ToString and
				// read back as DWord.
				form.WindowType = v.DWord;

				v = GetRegValue(nKeyHandle, "Colors");
				form.Colors = v.DWord;

				v = GetRegValue(nKeyHandle, "OffScreenBackWin");
				form.OffScreenBackWin = false; // Note: hard coded since not in dlg

				v = GetRegValue(nKeyHandle, "ClientName");
				form.ClientName = v.Sz;

				v = GetRegValue(nKeyHandle, "DisableMouse");
				form.DisableMouse = v.Boolean;

				v = GetRegValue(nKeyHandle, "MapSound");
				form.MapSound = v.Boolean;

				v = GetRegValue(nKeyHandle, "MapDrives");
				form.MapDrives = v.Boolean;

				v = GetRegValue(nKeyHandle, "MapPorts");
				form.MapPorts = v.Boolean;

				v = GetRegValue(nKeyHandle, "MapSmartCards");
				form.MapSmartCards = v.Boolean;

				v = GetRegValue(nKeyHandle, "MapPrinters");
				form.MapPrinters = v.Boolean;

				v = GetRegValue(nKeyHandle, "EnableDragging");
				form.EnableDragging = v.Boolean;

				v = GetRegValue(nKeyHandle, "EnableAnimation");
				form.EnableAnimation = v.Boolean;

				v = GetRegValue(nKeyHandle, "EnableBackground");
				form.EnableBackground = v.Boolean;

				v = GetRegValue(nKeyHandle, "EnableBitmapCaching");
				form.EnableBitmapCaching = v.Boolean;

				v = GetRegValue(nKeyHandle, "EnableTheme");
				form.EnableTheme = v.Boolean;
			}
		}

		/// <summary>
		/// Unlike Load, this passes true as the third argument to OpenConnectionKey. A handle of
		/// zero or less skips every write without any error.
		/// </summary>
		private void Save(FenteVia.PnConfig form, int uid)
		{
			string sName = form.ConnectionName;

			int nKeyHandle = OpenConnectionKey(uid, sName, true);
			if (nKeyHandle > 0) 
			{
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "UserName", form.UserName);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Password", CMCrypt.Encrypt(form.Password));
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Domain", form.Domain);
				// Every boolean field is written in the same "1" or "0" REG_DWORD form that Load
				// reads through Boolean.
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "ReuseCredentials", form.ReuseCredentials ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Broker0", form.Broker0);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Protocol", form.Protocol);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Port", form.Port);
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "Nat", form.Nat ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "Ssl", form.Ssl ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "SslGateway", form.SslGateway);
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "AccessDesktop", form.AccessDesktop ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "AccessApplication", form.AccessApplication ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "PromptApplication", form.PromptApplication ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "ApplicationName", form.ApplicationName);

				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "WindowType", form.WindowType.ToString());
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "Colors", form.Colors.ToString());
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "OffScreenBackWin", form.OffScreenBackWin ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "ClientName", form.ClientName);
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "DisableMouse", form.DisableMouse ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "MapSound", form.MapSound ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "MapDrives", form.MapDrives ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "MapPorts", form.MapPorts ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "MapSmartCards", form.MapSmartCards ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "MapPrinters", form.MapPrinters ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "EnableDragging", form.EnableDragging ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "EnableAnimation", form.EnableAnimation ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "EnableBackground", form.EnableBackground ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "EnableBitmapCaching", form.EnableBitmapCaching ? "1" : "0");
				SetRegValue(nKeyHandle, RegistryValue.REG_DWORD, "EnableTheme", form.EnableTheme ? "1" : "0");

				// quote the name for the single-quoted command line arguments
				string sQuotedName = (sName ?? "").Replace("'", "'\\''");

				// Description keeps the raw name. The argument values wrap the escaped name in
				// single quotes. For example, O'Brien becomes 'O'\''Brien', which closes the
				// quote, adds an escaped quote and reopens it. A null name becomes ''.
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "Description", sName);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "DeleteCmdLineArgs", "-d '" + sQuotedName + "'");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "DeleteExe", PNRDP_EXE_PATH);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "PropertiesCmdLineArgs", "-e '" + sQuotedName + "'");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "PropertiesExe", PNRDP_EXE_PATH);
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "StartCmdLineArgs", "-s '" + sQuotedName + "'");
				SetRegValue(nKeyHandle, RegistryValue.REG_SZ, "StartExe", PNRDP_EXE_PATH);

			}
		}

		#region interface implementation

		/// <summary>
		/// Each explicit interface member below forwards to the inherited base class member of the
		/// same name and adds no logic of its own.
		/// </summary>
		string IMgrConsolePlugin.GetPlatformName()
		{
			return GetPlatformName();
		}

		List<ClientConnection> IMgrConsolePlugin.EnumerateConnections(int a)
		{
			return EnumerateConnections(a);
		}

		void IMgrConsolePlugin.Delete(int a, string b)
		{
			Delete(a, b);
		}

		void IMgrConsolePlugin.Copy(int a, string b, int c)
		{
			Copy(a, b, c);
		}
		
		bool IMgrConsolePlugin.Exists(int a, string b)
		{
			return Exists(a, b);
		}

		bool IMgrConsolePlugin.HasClient(int a)
		{
			return HasClient(a);
		}

		/// <summary>
		/// The uid and operation pass unchanged to the base class CanDo.
		/// </summary>
		bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation a)
		{
			return CanDo(uid, a);
		}

		#endregion
	}
}
