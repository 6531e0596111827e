/*
 * Holds one client's Imprivata configuration as properties, each tagged with a RegistryValueInfo
 * attribute that names a value under REGKEY_PATH in the per-client registry store reached through
 * DBRegHelper. SaveToDatabase and LoadFromDatabase walk those properties through TypeDescriptor,
 * so a new property with the attribute is written and read with no further code, converted by its
 * type and the attribute's ValueKind. Clone and Equals list the properties by hand, so a new
 * property must be added to both. Each field starts at the value its DefaultValue attribute shows,
 * and loading leaves that value in place when the store has no entry for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin
{
	public class ImprivataSettings
	{
		/// <summary>
		/// Path.Combine joins with the platform separator, so on Windows this is SYSTEM_REGKEY with
		/// one more level, Imprivata, below it.
		/// </summary>
		public static readonly string REGKEY_PATH = Path.Combine("sessions.conf", "HKEY_LOCAL_MACHINE\\Software\\10ZiG\\Imprivata");

		/// <summary>
		/// Written as a literal, not built with Path.Combine; the console plugins' HasClient checks
		/// only whether this key exists.
		/// </summary>
		public const string SYSTEM_REGKEY = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\10ZiG";

		protected string description = "Imprivata";

		protected bool startOnBoot;

		protected string bootstrapUrl = "";

		protected bool rejectUnauthorized;

		protected bool useScAsPx = true;

		protected bool virtualChannel;

		protected bool useInternalCitrixBrowse = true;

		protected bool debug;

		protected string rfIDeasTPBCount = "default";

		protected string rfIDeasLPBCount = "default";

		protected string passwordText = "Use your password";

		protected string passwordHelp = "Forgot password?";

		protected string proxCardText = "Tap your badge";

		protected string proxCardImage = "/usr/imprivata/proxcard.png";

		protected string coBranding = "/usr/imprivata/banner.png";

		protected string background = "/usr/imprivata/wallpaper.png";

		protected string wallpaper = "";

		protected string wmMode = "";

		protected string guiWebRoot = "/tmp/proveidwebroot";

		protected string guiCommandLine = "/usr/imprivata/proveidgui http://localhost:3812/proveid_gui";

		protected int guiWsPort = 3812;

		/// <summary>
		/// Picks whose registry store is used; it has no RegistryValueInfo attribute, so it is
		/// never written or read as a value, and 0 means no client is set.
		/// </summary>
		public int UID { get; set; } = 0;

		/// <summary>
		/// Browsable(false) hides it from a property grid, but it still carries the attribute and
		/// is saved and loaded like the rest.
		/// </summary>
		[Browsable(false)]
		[RegistryValueInfo("Description", RegistryValueKind.String)]
		[DefaultValue("Imprivata")]
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// A bool stored with ValueKind String is written by ConfigBool.ToNxcString and read back
		/// through regValue.Boolean.
		/// </summary>
		[RegistryValueInfo("StartOnBoot", RegistryValueKind.String)]
		[Description("Enable Imprivata OneSign")]
		[DefaultValue(false)]
		public bool StartOnBoot
		{
			get
			{
				return startOnBoot;
			}
			set
			{
				startOnBoot = value;
			}
		}

		[RegistryValueInfo("BootstrapUrl", RegistryValueKind.String)]
		[Description("Server Address:")]
		[DefaultValue("")]
		public string BootstrapUrl
		{
			get
			{
				return bootstrapUrl;
			}
			set
			{
				bootstrapUrl = value;
			}
		}

		[RegistryValueInfo("RejectUnauthorized", RegistryValueKind.String)]
		[Description("Reject unverified certificate")]
		[DefaultValue(false)]
		public bool RejectUnauthorized
		{
			get
			{
				return rejectUnauthorized;
			}
			set
			{
				rejectUnauthorized = value;
			}
		}

		[RegistryValueInfo("UseScAsPx", RegistryValueKind.String)]
		[Description("Use Smart card as Proximity card")]
		[DefaultValue(true)]
		public bool UseScAsPx
		{
			get
			{
				return useScAsPx;
			}
			set
			{
				useScAsPx = value;
			}
		}

		[RegistryValueInfo("VirtualChannel", RegistryValueKind.String)]
		[Description("Enable Imprivata Virtual Channel")]
		[DefaultValue(false)]
		public bool VirtualChannel
		{
			get
			{
				return virtualChannel;
			}
			set
			{
				virtualChannel = value;
			}
		}

		[RegistryValueInfo("UseInternalCitrixBrowse", RegistryValueKind.String)]
		[Description("Internal Citrix StoreWeb/PNAgent API")]
		[DefaultValue(true)]
		public bool UseInternalCitrixBrowse
		{
			get
			{
				return useInternalCitrixBrowse;
			}
			set
			{
				useInternalCitrixBrowse = value;
			}
		}

		[RegistryValueInfo("Debug", RegistryValueKind.String)]
		[Description("Generate Debug logs")]
		[DefaultValue(false)]
		public bool Debug
		{
			get
			{
				return debug;
			}
			set
			{
				debug = value;
			}
		}

		[RegistryValueInfo("RFIDeasTPBCount", RegistryValueKind.String)]
		[Description("RFIDeas reader TPBC:")]
		[DefaultValue("default")]
		public string RFIDeasTPBCount
		{
			get
			{
				return rfIDeasTPBCount;
			}
			set
			{
				// An empty value becomes "default", the same text as the field's initial value and
				// its DefaultValue, so the stored value never goes blank through this setter.
				rfIDeasTPBCount = (value.IsEmpty() ? "default" : value);
			}
		}

		[RegistryValueInfo("RFIDeasLPBCount", RegistryValueKind.String)]
		[Description("RFIDeas reader LPBC:")]
		[DefaultValue("default")]
		public string RFIDeasLPBCount
		{
			get
			{
				return rfIDeasLPBCount;
			}
			set
			{
				// Same mapping as RFIDeasTPBCount: an empty value is stored as "default".
				rfIDeasLPBCount = (value.IsEmpty() ? "default" : value);
			}
		}

		[RegistryValueInfo("PasswordText", RegistryValueKind.String)]
		[Description("Password Text (max 32 chars):")]
		[DefaultValue("Use your password")]
		public string PasswordText
		{
			get
			{
				return passwordText;
			}
			set
			{
				passwordText = value;
			}
		}

		[RegistryValueInfo("PasswordHelp", RegistryValueKind.String)]
		[Description("Password Help (max 32 chars):")]
		[DefaultValue("Forgot password?")]
		public string PasswordHelp
		{
			get
			{
				return passwordHelp;
			}
			set
			{
				passwordHelp = value;
			}
		}

		[RegistryValueInfo("ProxCardText", RegistryValueKind.String)]
		[Description("Proximity Card Text (max 32 chars):")]
		[DefaultValue("Tap your badge")]
		public string ProxCardText
		{
			get
			{
				return proxCardText;
			}
			set
			{
				proxCardText = value;
			}
		}

		[RegistryValueInfo("ProxCardImage", RegistryValueKind.String)]
		[Description("Proximity Card Image:")]
		[DefaultValue("/usr/imprivata/proxcard.png")]
		public string ProxCardImage
		{
			get
			{
				return proxCardImage;
			}
			set
			{
				proxCardImage = value;
			}
		}

		[RegistryValueInfo("CoBranding", RegistryValueKind.String)]
		[Description("Header Logo Image:")]
		[DefaultValue("/usr/imprivata/banner.png")]
		public string CoBranding
		{
			get
			{
				return coBranding;
			}
			set
			{
				coBranding = value;
			}
		}

		[RegistryValueInfo("Background", RegistryValueKind.String)]
		[Description("Wallpaper Image:")]
		[DefaultValue("/usr/imprivata/wallpaper.png")]
		public string Background
		{
			get
			{
				return background;
			}
			set
			{
				background = value;
			}
		}

		/// <summary>
		/// Stored under the value name WALLPAPER, apart from Background, which is stored under
		/// Background.
		/// </summary>
		[Browsable(false)]
		[RegistryValueInfo("WALLPAPER", RegistryValueKind.String)]
		[DefaultValue("")]
		public string Wallpaper
		{
			get
			{
				return wallpaper;
			}
			set
			{
				wallpaper = value;
			}
		}

		[Browsable(false)]
		[RegistryValueInfo("WM_MODE", RegistryValueKind.String)]
		[DefaultValue("")]
		public string WM_MODE
		{
			get
			{
				return wmMode;
			}
			set
			{
				wmMode = value;
			}
		}

		[Browsable(false)]
		[RegistryValueInfo("GuiWebRoot", RegistryValueKind.String)]
		[DefaultValue("/tmp/proveidwebroot")]
		public string GuiWebRoot
		{
			get
			{
				return guiWebRoot;
			}
			set
			{
				guiWebRoot = value;
			}
		}

		[Browsable(false)]
		[RegistryValueInfo("GuiCommandLine", RegistryValueKind.String)]
		[DefaultValue("/usr/imprivata/proveidgui http://localhost:3812/proveid_gui")]
		public string GuiCommandLine
		{
			get
			{
				return guiCommandLine;
			}
			set
			{
				guiCommandLine = value;
			}
		}

		/// <summary>
		/// The only property stored as a DWord: saved as decimal text (3812 gives "3812") and
		/// loaded through regValue.DWord. The port inside GuiCommandLine is plain text and does not
		/// follow this value.
		/// </summary>
		[Browsable(false)]
		[RegistryValueInfo("GuiWsPort", RegistryValueKind.DWord)]
		[DefaultValue(3812)]
		public int GuiWsPort
		{
			get
			{
				return guiWsPort;
			}
			set
			{
				guiWsPort = value;
			}
		}

		public ImprivataSettings()
		{
		}

		public ImprivataSettings(int uid)
		{
			UID = uid;
		}

		/// <summary>
		/// UID goes through the constructor and each attributed property is copied by hand. The
		/// RFIDeas setters run again here but see the source's values, which are already non-empty.
		/// </summary>
		public object Clone()
		{
			return new ImprivataSettings(UID)
			{
				Description = Description,
				StartOnBoot = StartOnBoot,
				BootstrapUrl = BootstrapUrl,
				RejectUnauthorized = RejectUnauthorized,
				UseScAsPx = UseScAsPx,
				VirtualChannel = VirtualChannel,
				UseInternalCitrixBrowse = UseInternalCitrixBrowse,
				Debug = Debug,
				RFIDeasTPBCount = RFIDeasTPBCount,
				RFIDeasLPBCount = RFIDeasLPBCount,
				PasswordText = PasswordText,
				PasswordHelp = PasswordHelp,
				ProxCardText = ProxCardText,
				ProxCardImage = ProxCardImage,
				CoBranding = CoBranding,
				Background = Background,
				GuiWebRoot = GuiWebRoot,
				GuiCommandLine = GuiCommandLine,
				GuiWsPort = GuiWsPort,
				Wallpaper = Wallpaper,
				WM_MODE = WM_MODE
			};
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is ImprivataSettings))
			{
				return false;
			}
			// After the type test, the as cast cannot give null, so this calls the typed overload
			// below.
			return Equals(obj as ImprivataSettings);
		}

		public bool Equals(ImprivataSettings other)
		{
			if (other == null)
			{
				return false;
			}
			// Description and BootstrapUrl compare ignoring case; UID and every other property
			// must match exactly.
			if (UID.Equals(other.UID) && Description.EqualsIgnoreCase(other.Description) && StartOnBoot.Equals(other.StartOnBoot) && BootstrapUrl.EqualsIgnoreCase(other.BootstrapUrl) && RejectUnauthorized.Equals(other.RejectUnauthorized) && UseScAsPx.Equals(other.UseScAsPx) && VirtualChannel.Equals(other.VirtualChannel) && UseInternalCitrixBrowse.Equals(other.UseInternalCitrixBrowse) && Debug.Equals(other.Debug) && RFIDeasTPBCount.Equals(other.RFIDeasTPBCount) && RFIDeasLPBCount.Equals(other.RFIDeasLPBCount) && PasswordText.Equals(other.PasswordText) && PasswordHelp.Equals(other.PasswordHelp) && ProxCardText.Equals(other.ProxCardText) && ProxCardImage.Equals(other.ProxCardImage) && CoBranding.Equals(other.CoBranding) && Background.Equals(other.Background) && GuiWebRoot.Equals(other.GuiWebRoot) && GuiCommandLine.Equals(other.GuiCommandLine) && GuiWsPort.Equals(other.GuiWsPort) && Wallpaper.Equals(other.Wallpaper))
			{
				return WM_MODE.Equals(other.WM_MODE);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// A uid of 0 or less falls back to UID: with UID 7, SaveToDatabase() writes under 7 and
		/// SaveToDatabase(3) writes under 3. Returns false when neither is positive, when the root
		/// key can't be opened or created, or when an exception is caught.
		/// </summary>
		public bool SaveToDatabase(int uid = -1)
		{
			if (uid <= 0)
			{
				if (UID <= 0)
				{
					return false;
				}
				uid = UID;
			}

			try
			{
				// create: true makes the key when it is missing; an ID of 0 or less means it could
				// not be had.
				int rootRegID = DBRegHelper.OpenRegKey(uid, REGKEY_PATH, create: true);
				if (rootRegID <= 0)
				{
					return false;
				}

				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
				foreach (PropertyDescriptor prop in properties)
				{
					object value = null;
					RegistryValueInfoAttribute rvia = prop.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
					// Properties without the attribute, such as UID, are skipped; so is a null
					// value, which leaves whatever the store already holds for that name.
					if (rvia == null || (value = prop.GetValue(this)) == null)
					{
						continue;
					}

					int parentRegID = rootRegID;
					// A non-empty KeyPath puts the value in a subkey of REGKEY_PATH; if that
					// subkey can't be opened, the write below falls back to the root key.
					if (!rvia.KeyPath.IsEmpty())
					{
						parentRegID = DBRegHelper.OpenRegKey(uid, Path.Combine(REGKEY_PATH, rvia.KeyPath), create: true);
					}

					// A type none of the branches below handle is written as this empty string.
					string _value = "";
					if (prop.PropertyType == typeof(bool))
					{
						// The attribute's ValueKind picks the text form: ToIntString for DWord,
						// ToNxcString for anything else.
						_value = (rvia.ValueKind == RegistryValueKind.DWord) ? ConfigBool.ToIntString((bool)value) : ConfigBool.ToNxcString((bool)value);
					}
					else if (prop.PropertyType == typeof(int))
					{
						_value = ((int)value).ToString("D");
					}
					else if (prop.PropertyType.BaseType == typeof(Enum))
					{
						// EnumAsInt32 or a DWord kind writes the number; otherwise the member name
						// is written.
						_value = (rvia.EnumAsInt32 || rvia.ValueKind == RegistryValueKind.DWord) ? ((int)value).ToString("D") : value.ToString();
					}
					else if (prop.PropertyType == typeof(string))
					{
						_value = value as string;
					}

					DBRegHelper.SetRegValue((parentRegID > 0) ? parentRegID : rootRegID, rvia.ValueKind, rvia.ValueName, _value);
				}
				return true;
			}
			catch (Exception e)
			{
				// Values written before the exception stay in the store; the method still returns
				// false.
				Log.LogException(e, true);
			}
			return false;
		}

		/// <summary>
		/// Returns null for a uid of 0 or less, for a missing root key (create: false, so none is
		/// made) or after a logged exception; otherwise a new instance for uid whose stored values
		/// override the defaults.
		/// </summary>
		public static ImprivataSettings LoadFromDatabase(int uid)
		{
			try
			{
				if (uid <= 0)
				{
					return null;
				}

				int rootRegID = DBRegHelper.OpenRegKey(uid, REGKEY_PATH, create: false);
				if (rootRegID <= 0)
				{
					return null;
				}

				ImprivataSettings newSettings = new ImprivataSettings(uid);
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(newSettings);
				foreach (PropertyDescriptor prop in properties)
				{
					// Read-only properties can't be set by SetValue, so they are skipped even if
					// tagged.
					if (prop.IsReadOnly)
					{
						continue;
					}

					RegistryValueInfoAttribute rvia = prop.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
					if (rvia == null)
					{
						continue;
					}

					RegistryValue regValue;
					// If the subkey is missing, the same value name is read from the root key.
					if (!rvia.KeyPath.IsEmpty())
					{
						int regID = DBRegHelper.OpenRegKey(uid, Path.Combine(REGKEY_PATH, rvia.KeyPath), create: false);
						regValue = DBRegHelper.GetRegValue((regID > 0) ? regID : rootRegID, rvia.ValueName);
					}
					else
					{
						regValue = DBRegHelper.GetRegValue(rootRegID, rvia.ValueName);
					}
					// An absent value leaves the field at its initial default.
					if (regValue == null)
					{
						continue;
					}

					// Both cases run the same branches, so only DWord and String kinds are loaded;
					// a property tagged with any other kind keeps its default.
					switch (rvia.ValueKind)
					{
					case RegistryValueKind.DWord:
						if (prop.PropertyType == typeof(bool))
						{
							prop.SetValue(newSettings, regValue.Boolean);
						}
						else if (prop.PropertyType == typeof(int))
						{
							prop.SetValue(newSettings, regValue.DWord);
						}
						else if (prop.PropertyType.BaseType == typeof(Enum))
						{
							// Enum.Parse also accepts a numeric string, so an enum saved as a
							// number or as a name loads back.
							prop.SetValue(newSettings, Enum.Parse(prop.PropertyType, regValue.String, ignoreCase: true));
						}
						else if (prop.PropertyType == typeof(string))
						{
							prop.SetValue(newSettings, regValue.String);
						}
						else if (prop.PropertyType == typeof(List<string>))
						{
							// No property of this class is a List<string>; the branch only acts
							// for one that is.
							prop.SetValue(newSettings, new List<string>(regValue.MultiString));
						}
						break;
					case RegistryValueKind.String:
						if (prop.PropertyType == typeof(bool))
						{
							prop.SetValue(newSettings, regValue.Boolean);
						}
						else if (prop.PropertyType == typeof(int))
						{
							prop.SetValue(newSettings, regValue.DWord);
						}
						else if (prop.PropertyType.BaseType == typeof(Enum))
						{
							prop.SetValue(newSettings, Enum.Parse(prop.PropertyType, regValue.String, ignoreCase: true));
						}
						else if (prop.PropertyType == typeof(string))
						{
							prop.SetValue(newSettings, regValue.String);
						}
						else if (prop.PropertyType == typeof(List<string>))
						{
							prop.SetValue(newSettings, new List<string>(regValue.MultiString));
						}
						break;
					}
				}

				return newSettings;
			}
			catch (Exception e)
			{
				Log.LogException(e, true);
			}
			return null;
		}

		/// <summary>
		/// Only UID and three settings appear; equality still depends on every property.
		/// </summary>
		public override string ToString()
		{
			return $"ImprivataSettings {{UID:{UID}, StartOnBoot:{StartOnBoot}, BootstrapUrl:{BootstrapUrl}, RejectUnauthorized:{RejectUnauthorized}}}";
		}
	}
}
